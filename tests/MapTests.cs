/*
 * Covers the map scene in several classes, reached through the Map helpers or, for stage play,
 * Board.Start. Most tests call Map.CloseAll first, because a fresh map can open panels such as the
 * daily bonus. Panels are then found through Map.Panels by name prefix and pressed by child index.
 * Heart and unlimited timers are checked against StaticValues.nowTime(), using the "mm:ss" text
 * shown on the map. Flows that leave the map check the resulting scene name, the static user data,
 * or the text lines in host.Log.
 */
using System;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MapTests
    {
        [Fact]
        public void MapShowsSavedUserStarsMarkerAndDailyBonusOncePerRun()
        {
            using GameHost host = Map.Enter(1234, new[] { (3, 1000), (2, 500) });
            Assert.Equal("MapScene", SceneManager.GetActiveScene().name);
            // The coin count is shown with a thousands separator, so 1234 reads "1,234". With no
            // heart timer set, hearts read 5 and the timer reads FULL.
            Assert.Equal("1,234", MapUIObjects.Instance._textCoinCount.text);
            Assert.Equal("5", MapUIObjects.Instance._textHeartCount.text);
            Assert.Equal("FULL", MapUIObjects.Instance._textHeartTime.text);
            MapButton first = host.Find("MapCanvas/MapRoad/Area0/Stages/1").GetComponent<MapButton>();
            // Each cleared stage lights as many stars as it saved: 3 on stage 1 and 2 on stage 2.
            // Stage 3, the first one not cleared, carries the BottomCircle marker, and the car
            // sits in Area0.
            Assert.Equal(3, first._stars.Count(s => s.activeSelf));
            Assert.Equal(2, host.Find("MapCanvas/MapRoad/Area0/Stages/2").GetComponent<MapButton>()._stars.Count(s => s.activeSelf));
            Assert.NotNull(host.Find("MapCanvas/MapRoad/Area0/Stages/3/BottomCircle"));
            Assert.Equal(CarObject.Instance.transform.parent, host.Find("MapCanvas/MapRoad/Area0").transform);
            host.Wait(0.5f);
            // Half a second after entry, exactly one daily bonus panel has opened.
            Assert.Single(Map.Panels(), p => p.name.StartsWith("_panelDailyBonusObject"));

            Map.CloseAll();
            // Reloads MapScene in the same run. After 1.5 seconds no panel may appear, so the
            // daily bonus opens only once per run.
            SceneManager.LoadScene("MapScene");
            host.Wait(1.5f);
            Assert.Empty(Map.Panels());
        }
    }
}

namespace Tests
{
    public class MapHeartTests
    {
        /// <summary>
        /// nowTime() truncated to whole seconds, matching the int timer fields in the user data.
        /// </summary>
        static int Now => (int)StaticValues.nowTime();
        /// <summary>
        /// Parses the map's "mm:ss" timer text into seconds, so "01:05" gives 65.
        /// </summary>
        static int Seconds(string mmss) => int.Parse(mmss.Split(':')[0]) * 60 + int.Parse(mmss.Split(':')[1]);

        [Fact]
        public void HeartRefillsAfterItsPeriodAndIsSaved()
        {
            using GameHost host = Map.Enter();
            // Sets the timer one full refill period plus 5 seconds ahead. The map then shows 3
            // hearts, and the timer holds only the 3 to 5 seconds left of the partial period.
            StaticValues._user.heartTime = Now + StaticValues._refillTime + 5;
            host.Wait(1f);
            Assert.Equal("3", MapUIObjects.Instance._textHeartCount.text);
            Assert.InRange(Seconds(MapUIObjects.Instance._textHeartTime.text), 3, 5);
            // Ten seconds outlast those 5 seconds, so one heart is gained. The new count of 4 must
            // also be saved.
            host.Wait(10f);
            Assert.Equal("4", MapUIObjects.Instance._textHeartCount.text);
            StaticValues.LoadUserData();
            Assert.Equal(4, StaticValues._user.heartCount);
        }

        [Fact]
        public void UnlimitedHeartTimeCountsDown()
        {
            using GameHost host = Map.Enter();
            // Gives 600 seconds of unlimited hearts. After a one-second wait the text must read
            // between 597 and 600 seconds.
            StaticValues._user.unlimitedTime = Now + 600;
            host.Wait(1f);
            int left = Seconds(MapUIObjects.Instance._textHeartTime.text);
            Assert.InRange(left, 597, 600);
            host.Wait(10f);
            // Ten more seconds must lower the shown time by exactly 10. The first child under the
            // heart count text must be active while unlimited time runs.
            Assert.Equal(left - 10, Seconds(MapUIObjects.Instance._textHeartTime.text));
            Assert.True(MapUIObjects.Instance._textHeartCount.transform.GetChild(0).gameObject.activeSelf);
        }

