// Runs the stand-in game server alone: dotnet run --project stubs/GameServer -- [PORT]
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using var server = new Server(args.Length > 0 ? int.Parse(args[0]) : 0) { Log = Console.WriteLine };
            Console.WriteLine("Game server on " + server.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
