// Stand-in for Google Analytics: screens and events are recorded and printed, not sent.
using System.Collections.Generic;

public class GoogleAnalyticsV4
{
    static readonly GoogleAnalyticsV4 _instance = new GoogleAnalyticsV4();
    public static GoogleAnalyticsV4 getInstance() => _instance;

    public readonly List<string> Logged = new List<string>();

    public void LogScreen(string title) => Record("screen " + title);
    public void LogEvent(string category, string action, string label, long value) => Record($"event {category}/{action}/{label}/{value}");

    void Record(string line)
    {
        Logged.Add(line);
        StandIn.Engine.Output("[Analytics] " + line);
    }
}