        [Fact]
        public void AdRefillGivesUnlimitedTimeAndCoinRefillTakes4000()
        {
            using GameHost host = Map.Enter(5000, edit: u => u.heartTime = Now + 3000);
            Map.CloseAll();
            MapUIEvent.Instance.OnShowAdsForHeart();
            // Watching the ad sets unlimitedTime to now plus _freeHeartTime.
            Assert.Equal(Now + StaticValues._freeHeartTime, StaticValues._user.unlimitedTime);

            StaticValues._user.unlimitedTime = 0;
            host.Wait(1f);
            // Unlimited time is cleared first so the coin purchase applies. Paying 4000 fills
            // hearts to 5: 5000 − 4000 = 1000 coins.
            MapUIEvent.Instance.OnBuyFullHeartByCoin(4000);
            Assert.Equal((5, 1000), (StaticValues._user.heartCount, StaticValues._user.coinCount));

            StaticValues._user.heartTime = Now + 3000;
            host.Wait(1f);
            // The second purchase finds only 1000 coins, below the 4000 price. Coins stay at 1000
            // and the shop panel opens instead.
            MapUIEvent.Instance.OnBuyFullHeartByCoin(4000);
            Assert.Equal(1000, StaticValues._user.coinCount);
            Assert.Contains(Map.Panels(), p => p.name.StartsWith("_panelShopObject"));
        }
    }
}

namespace Tests
{
    public class StartPanelTests
    {
        /// <summary>
        /// Closes any open panels, clicks the stage button, and waits 0.3 seconds for the start
        /// panel. Returns the panel's first child, whose child indices the tests below use: 7 holds
        /// the level title, 4/5 the goal text, 5 the start items, 1 closes the panel and 3 plays.
        /// </summary>
        static Transform OpenStage(GameHost host, int stage)
        {
            Map.CloseAll();
            host.Click("MapCanvas/MapRoad/Area0/Stages/" + stage);
            host.Wait(0.3f);
            return Map.Panels().Single(p => p.name == "Panel-Start").GetChild(0);
        }

        [Fact]
        public void StagePanelShowsGoalAndStartItemIsChargedThenRefunded()
        {
            using GameHost host = Map.Enter(1000, new[] { (3, 100), (3, 100) });
            Transform popup = OpenStage(host, 1);
            Assert.Equal("LEVEL 1", popup.GetChild(7).GetChild(0).GetComponent<Text>().text);
            Assert.Equal("Make 1000 Scores.", popup.GetChild(4).GetChild(5).GetComponent<Text>().text);
            Transform item = popup.GetChild(5).GetChild(0);
            host.Press(item);
            // Choosing start item 0 takes START_ITEM_PRICE[0] coins at once and shows the item's
            // selected child.
            Assert.Equal(1000 - Define.START_ITEM_PRICE[0], StaticValues._user.coinCount);
            Assert.True(item.GetChild(0).gameObject.activeSelf);
            host.Press(popup.GetChild(1));
            // Closing the panel refunds the charged coins back to 1000 and leaves no panel open.
            Assert.Equal(1000, StaticValues._user.coinCount);
            Assert.Empty(Map.Panels());
            // Stage 3 has a different goal type, so its goal text is an instruction rather than a
            // score.
            Assert.Equal("Deliver the ingredients!", OpenStage(host, 3).GetChild(4).GetChild(5).GetComponent<Text>().text);
        }

        [Fact]
        public void StartItemWithTooFewCoinsOpensShop()
        {
            using GameHost host = Map.Enter(100);
            Transform popup = OpenStage(host, 1);
            // With 100 coins, start item 2 stays unselected and costs nothing. The shop opens
            // instead.
            host.Press(popup.GetChild(5).GetChild(2));
            Assert.False(StaticValues._startItems[2]);
            Assert.Equal(100, StaticValues._user.coinCount);
            Assert.Contains(Map.Panels(), p => p.name.StartsWith("_panelShopObject"));
        }

