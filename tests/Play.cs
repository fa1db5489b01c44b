// Test helper: a game run on the host with its own saved-data folder.
using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class Play
    {
        public static GameHost Start(string scene = "Intro", string prefs = null)
        {
            prefs ??= Path.Combine(Path.GetTempPath(), "puzzle-tests", Guid.NewGuid().ToString("N"));
            return new GameHost(new HostOptions { PrefsFolder = prefs, Scene = scene });
        }

        public static bool Active(this GameHost host, string path) => host.Find(path) != null;
    }
}
