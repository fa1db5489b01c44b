// Starts the game at scene Intro (or --scene NAME) and runs the typed commands of standard input, one a line.
using System;

namespace Host
{
    /// <summary>
    /// Reads flag-value pairs into HostOptions, starts one GameHost whose log lines go to standard
    /// output, then runs each non-blank input line through it, printing any non-empty reply, until
    /// the game quits or input ends.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new HostOptions { Output = Console.Out };
            // Flags are read in pairs, so a trailing flag with no value is ignored.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--prefs": options.PrefsFolder = args[i + 1]; break;
                    case "--seed": options.Seed = int.Parse(args[i + 1]); break;
                    case "--scene": options.Scene = args[i + 1]; break;
                    case "--server": options.Server = args[i + 1]; break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }
            using var host = new GameHost(options);
            Console.WriteLine("Commands: " + GameHost.Help);
            string line;
            // Quitted is checked before reading, so quitting ends the loop without waiting for
            // another line.
            while (!host.Quitted && (line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "") continue;
                string reply = host.Execute(line);
                if (reply != "") Console.WriteLine(reply);
            }
            return 0;
        }
    }
}