        [Fact]
        public void PlayWithHeartLoadsGameSceneAndWithoutHeartOffersHearts()
        {
            using (GameHost host = Map.Enter())
            {
                // Play is pressed with a one-second wait. GameScene must then exist and a stage's
                // data must be selected.
                host.Press(OpenStage(host, 1).GetChild(3), 1f);
                Assert.True(SceneManager.GetSceneByName("GameScene").IsValid());
                Assert.NotEqual("", StaticValues._selectedStageData);
            }
            using (GameHost host = Map.Enter())
            {
                // Five refill periods ahead brings the heart count to 0. Play then must not load
                // GameScene and must offer the send-or-ask panel instead.
                StaticValues._user.heartTime = (int)StaticValues.nowTime() + 5 * StaticValues._refillTime;
                host.Wait(1f);
                Assert.Equal(0, StaticValues._user.heartCount);
                host.Press(OpenStage(host, 1).GetChild(3));
                Assert.False(SceneManager.GetSceneByName("GameScene").IsValid());
                Assert.Contains(Map.Panels(), p => p.name.StartsWith("_panelSendOrAskObject"));
            }
        }
    }
}

namespace Tests
{
    public class MapPanelTests
    {
        [Fact]
        public void SwipeScrollsMapAndGuideMapJumpsToArea()
        {
            using GameHost host = Map.Enter(stages: new[] { (3, 100) });
            Map.CloseAll();
            host.Wait(2f);
            float y = Camera.main.transform.position.y;
            // Drags 300 units downward from (0, 0), which must raise the camera by more than 100.
            host.Execute("drag 0 300 down");
            Assert.True(Camera.main.transform.position.y > y + 100, "a swipe down moves the map up");
            host.Wait(4.5f);
            MapUIEvent.Instance.OnShowSideMap();
            Assert.True(MapUIObjects.Instance._panelGuideMap.activeSelf);
            // Jumping to theme 1 must put the camera at one grid cell height, matched to one
            // decimal place.
            MapUIEvent.Instance.OnGuideTheme(1);
            host.Wait(1.5f);
            Assert.Equal(MapUIObjects.Instance._gridMaps.cellSize.y, Camera.main.transform.position.y, 1);
        }

        [Fact]
        public void ASecondSwipeKeepsTheMapUntilItsOwnGlideEnds()
        {
            using GameHost host = Map.Enter(stages: new[] { (3, 100) });
            Map.CloseAll();
            host.Wait(2f);
            host.Execute("drag 0 300 down");
            host.Wait(1f);
            host.Execute("drag 0 300 down");
            // The first swipe was 4.2 seconds ago and the second 3.2 seconds ago.
            host.Wait(3.2f);
            // The first swipe's hold has run out, the second's has not: a car move doesn't take the camera yet.
            float y = Camera.main.transform.position.y;
            // Asks the map to scroll to y 0, which lies below the swiped position. The camera must
            // not drop while the second swipe's glide still holds it.
            ScrollPanel.Instance.OnChangeScrollPosY(0f);
            host.Wait(1f);
            Assert.True(Camera.main.transform.position.y >= y, "the camera stays with the swipe's glide");
        }

        [Fact]
        public void DailyWheelGrantsPrizeOncePerDay()
        {
            using GameHost host = Map.Enter();
            host.Wait(0.5f);
            Transform popup = Map.Panels().Single().GetChild(0);
            // Records coins, unlimited time and the total game items before the spin, so a prize
            // of any kind shows up as a rise. A prize sent to the in-game mailbox counts as well.
            int coins = StaticValues._user.coinCount, hearts = StaticValues._user.unlimitedTime, items = StaticValues._user.gameItemCount.Sum();
            // Presses the spin control and waits 11 seconds for the wheel, then presses popup
            // child 7 with a one-second wait.
            host.Press(popup.GetChild(3).GetChild(0).GetChild(2), 11f);
            host.Press(popup.GetChild(7), 1f);
            Assert.True(StaticValues._user.coinCount > coins || StaticValues._user.unlimitedTime > hearts || StaticValues._user.gameItemCount.Sum() > items
                || StaticValues._mailInGame.Count > 0);
            DateTime today = StaticValues.nowDate();
            StaticValues.LoadUserData();
            // The claim day is saved as a yyyymmdd integer: year × 10000 + month × 100 + day.
            Assert.Equal(today.Year * 10000 + today.Month * 100 + today.Day, StaticValues._user.dailyBonusTime);
            Map.CloseAll();
            StaticValues._isOpenEvent = false;
            // Asking for the daily bonus again on the same day must open nothing.
            MapUIEvent.Instance.OnShowPanelDailyBonus();
            Assert.Empty(Map.Panels());
        }

