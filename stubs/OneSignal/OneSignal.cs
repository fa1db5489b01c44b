// Stand-in for the OneSignal push service: records and prints what it is asked; no push is sent.
using System.Collections.Generic;
using UnityEngine;

public class OneSignal
{
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }
    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    /// <summary>The calls made so far, for the host and tests.</summary>
    public static readonly List<string> Calls = new List<string>();

    static void Record(string call)
    {
        Calls.Add(call);
        StandIn.Engine.Output("[Push] " + call);
    }

    public class Builder
    {
        public Builder InFocusDisplaying(OSInFocusDisplayOption option) { Record("InFocusDisplaying " + option); return this; }
        public Builder Settings(Dictionary<string, bool> settings) => this;
        public void EndInit() => Record("EndInit");
    }

    public static Builder StartInit(string appId, string googleProjectNumber)
    {
        Record("StartInit " + appId);
        return new Builder();
    }

    /// <summary>Answers at once with a stand-in device id and no push token.</summary>
    public static void IdsAvailable(IdsAvailableCallback callback)
    {
        Record("IdsAvailable");
        callback?.Invoke("standin-player", null);
    }

    public static void RegisterForPushNotifications() => Record("RegisterForPushNotifications");
}
