/*
 * Drives three areas through a GameHost and its in-process server store: a coupon tool scene, the
 * Prototype game scene, and public calls on Static, WebManager and the timer popups. Each test
 * sets inputs by typing into named fields or calling methods, advances simulated time with Wait,
 * then checks the server store, the host log or on-screen text. The coupon test depends on order.
 * The codes must exist before the guest and Facebook redemptions, and the Facebook redemption must
 * reach the mailbox before the mail panel opens.
 */
using System;
using System.Linq;
using Facebook.Unity;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    public class CouponToolTests
    {
        [Fact]
        public void ToolMakesCodesThatRedeemOnceForAGuestOrAFacebookUserIntoTheirMailbox()
        {
            using GameHost host = Map.EnterFacebook();
            Map.CloseAll();
            // The tool scene is loaded additively on top of the map, so the map's mail panel can
            // still be opened later.
            SceneManager.LoadScene("CouponTool", LoadSceneMode.Additive);
            host.Wait(0.2f);
            host.Execute("type Tool/m_couponCount 2");
            host.Execute("type Tool/m_couponPreFix EV");
            host.Execute("type Tool/m_coinCount 100");
            host.Execute("call ToolEvent.SendMakeCoupon");
            host.Wait(0.5f);
            Assert.Contains("success", host.Log);
            // Reads the generated codes straight from the server store rather than from the tool's
            // screen.
            string[] codes = host.Server.Store.Coupons.Select(c => c.Code).ToArray();
            Assert.Equal(2, codes.Length);
            Assert.All(codes, c => Assert.StartsWith("EV", c));

            string guest = host.Server.Store.NewUser().UserId;
            host.Execute("type Tool/m_userID " + guest);
            // Redeems the first code twice and then a code that does not exist; only the first
            // attempt may send mail.
            foreach (string code in new[] { codes[0], codes[0], "EVNOSUCH" })
            {
                host.Execute("type Tool/m_couponCode " + code);
                host.Execute("call ToolEvent.SendCouponData");
                host.Wait(0.5f);
            }
            // Single proves the repeated code delivered exactly one 100-coin mail to the guest,
            // and the log lines show the repeat answered exist_code and the unknown code
            // no_exist_code.
            Assert.Single(host.Server.Store.Mails, m => m.Owner == guest && m.ItemType == "COIN" && m.Quantity == 100);
            Assert.Contains(host.Log, l => l.Contains("\"exist_code\""));
            Assert.Contains(host.Log, l => l.Contains("\"no_exist_code\""));

            host.Execute("type Tool/m_facebookID " + StandInAccounts.Me.Id);
            host.Execute("type Tool/m_couponCode2 " + codes[1]);
            host.Execute("call ToolEvent.SendCouponDataFacebook");
            host.Wait(0.5f);
            MapUIEvent.Instance.OnShowPanelMail();
            host.Wait(0.5f);
            // Walks fixed child indexes from the only open panel to the grid of mail rows; a
            // change in the panel's hierarchy breaks this path.
            Transform grid = Map.Panels().Single().GetChild(0).GetChild(2).GetChild(1).GetChild(0);
            Assert.Contains(grid.Cast<Transform>(), r => r.GetChild(0).GetChild(0).GetComponent<Text>().text.Contains("x100"));
        }
    }

    public class PrototypeTests
    {
        [Fact]
        public void PrototypeFillsItsBoardCountsItsMovesDownAndEndsByPlay()
        {
            using GameHost host = Play.Start("Prototype");
            // Energy is set to 3 so the single charge made when play begins is visible.
            Static.Instance.Energy = 3;
            host.Wait(1.5f);
            Game game = UnityEngine.Object.FindObjectOfType<Game>();
            Assert.True(game.missionInfoPanel.activeSelf);
            // While the mission panel shows, energy is untouched; once it has closed, play has
            // begun and one unit is spent.
            Assert.Equal(3, Static.Instance.Energy);
            host.Wait(4f);
            Assert.False(game.missionInfoPanel.activeSelf);
            Assert.Equal(2, Static.Instance.Energy);
            // Counts tiles holding a block; 81 means the board has filled.
            Assert.Equal(81, StaticValues._tiles.SelectMany(r => r).Count(t => t._block));
            // At most 40 swaps, stopping once _turnCountLimit reaches zero; FindSwap(true).Value
            // throws if no swap exists, failing the test.
            for (int i = 0; i < 40 && StaticValues._turnCountLimit > 0; i++)
            {
                string before = game.txtMoveLeft.text;
                var (x, y, dir) = Board.FindSwap(true).Value;
                host.Execute($"drag {x} {y} {dir}");
                host.Wait(5f);
                // Only the first move is checked, with the counter dropping from 20 to 19.
                if (i == 0) Assert.Equal(("20", "19"), (before, game.txtMoveLeft.text));
            }
            host.Wait(1f);
            Assert.Equal("0", game.txtMoveLeft.text);
            Assert.True(StaticValues._currentScore > 0);
            Assert.True(game.missionFailPanel.activeSelf);
            // Running out of moves shows the fail panel and spends no further energy.
            Assert.Equal(2, Static.Instance.Energy);
            Assert.DoesNotContain(host.Log, l => l.Contains("Exception"));
            // Argument 3 must select GravityType.Right.
            host.Execute("call Game.OnChangeGravity 3");
            Assert.Equal(GravityType.Right, game.mainScript._gravityType);
        }
    }

    public class PublicCallTests
    {
        readonly ITestOutputHelper _out;
        public PublicCallTests(ITestOutputHelper output) { _out = output; }

        [Fact]
        public void SyncSendsClearedStagesAndKeepsTheServersIdAndStages()
        {
            using GameHost host = Play.Start("LoadScene");
            // Stage 2 is false, so only stage 1 should be sent and kept locally.
            Static.Instance.Stage = "{\"1\":true,\"2\":false}";
            bool ok = false;
            Static.Instance.SyncUserData(() => ok = true, () => { });
            host.Wait(0.5f);
            Assert.True(ok);
            GameServer.Store.User user = host.Server.Store.Users.Single();
            Assert.Equal(new[] { "1" }, user.SyncedStages.Select(s => s.Key));
            // The local UserId is replaced by the id the server assigned.
            Assert.Equal(int.Parse(user.UserId), Static.Instance.UserId);
            Assert.Equal("{\"1\":true}", Static.Instance.Stage);
        }

        [Fact]
        public void EnergyAndMaterialCountersKeepTheirValuesAcrossARestart()
        {
            // A fresh directory named by a 32-hex-digit GUID keeps saved values from leaking
            // between runs.
            string prefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "puzzle-tests", Guid.NewGuid().ToString("N"));
            // The first host is disposed at the end of this block, before the second one reads the
            // same directory.
            using (GameHost first = Play.Start("LoadScene", prefs))
            {
                Static.Instance.Energy = 7;
                Static.Instance.SetMaterialCount("wood", 3);
                Static.Instance.SetMaterialCount("stone", 2);
            }
            using GameHost second = Play.Start("LoadScene", prefs);
            // Gold was never set, so it reads back as 0.
            Assert.Equal((7, 3, 2, 0), (Static.Instance.Energy, Static.Instance.GetMaterialCount("wood"), Static.Instance.GetMaterialCount("stone"), Static.Instance.GetMaterialCount("gold")));
        }

        [Fact]
        public void MapLevelCallsReachTheServerAndShareCallsReachFacebook()
        {
            using GameHost host = Map.EnterFacebook();
            // SaveUserMapLevel sends stageNum, so the server record must end with MapLevel 4.
            StaticValues._user.stageNum = 4;
            WebManager.Instance.SaveUserMapLevel();
            WebManager.Instance.SaveUserMapLevelData(3, 1200, true);
            WebManager.Instance.FBAppInvite();
            WebManager.Instance.FBShareLink(new Uri("https://example.org/puzzle"), "Puzzle");
            WebManager.Instance.FBFeedShare(link: new Uri("https://example.org/puzzle"), linkName: "Puzzle");
            host.Wait(0.5f);
            host.DumpErrors(_out);
            Assert.Equal(4, host.Server.Store.ByFacebook(StandInAccounts.Me.Id).MapLevel);
            Assert.Contains(host.Log, l => l.StartsWith("[Server] /user/saveUserMapLevelData -> 0"));
            Assert.Contains("[Facebook] app invite https://www.facebook.com/", host.Log);
            Assert.Contains(host.Log, l => l.StartsWith("[Facebook] shared link https://example.org/puzzle"));
            Assert.Contains(host.Log, l => l.StartsWith("[Facebook] feed share https://example.org/puzzle"));
        }

        [Fact]
        public void UnlockCountdownsShowTheTimeLeftToTheMapsOpening()
        {
            using GameHost host = Play.Start("LoadScene");
            var timer = new GameObject("Timer").AddComponent<TimerPopup>();
            timer.m_textTimer = new GameObject("TimerText").AddComponent<Text>();
            var unlock = new GameObject("Unlock").AddComponent<UnlockPopup>();
            unlock.m_textTimer = new GameObject("UnlockText").AddComponent<Text>();
            // 3725 s is 1 h 2 min 5 s, shown as 01:02:05.
            StaticValues._openMapTime = (int)StaticValues.nowTime() + 3725;
            timer.OnStartTimer();
            unlock.OnStartTimer();
            Assert.Equal(("01:02:05", "01:02:05"), (timer.m_textTimer.text, unlock.m_textTimer.text));
            host.Wait(2f);
            string left = unlock.m_textTimer.text;
            // Zero-padded, fixed-width text makes ordinal order match time order, so a smaller
            // string means the count went down.
            Assert.True(string.CompareOrdinal(left, "01:02:05") < 0, left);
            Assert.Equal(left, timer.m_textTimer.text);
            // Stopping only the unlock popup freezes its text while the timer popup keeps
            // counting.
            unlock.OnStopTimer();
            host.Wait(2f);
            Assert.Equal(left, unlock.m_textTimer.text);
            Assert.NotEqual(left, timer.m_textTimer.text);
        }
    }
}