        [Fact]
        public void ClearingAnAreasLastStageAsksToUnlockTheNextForCoinsOrTheShop()
        {
            using GameHost host = Board.Start(30, u =>
            {
                // Marks stages 1 to 29 cleared with 3 stars and puts the player on stage 30 with
                // 2000 coins. The map data for stage 30 is replaced with stage 1's data.
                for (int i = 0; i < 29; i++) StaticValues._stages.Add(new StageClearData { getStars = 3, bestScore = 100 });
                (u.stageNum, u.preStageNum, u.coinCount) = (30, 30, 2000);
            }, () => MapData._mapData[29] = MapData._mapData[0]);
            // Sets the current score to _makeScore2 before the first move. Board.FindSwap(true)
            // then supplies a swap that makes a match.
            StaticValues._currentScore = StaticValues._makeScore2;
            var (x, y, dir) = Board.FindSwap(true).Value;
            host.Execute($"drag {x} {y} {dir}");
            host.Wait(20f);
            // After 20 seconds, presses child 4 of the only game result panel and waits 6 seconds.
            host.Press(GameUIObjects.Instance._panelsParent.Cast<Transform>().Single().GetChild(0).GetChild(4), 6f);
            // Clearing the area's last stage does not advance stageNum by itself. The unlock panel
            // must ask first.
            Assert.Equal(30, StaticValues._user.stageNum);
            Transform popup = Map.Panels().Single(p => p.name.StartsWith("_panelUnlockMapMini")).GetChild(0);
            host.Press(popup.GetChild(3), 0.5f);
            // With 2000 coins, pressing the unlock opens the shop and leaves the stage at 30.
            Assert.Contains(Map.Panels(), p => p.name.StartsWith("_panelShopObject"));
            Assert.Equal(30, StaticValues._user.stageNum);

            StaticValues._user.coinCount = 5000;
            host.Press(popup.GetChild(3), 3f);
            // With 5000 coins the unlock costs 3000 (5000 − 2000). It advances to stage 31 and
            // moves the car into Area1.
            Assert.Equal(2000, StaticValues._user.coinCount);
            Assert.Equal(31, StaticValues._user.stageNum);
            Assert.Equal(host.Find("MapCanvas/MapRoad/Area1").transform, CarObject.Instance.transform.parent);
        }

        [Fact]
        public void SettingsSwitchesStayAfterRestartContactAndCredits()
        {
            // Builds a unique prefs folder so the second host can read this run's saved settings.
            string prefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "puzzle-tests", Guid.NewGuid().ToString("N"));
            using (GameHost host = Map.Enter(prefs: prefs))
            {
                Map.CloseAll();
                MapUIEvent.Instance.OnShowPanelSetting();
                host.Wait(0.1f);
                Transform popup = Map.Panels().Single().GetChild(0);
                // Presses children 2 and 3, the two switches checked after the restart. The lobby
                // music must stop.
                host.Press(popup.GetChild(2));
                host.Press(popup.GetChild(3));
                Assert.False(MapUIObjects.Instance._lobbyBg.isPlaying);
                host.Press(popup.GetChild(10));
                // The contact button opens a mailto URL built from Define.EmailUrl.
                Assert.Contains(host.Log, l => l.StartsWith("[Device] open URL: mailto:" + Define.EmailUrl));
                host.Press(popup.GetChild(9));
                Assert.Contains(Map.Panels(), p => p.name.StartsWith("_panelCredit"));
                MapUIEvent.Instance.OnShowPanelSupporters();
                Assert.Contains(Map.Panels(), p => p.name.StartsWith("_panelSupport"));
                // Child 4 logs in to Facebook and returns to LoadScene after half a second.
                host.Press(popup.GetChild(4), 0.5f);
                Assert.True(Facebook.Unity.FB.IsLoggedIn);
                Assert.Equal("LoadScene", SceneManager.GetActiveScene().name);
            }
            using (GameHost host = Play.Start("LoadScene", prefs))
            {
                StaticValues.LoadUserData();
                // After the restart, both switches read from the saved user are off.
                Assert.False(StaticValues._user.isSound);
                Assert.False(StaticValues._user.isEffect);
            }
        }

