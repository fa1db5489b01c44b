/*
 * Drives the game's load screen in a GameHost and checks what a player sees and what gets stored.
 * A GameHost comes from Play.Start, waits with Wait, and is driven with Click, Key, Call or
 * Execute. Restarts are simulated by disposing one host and starting another with the same prefs
 * directory, so saved values must survive. Server behaviour is checked through host.Server.Store,
 * and program output through host.Log. One test starts the host assembly as a separate dotnet
 * process because the exit path ends the program.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using Facebook.Unity;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class LoadScreenTests
    {
        /// <summary>
        /// Gives each test its own folder under the temp path, named from a fresh GUID, so saved
        /// data never carries over between tests. Passing the same returned path to two Play.Start
        /// calls is how a test restarts with its saves intact.
        /// </summary>
        static string NewPrefs() => Path.Combine(Path.GetTempPath(), "puzzle-tests", Guid.NewGuid().ToString("N"));

        [Fact]
        public void SavedMusicOffStaysOffAfterRestartAndIntroAnimationPlays()
        {
            string prefs = NewPrefs();
            using (GameHost host = Play.Start("LoadScene", prefs))
            {
                // At 0.1 seconds the intro canvas's Animator must be in "Intro2". By 0.7 seconds
                // the canvas must be inactive and the load music playing.
                host.Wait(0.1f);
                Assert.Equal("Intro2", host.Find("UILayer/_introEndCanvas").GetComponent<Animator>().state);
                host.Wait(0.6f);
                Assert.False(host.Active("UILayer/_introEndCanvas"));
                Assert.True(host.Find("UILayer/_loadBg").GetComponent<AudioSource>().isPlaying);
                // Loads before editing so the save writes this user back with only isSound
                // changed.
                StaticValues.LoadUserData();
                StaticValues._user.isSound = false;
                StaticValues.SaveUserData();
            }
            // Same prefs as the first host, so this is a restart. After a full second the music
            // must still be silent, because the saved isSound is false.
            using (GameHost host = Play.Start("LoadScene", prefs))
            {
                host.Wait(1f);
                Assert.False(host.Find("UILayer/_loadBg").GetComponent<AudioSource>().isPlaying);
            }
        }

        [Fact]
        public void GuestLoginKeepsServerIdsSavesAndLoadsMap()
        {
            string prefs = NewPrefs();
            using GameHost host = Play.Start("LoadScene", prefs);
            host.Wait(0.2f);
            host.Click("UILayer/_btnGuest");
            host.Wait(0.5f);
            // Assert.Single fails unless the guest click made exactly one server user. The client
            // must adopt that user's server-issued ids rather than make its own.
            GameServer.Store.User user = Assert.Single(host.Server.Store.Users);
            Assert.Equal(user.UserId, StaticValues._user.userId);
            Assert.Equal(user.SupportId, StaticValues._user.supportId);
            Assert.Equal("MapScene", SceneManager.GetActiveScene().name);
            Assert.NotNull(user.Items);
            // The guest login must write the "UserData" PlayerPrefs key before the map loads.
            Assert.True(PlayerPrefs.HasKey("UserData"));
        }

        [Fact]
        public void FacebookLoginMergesStagesAndFriendLevelsThenPlayRunsOnRestart()
        {
            string prefs = NewPrefs();
            using (GameHost host = Play.Start("LoadScene", prefs))
            {
                host.Wait(0.2f);
                StaticValues._stages.Add(new StageClearData { getStars = 3, bestScore = 100 });
                StaticValues.SaveUserMapData();
                var server = host.Server.Store;
                GameServer.Store.User me = server.NewUser();
                me.FacebookId = StandInAccounts.Me.Id;
                me.Themes[0] = System.Text.Json.Nodes.JsonNode.Parse("[[1,500],[2,50]]");
                GameServer.Store.User alice = server.NewUser();
                alice.FacebookId = StandInAccounts.Friends[0].Id;
                alice.MapLevel = 7;

                host.Click("UILayer/_btnFacebook");
                host.Wait(0.5f);
                Assert.Equal(new[] { (1, 500), (2, 50) }, StaticValues._stages.Select(s => (s.getStars, s.bestScore)));
                Assert.Equal(7, StaticValues._friends.Single(f => f.facebookId == alice.FacebookId).stageNum);
                Assert.Equal(StandInAccounts.Me.Name, StaticValues._loginUser.facebookName);
                Assert.Equal("MapScene", SceneManager.GetActiveScene().name);
            }
            using (GameHost host = Play.Start("LoadScene", prefs))
            {
                host.Wait(0.2f);
                // After the restart the saved Facebook login shows Play and hides the guest
                // button.
                Assert.True(host.Active("UILayer/_btnPlay"));
                Assert.False(host.Active("UILayer/_btnGuest"));
                host.Click("UILayer/_btnPlay");
                host.Wait(0.5f);
                // Pressing Play must send a fresh request to /user/facebookLogin and restore the
                // same Facebook id.
                Assert.Contains(host.Log, l => l.StartsWith("[Server] /user/facebookLogin -> 0"));
                Assert.Equal(StandInAccounts.Me.Id, StaticValues._loginUser.facebookId);
                Assert.Equal("MapScene", SceneManager.GetActiveScene().name);
            }
        }

        [Fact]
        public void FacebookLoginWithServerDownFallsBackToAGuestsWholeMap()
        {
            string prefs = NewPrefs();
            using (GameHost host = Play.Start("LoadScene", prefs))
            {
                host.Wait(0.2f);
                // The server is disposed before the click, so the Facebook request cannot reach
                // it. The screen must still reach MapScene with _loginUser null and no exception
                // in the log. The car must also be attached to a map area.
                host.Server.Dispose();
                host.Click("UILayer/_btnFacebook");
                host.Wait(0.5f);
                Assert.Null(StaticValues._loginUser);
                Assert.Equal("MapScene", SceneManager.GetActiveScene().name);
                Assert.DoesNotContain(host.Log, l => l.Contains("Exception"));
                Assert.NotNull(CarObject.Instance.transform.parent);
            }
            using (GameHost host = Play.Start("LoadScene", prefs))
            {
                host.Wait(0.5f);
                // Nothing from the failed login is remembered. The restart offers guest and
                // Facebook again and no Play button.
                Assert.True(host.Active("UILayer/_btnGuest") && host.Active("UILayer/_btnFacebook"));
                Assert.False(host.Active("UILayer/_btnPlay"));
            }
        }

        [Fact]
        public void GameServiceButtonSignsInAndShowsAchievements()
        {
            using GameHost host = Play.Start("LoadScene");
            host.Wait(0.2f);
            host.Click("UILayer/_btnGameService");
            // Checked right after the click with no wait, so sign-in and the achievements view
            // must complete within the click.
            Assert.True(Social.localUser.authenticated);
            Assert.Contains("[GameService] achievements view shown", host.Log);
        }

        [Fact]
        public void BackKeyOpensExitDialogAndNoClosesIt()
        {
            using GameHost host = Play.Start();
            // Waits two seconds before the back key.
            host.Wait(2f);
            host.Key("escape");
            Assert.True(host.Active("UILayer/_panelExit"));
            // The exit dialog opens together with the medium banner ad, and OnExitNo must hide
            // both.
            Assert.True(BannerAds.Instance.Shown[BannerAds.BannerType.Medium]);
            host.Call("LoadUIEvent.OnExitNo");
            Assert.False(host.Active("UILayer/_panelExit"));
            Assert.False(BannerAds.Instance.Shown[BannerAds.BannerType.Medium]);
            host.Call("LoadUIEvent.OnLoadMoreGame");
            Assert.Contains("[Device] open URL: " + Define.MoreGameUrl, host.Log);
            host.Call("LoadUIEvent.OnGoToEditor");
            // OnGoToEditor switches the active scene to PuzzleScene.
            Assert.Equal("PuzzleScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ExitYesSchedulesRemindersAndEndsTheProgram()
        {
            // Runs the host assembly as its own dotnet process with the scene and a fresh prefs
            // path as arguments. Commands go in as lines on stdin, and the output is read back as
            // text.
            var start = new ProcessStartInfo("dotnet", $"\"{typeof(GameHost).Assembly.Location}\" --scene LoadScene --prefs \"{NewPrefs()}\"")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false,
            };
            using Process p = Process.Start(start);
            p.StandardInput.WriteLine("wait 0.2");
            p.StandardInput.WriteLine("call LoadUIEvent.OnExitYes");
            p.StandardInput.WriteLine("screen");
            // Closing stdin marks the end of the commands. ReadToEnd then returns once the process
            // closes its output. WaitForExit gets up to 30000 ms.
            p.StandardInput.Close();
            string output = p.StandardOutput.ReadToEnd();
            Assert.True(p.WaitForExit(30000));
            // The output must report notification #3 after the exit call. The screen command
            // written after OnExitYes must not print the load screen's guest button.
            Assert.Contains("[Notification] #3", output);
            Assert.DoesNotContain("UILayer/_btnGuest", output);
        }

        [Fact]
        public void PauseSchedulesRemindersAndResumeCancelsThem()
        {
            using GameHost host = Play.Start("LoadScene");
            host.Wait(0.2f);
            StaticValues.LoadUserData();
            // Puts a heart refill 3000 seconds in the future before pausing. Pausing must then
            // schedule notifications under exactly the keys 0 to 3, and resuming must clear them
            // all.
            StaticValues._user.heartTime = (int)StaticValues.nowTime() + 3000;
            host.Execute("pause");
            Assert.Equal(new[] { 0, 1, 2, 3 }, NotificationManager.Scheduled.Keys);
            host.Execute("resume");
            Assert.Empty(NotificationManager.Scheduled);
        }

        [Fact]
        public void SavedUserRoundTripKeepsEveryField()
        {
            using GameHost host = Play.Start("LoadScene");
            StaticValues.LoadUserData();
            UserData u = StaticValues._user;
            // Every field gets a distinct non-default value, so a dropped or swapped field fails
            // the comparisons below. For example, stageNum 31 and preStageNum 30 would show a
            // swap.
            u.userId = "42"; u.supportId = "S42"; u.themeId = 1; u.stageNum = 31; u.preStageNum = 30; u.coinCount = 1234;
            u.gemCount = 5; u.heartCount = 3; u.heartTime = 99; u.unlimitedTime = 77; u.dailyBonusTime = 20261213;
            u.isSound = false; u.isEffect = false; u.gameItemCount[2] = 4; u.startItemCount[1] = 2;
            StaticValues._stages.Add(new StageClearData { getStars = 2, bestScore = 800 });
            StaticValues._achieveReceivedRewards[1] = true;
            StaticValues._mailInGame.Add(new MailClass { descript = "gift", item_type = "COIN", quantity = 100 });
            // The user, map, achievement and mail data each have their own save call, and all four
            // are made before reloading.
            StaticValues.SaveUserData(); StaticValues.SaveUserMapData(); StaticValues.SaveUserAchieveData(); StaticValues.SaveUserMailData();

            StaticValues.LoadUserData();
            UserData r = StaticValues._user;
            Assert.Equal(("42", "S42", 1, 31, 30, 1234, 5), (r.userId, r.supportId, r.themeId, r.stageNum, r.preStageNum, r.coinCount, r.gemCount));
            Assert.Equal((3, 99, 77, 20261213, false, false), (r.heartCount, r.heartTime, r.unlimitedTime, r.dailyBonusTime, r.isSound, r.isEffect));
            // Spot-checks one slot of each item-count array: gameItemCount[2] and
            // startItemCount[1].
            Assert.Equal((4, 2), (r.gameItemCount[2], r.startItemCount[1]));
            Assert.Equal((2, 800), (StaticValues._stages[0].getStars, StaticValues._stages[0].bestScore));
            Assert.True(StaticValues._achieveReceivedRewards[1]);
            Assert.Equal(("gift", "COIN", 100), (StaticValues._mailInGame[0].descript, StaticValues._mailInGame[0].item_type, StaticValues._mailInGame[0].quantity));
        }
    }
}
