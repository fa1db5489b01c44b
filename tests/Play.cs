// Test helper: a game run on the host with its own saved-data folder.
using System;
using System.IO;
using System.Linq;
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

        /// <summary>Writes the exceptions the game logged, to tell why a test failed.</summary>
        public static void DumpErrors(this GameHost host, Xunit.Abstractions.ITestOutputHelper output)
        {
            foreach (string line in host.Log.Where(l => l.Contains("Exception") || l.Contains("   at ")).Take(30)) output.WriteLine(line);
        }

        /// <summary>Clicks this object (the first of its name) through the host's path, as the player would.</summary>
        public static void Click(this GameHost host, Transform t)
        {
            string path = t.name;
            for (Transform p = t.parent; p != null; p = p.parent) path = p.name + "/" + path;
            host.Click(path);
        }

        /// <summary>Presses the button on this object, as the player's tap would.</summary>
        public static void Press(this GameHost host, Transform button, float wait = 0.1f)
        {
            var b = button.GetComponent<UnityEngine.UI.Button>();
            if (b.enabled && b.interactable && b.gameObject.activeInHierarchy) b.onClick.Invoke();
            host.Wait(wait);
        }
    }
}

namespace Tests
{
    static class Map
    {
        /// <summary>Saves a guest with these coins and cleared stages (stars, best score), then logs in from the load screen.</summary>
        public static Host.GameHost Enter(int coins = 0, (int stars, int score)[] stages = null, string prefs = null, System.Action<UserData> edit = null)
        {
            Host.GameHost host = Play.Start("LoadScene", prefs);
            StaticValues.LoadUserData();
            StaticValues._user.coinCount = coins;
            foreach (var (stars, score) in stages ?? System.Array.Empty<(int, int)>())
                StaticValues._stages.Add(new StageClearData { getStars = stars, bestScore = score });
            StaticValues._user.stageNum = StaticValues._stages.Count + 1;
            StaticValues._user.preStageNum = StaticValues._user.stageNum;
            edit?.Invoke(StaticValues._user);
            StaticValues.SaveUserData();
            StaticValues.SaveUserMapData();
            host.Wait(0.2f);
            host.Click("UILayer/_btnGuest");
            host.Wait(1f);
            return host;
        }

        /// <summary>Logs in with the stand-in Facebook account, its friends already playing at these levels on the server.</summary>
        public static Host.GameHost EnterFacebook(int coins = 0, System.Action<GameServer.Store> seed = null)
        {
            Host.GameHost host = Play.Start("LoadScene");
            StaticValues.LoadUserData();
            StaticValues._user.coinCount = coins;
            StaticValues.SaveUserData();
            GameServer.Store store = host.Server.Store;
            int level = 1;
            foreach (var friend in Facebook.Unity.StandInAccounts.Friends.Where(f => f.PlaysGame))
            {
                GameServer.Store.User u = store.NewUser();
                (u.FacebookId, u.Name, u.MapLevel) = (friend.Id, friend.Name, ++level);
            }
            seed?.Invoke(store);
            host.Wait(0.2f);
            host.Click("UILayer/_btnFacebook");
            host.Wait(1f);
            return host;
        }

        /// <summary>The panels open now, newest last.</summary>
        public static UnityEngine.Transform[] Panels() =>
            System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Cast<UnityEngine.Transform>(MapUIObjects.Instance._panelsParent));

        public static void CloseAll()
        {
            foreach (UnityEngine.Transform p in Panels()) UnityEngine.Object.DestroyImmediate(p.gameObject);
        }
    }
}