        [Fact]
        public void RateUsOpensReviewOnceAndEventPurchaseIsUnpaid()
        {
            using GameHost host = Map.Enter(100);
            Map.CloseAll();
            // Opens the rate panel with 20. Pressing its child 2 opens Define.ReviewUrl, and
            // afterwards IsOpenRateUse() must be false, so the panel is not offered again.
            MapUIEvent.Instance.OnShowPanelRateUs(20);
            host.Press(Map.Panels().Single().GetChild(0).GetChild(2));
            Assert.Contains("[Device] open URL: " + Define.ReviewUrl, host.Log);
            Assert.False(StaticValues.IsOpenRateUse());

            MapUIEvent.Instance.OnShowPanelEvent();
            Transform root = Map.Panels().Single().GetChild(0);
            host.Press(root.GetChild(6));
            // An unpaid purchase is logged, and the coin count must stay at 100.
            Assert.Contains(host.Log, l => l.Contains("[Billing] purchase " + Define.EVENT_ITEM_IDS + ": not paid"));
            Assert.Equal(100, StaticValues._user.coinCount);
            host.Click(root.GetChild(7));
            // Child 7 stores 1 for the open event, and IsOpenEvent() then reports false.
            Assert.Equal(1, StaticValues.LoadOpenEvent());
            Assert.False(StaticValues.IsOpenEvent());
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void WithInvitesClosedAFacebookPlayersOpeningEndsWithTheDailyBonus(int eventClosed)
        {
            using GameHost host = Map.EnterFacebook(seed: store =>
            {
                // A player past stage 15 on the server, with invites closed on this device.
                GameServer.Store.User me = store.NewUser();
                (me.FacebookId, me.MapLevel) = (Facebook.Unity.StandInAccounts.Me.Id, 20);
                // Builds 19 [3,100] pairs, so stages 1 to 19 are cleared for a server user at
                // MapLevel 20.
                me.Themes[0] = System.Text.Json.Nodes.JsonNode.Parse("[" + string.Join(",", Enumerable.Repeat("[3,100]", 19)) + "]");
                PlayerPrefs.SetInt("OpenInvite", 1);
                StaticValues.SaveOpenEvent(eventClosed);
            });
            host.Wait(0.5f);
            Assert.Equal((20, false), (StaticValues._user.stageNum, StaticValues.IsOpenInvite()));
            // With the event still open, an event panel appears first and is closed through its
            // child 0/0. With it closed, the daily bonus is shown directly. Both paths must end
            // with one daily bonus panel and _isOpenEvent true.
            if (eventClosed == 0)
            {
                Transform eventPanel = Map.Panels().Single();
                host.Press(eventPanel.GetChild(0).GetChild(0), 0.5f);
            }
            Assert.Single(Map.Panels(), p => p.name.StartsWith("_panelDailyBonusObject"));
            Assert.True(StaticValues._isOpenEvent);
        }

        [Fact]
        public void BackKeyClosesPanelThenLeavesToLoadScreen()
        {
            using GameHost host = Map.Enter();
            host.Wait(0.5f);
            Assert.NotEmpty(Map.Panels());
            // The first back key only closes the open panel. The second leaves the map for
            // LoadScene.
            host.Key("escape");
            Assert.Empty(Map.Panels());
            host.Key("escape");
            host.Wait(0.1f);
            Assert.Equal("LoadScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void PromotionButtonOpensItsListAndBackClosesItBeforeLeavingTheMap()
        {
            using GameHost host = Map.Enter();
            Map.CloseAll();
            host.Click("MapCanvas/UILayer/_promotionBtn");
            Assert.True(host.Active("MapCanvas/UILayer/_panelPromotion"));
            // Back closes the promotion list without leaving MapScene. Its Close child does the
            // same.
            host.Key("escape");
            host.Wait(0.1f);
            Assert.False(host.Active("MapCanvas/UILayer/_panelPromotion"));
            Assert.Equal("MapScene", SceneManager.GetActiveScene().name);
            host.Click("MapCanvas/UILayer/_promotionBtn");
            host.Click("MapCanvas/UILayer/_panelPromotion/Close");
            Assert.False(host.Active("MapCanvas/UILayer/_panelPromotion"));
        }

        [Fact]
        public void PauseOnMapSchedulesRemindersResumeCancels()
        {
            using GameHost host = Map.Enter();
            // Sets a refill 100 seconds ahead, then checks that pause schedules keys 0 to 3 and
            // resume clears them.
            StaticValues._user.heartTime = (int)StaticValues.nowTime() + 100;
            host.Execute("pause");
            Assert.Equal(new[] { 0, 1, 2, 3 }, Assets.SimpleAndroidNotifications.NotificationManager.Scheduled.Keys);
            host.Execute("resume");
            Assert.Empty(Assets.SimpleAndroidNotifications.NotificationManager.Scheduled);
        }
    }
}
