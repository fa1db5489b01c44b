/*
 * Tests the shop, mailbox, coupons, gifts, achievements and friend panels against the GameServer
 * store that each GameHost carries. A test seeds host.Server.Store, either directly or through the
 * seed callback of Map.EnterFacebook before login. It then opens a panel through MapUIEvent,
 * presses buttons found by child index or host path, and checks both the saved user data and the
 * store's mails, pay logs and users. Several tests empty or dispose the server between steps to
 * show that a reward is granted only when the server accepts the claim.
 */
using System;
using System.Linq;
using Facebook.Unity;
using GameServer;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ShopTests
    {
        [Fact]
        public void ShopPacksAnswerUnpaidWhileCoinsBuyHeartsAndItems()
        {
            using GameHost host = Map.Enter(10000);
            Map.CloseAll();
            StaticValues._user.heartTime = (int)StaticValues.nowTime() + 3000;
            host.Wait(1f);
            MapUIEvent.Instance.OnShowPanelShop(1);
            Transform popup = Map.Panels().Single().GetChild(0);
            // Child 5 of the shop popup stays hidden for a guest, while
            // GiftTabShowsForFacebookUser expects it shown after a Facebook login.
            Assert.False(popup.GetChild(5).gameObject.activeSelf);

            host.Wait(0.3f);
            // The first coin pack is bought with money. Unpaid, it only logs "not paid" with its
            // product id and leaves the 10000 coins untouched.
            host.Press(popup.GetChild(7).GetChild(0).GetChild(0).GetChild(0).GetChild(0));
            Assert.Contains(host.Log, l => l.Contains(Define.SHOP_COIN_IDS[0].productID + ": not paid"));
            Assert.Equal(10000, StaticValues._user.coinCount);

            // Child 2 opens the heart tab. The second heart pack costs its needCoin and leaves the
            // user with 5 hearts.
            host.Press(popup.GetChild(2), 0.3f);
            host.Press(popup.GetChild(6).GetChild(1).GetChild(1).GetChild(1));
            Assert.Equal((5, 10000 - Define.SHOP_HEART_IDS[1].needCoin), (StaticValues._user.heartCount, StaticValues._user.coinCount));

            // Child 4 opens the item tab. After reloading saved data, item slot 0 holds the pack's
            // quantity and coins are down by both prices, so both purchases were saved.
            host.Press(popup.GetChild(4), 0.3f);
            host.Press(popup.GetChild(8).GetChild(0).GetChild(0).GetChild(0).GetChild(0));
            StaticValues.LoadUserData();
            Assert.Equal(Define.SHOP_GAME_ITEM_IDS[0].quantity, StaticValues._user.gameItemCount[0]);
            Assert.Equal(10000 - Define.SHOP_HEART_IDS[1].needCoin - Define.SHOP_GAME_ITEM_IDS[0].needCoin, StaticValues._user.coinCount);
        }

        [Fact]
        public void GiftTabShowsForFacebookUser()
        {
            using GameHost host = Map.EnterFacebook();
            Map.CloseAll();
            MapUIEvent.Instance.OnShowPanelShop(3);
            Assert.True(Map.Panels().Single().GetChild(0).GetChild(5).gameObject.activeSelf);
        }
    }
}

namespace Tests
{
    public class MailTests
    {
        [Fact]
        public void MailboxListsServerMailAndClaimsEachKind()
        {
            using GameHost host = Map.EnterFacebook(seed: store =>
            {
                string me = StandInAccounts.Me.Id, alice = StandInAccounts.Friends[0].Id;
                // Four of these five mails list in the first tab. The "heart" mail sent by a
                // friend belongs to the second tab, so the grid below has four rows.
                store.Send(me, "facebook", "coupon", "Coupon reward", "COIN", 100);
                store.Send(me, "facebook", "coupon", "Coupon reward", "ITEM2", 2);
                store.Send(me, "gift", alice, "Alice sent you a gift", "HEARTTIME", 3600);
                store.Send(me, "facebook", "coupon", "Coupon reward", "HEART", 1);
                store.Send(me, "heart", alice, "sent you a heart", "HEART", 1);
            });
            Map.CloseAll();
            // The mail dot is lit after login because the store already holds mail for the player.
            Assert.True(MapUIObjects.Instance._mailDot.activeSelf);
            MapUIEvent.Instance.OnShowPanelMail();
            host.Wait(0.5f);
            Transform grid = Map.Panels().Single().GetChild(0).GetChild(2).GetChild(1).GetChild(0);
            Assert.Equal(4, grid.childCount);
            // Finds the first row whose label contains the text, such as "x100" for the coin
            // coupon or "hour" for the HEARTTIME gift.
            Transform Row(string item) => grid.Cast<Transform>().First(r => r.GetChild(0).GetChild(0).GetComponent<Text>().text.Contains(item));

            host.Press(Row("x100").GetChild(2));
            Assert.Equal(100, StaticValues._user.coinCount);
            host.Press(Row("x2").GetChild(2));
            Assert.Equal(2, StaticValues._user.gameItemCount[1]);
            // A HEARTTIME mail of 3600 seconds moves unlimitedTime past now + 3500, leaving 100 s
            // of slack for elapsed time.
            host.Press(Row("hour").GetChild(2));
            Assert.True(StaticValues._user.unlimitedTime > StaticValues.nowTime() + 3500);
            // The coupon heart is not claimed: a message panel opens and its row stays. One row
            // and two server mails remain, that heart and the friend's heart.
            host.Press(Row("x1").GetChild(2));
            Assert.Contains(Map.Panels(), p => p.name.StartsWith("_panelMessage"));
            Assert.Single(grid.Cast<Transform>());
            Assert.Equal(2, host.Server.Store.Mails.Count);
            // Reloads saved data to show the claims were written, not only held in memory.
            StaticValues.LoadUserData();
            Assert.Equal((100, 2), (StaticValues._user.coinCount, StaticValues._user.gameItemCount[1]));

            // The second tab: a friend's heart, claimed with fewer than five hearts.
            StaticValues._user.unlimitedTime = 0;
            // Clears unlimited time and sets heartTime two refill periods ahead, less a minute,
            // then waits 1.1 s. Claiming the friend's heart must then leave 4 hearts and remove
            // that heart mail from the store.
            StaticValues._user.heartTime = (int)StaticValues.nowTime() + 2 * StaticValues._refillTime - 60;
            host.Wait(1.1f);
            // Host path to the mailbox tabs. Child0/Child1 selects the second tab, and Child6 on
            // the listed row claims it.
            const string tabs = "MapCanvas/UILayer/_panelsParent/_panelMailObject(Clone)/Child0/Child2";
            host.Click(tabs + "/Child0/Child1");
            host.Click(tabs + "/Child2/Child0/_noteListMail(Clone)/Child6");
            host.Wait(0.3f);
            Assert.Equal(4, StaticValues._user.heartCount);
            Assert.DoesNotContain(host.Server.Store.Mails, m => m.Kind == "heart" && m.Owner == StandInAccounts.Me.Id);
        }

        [Fact]
        public void AClaimCountsOnlyOnceTheServerHasAcceptedIt()
        {
            using GameHost host = Map.EnterFacebook(seed: store =>
            {
                string me = StandInAccounts.Me.Id, alice = StandInAccounts.Friends[0].Id;
                store.Send(me, "facebook", "coupon", "Coupon reward", "COIN", 100);
                store.Send(me, "gift", alice, "Alice sent you a gift", "ITEM2", 2);
                store.Send(me, "heart", alice, "sent you a heart", "HEART", 1);
            });
            Map.CloseAll();
            MapUIEvent.Instance.OnShowPanelMail();
            host.Wait(0.5f);
            Transform grid = Map.Panels().Single().GetChild(0).GetChild(2).GetChild(1).GetChild(0);
            Transform[] rows = grid.Cast<Transform>().ToArray();
            // Keeps a copy of the mails so they can be put back after the store is emptied.
            var mails = host.Server.Store.Mails.ToList();

            // Claimed on another device meanwhile: the server refuses, and nothing is granted.
            host.Server.Store.Mails.Clear();
            // Each claim is pressed while the store holds no mail, so nothing is granted. Both
            // first-tab rows stay; the heart mail lists in the other tab.
            foreach (Transform row in rows) host.Press(row.GetChild(2), 0.3f);
            Assert.Equal((0, 0), (StaticValues._user.coinCount, StaticValues._user.gameItemCount[1]));
            Assert.Equal(2, grid.childCount);

            // A second tap before the server's reply counts once.
            host.Server.Store.Mails.AddRange(mails);
            // rows[1] is the coin coupon row. The first press waits 0 s so the second lands before
            // the reply, yet coins rise by 100 only once.
            host.Press(rows[1].GetChild(2), 0f);
            host.Press(rows[1].GetChild(2), 0.3f);
            Assert.Equal(100, StaticValues._user.coinCount);

            // Nor is a friend's heart while the server cannot be reached.
            StaticValues._user.heartTime = (int)StaticValues.nowTime() + 2 * StaticValues._refillTime - 60;
            host.Wait(1.1f);
            int hearts = StaticValues._user.heartCount;
            const string tabs = "MapCanvas/UILayer/_panelsParent/_panelMailObject(Clone)/Child0/Child2";
            host.Click(tabs + "/Child0/Child1");
            host.Wait(0.3f);
            // Disposing the server makes it unreachable. The heart claim then leaves the heart
            // count and the row unchanged.
            host.Server.Dispose();
            host.Click(tabs + "/Child2/Child0/_noteListMail(Clone)/Child6");
            host.Wait(0.3f);
            Assert.Equal(hearts, StaticValues._user.heartCount);
            Assert.True(host.Active(tabs + "/Child2/Child0/_noteListMail(Clone)"));
        }

        [Fact]
        public void AGuestsMailRefusedByTheServerGrantsNothing()
        {
            using GameHost host = Map.Enter();
            host.Server.Store.Send(StaticValues._user.userId, "guest", "coupon", "Coupon reward", "COIN", 100);
            Map.CloseAll();
            MapUIEvent.Instance.OnShowPanelMail();
            host.Wait(0.5f);
            // A guest's mail grid sits under child 3, not the child 2 used after a Facebook login.
            Transform grid = Map.Panels().Single().GetChild(0).GetChild(3).GetChild(0).GetChild(0);
            // Emptying the store after the list is shown makes the claim fail, so coins stay 0 and
            // the row stays.
            host.Server.Store.Mails.Clear();
            host.Press(grid.GetChild(0).GetChild(2), 0.3f);
            Assert.Equal(0, StaticValues._user.coinCount);
            Assert.Equal(1, grid.childCount);
        }

        [Fact]
        public void CouponCodesGiveTheirMessagesAndAGoodOneLightsMail()
        {
            using GameHost host = Map.Enter();
            Store.Coupon coupon = new Store.Coupon { Code = "GOOD1", Name = "Welcome" };
            coupon.Rewards.Add(("COIN", 500));
            host.Server.Store.Coupons.Add(coupon);
            Map.CloseAll();
            // Turns the mail dot off, so a lit dot afterwards can only come from a redeemed code.
            MapUIObjects.Instance._mailDot.SetActive(false);
            // Opens the coupon panel and types the code into its input with a host "type" command,
            // expecting an empty reply. It then presses child 4 and returns the message of the
            // newest panel, closing every panel before the next call.
            string Redeem(string code)
            {
                MapUIEvent.Instance.OnShowPanelEventCoupon();
                Transform popup = Map.Panels().Last().GetChild(0);
                Assert.Equal("", host.Execute("type MapCanvas/UILayer/_panelsParent/_panelEventCoupon(Clone)/Child0/Child3 " + code));
                host.Press(popup.GetChild(4), 0.3f);
                string message = Map.Panels().Last().GetChild(0).GetChild(2).GetComponent<Text>().text;
                Map.CloseAll();
                return message;
            }
            // An unknown code, a good code and the same code again each give their own localized
            // message. The good code's reward lands as one COIN 500 mail to the player.
            Assert.Equal(I2.Loc.LocalizationManager.GetTermTranslation("UI_Message_NotExistCode"), Redeem("NOPE"));
            Assert.Equal(I2.Loc.LocalizationManager.GetTermTranslation("UI_Message_Event_Reward"), Redeem("GOOD1"));
            Assert.True(MapUIObjects.Instance._mailDot.activeSelf);
            Assert.Equal(I2.Loc.LocalizationManager.GetTermTranslation("UI_Message_UsedCode"), Redeem("GOOD1"));
            Store.Mail mail = Assert.Single(host.Server.Store.Mails);
            Assert.Equal((StaticValues._user.userId, "COIN", 500), (mail.Owner, mail.ItemType, mail.Quantity));
        }
    }
}

namespace Tests
{
    public class GiftTests
    {
        /// <summary>
        /// Opens shop tab 3, whose gift page is child 9, and picks and buys a gift. It ticks the
        /// first friend row in the friend panel that opens, confirms, then presses child 2 of the
        /// gift page's list.
        /// </summary>
        static void SendGift(GameHost host)
        {
            Map.CloseAll();
            MapUIEvent.Instance.OnShowPanelShop(3);
            Transform giftPage = Map.Panels().Single().GetChild(0).GetChild(9);
            host.Click(giftPage.GetChild(2).GetChild(1).GetChild(0));
            host.Press(giftPage.GetChild(1).GetChild(2), 0.3f);
            Transform friends = Map.Panels().Last().GetChild(0);
            Transform row = friends.GetChild(2).GetChild(0).GetChild(0);
            host.Click(row);
            host.Press(friends.GetChild(3));
            host.Press(giftPage.GetChild(2).GetChild(2), 0.3f);
        }

        [Fact]
        public void GiftPurchaseUnpaidSendsNothingPaidReachesFriendsMail()
        {
            using GameHost host = Map.EnterFacebook();
            SendGift(host);
            // Unpaid by default: the log says "not paid" and no mail reaches the store.
            Assert.Contains(host.Log, l => l.Contains(Define.SHOP_GIFT_IDS[0].productID + ": not paid"));
            Assert.Empty(host.Server.Store.Mails);

            // Once paid, the same steps give one gift mail of 1000 coins to the first friend and
            // one pay log.
            UnityIap.Instance.SetPaid(true);
            SendGift(host);
            Store.Mail mail = Assert.Single(host.Server.Store.Mails);
            Assert.Equal((StandInAccounts.Friends[0].Id, "gift", "COIN", 1000), (mail.Owner, mail.Kind, mail.ItemType, mail.Quantity));
            Assert.Single(host.Server.Store.PayLogs);
        }
    }
}

namespace Tests
{
    public class AchievementTests
    {
        [Fact]
        public void OpenedStagesFillProgressAndRewardIsClaimedOnce()
        {
            using GameHost host = Map.Enter(0, Enumerable.Repeat((3, 100), 30).ToArray());
            Map.CloseAll();
            MapUIEvent.Instance.OnShowPanelAchieve();
            host.Wait(0.7f);
            Transform grid = Map.Panels().Single().GetChild(0).GetChild(2).GetChild(0);
            Transform level = grid.GetChild(0);
            Assert.Equal(1f, level.GetChild(0).GetChild(0).GetComponent<Image>().fillAmount);
            Assert.True(level.GetChild(1).GetComponent<Button>().enabled);
            // Pressed twice, yet coins equal one reward and the button ends disabled. The saved
            // flag and the server's [true,false,false,false] confirm a single claim.
            host.Press(level.GetChild(1));
            host.Press(level.GetChild(1));
            Assert.Equal(Define.ACHIEVE_ITEMS[0].coinCount, StaticValues._user.coinCount);
            Assert.False(level.GetChild(1).GetComponent<Button>().enabled);
            StaticValues.LoadUserData();
            Assert.True(StaticValues._achieveReceivedRewards[0]);
            Assert.Equal("[true,false,false,false]", host.Server.Store.Users.Single().Achievements.ToJsonString());
        }

        [Fact]
        public void AFacebookPlayersClaimedCoinsReachASecondDevice()
        {
            // Both devices use this one server. The player's first theme holds 30 stages of
            // [3,100], enough for the first achievement.
            using var server = new Server();
            Store.User me = server.Store.NewUser();
            me.FacebookId = StandInAccounts.Me.Id;
            me.Themes[0] = System.Text.Json.Nodes.JsonNode.Parse("[" + string.Join(",", Enumerable.Repeat("[3,100]", 30)) + "]");
            // Each device gets a fresh preference folder, so anything the second device shows has
            // to come from the server.
            GameHost Device()
            {
                var host = new GameHost(new HostOptions { PrefsFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "puzzle-tests", Guid.NewGuid().ToString("N")), Scene = "LoadScene", Server = server.Url });
                host.Wait(0.2f);
                host.Click("UILayer/_btnFacebook");
                host.Wait(1f);
                return host;
            }
            using (GameHost host = Device())
            {
                Map.CloseAll();
                MapUIEvent.Instance.OnShowPanelAchieve();
                host.Wait(0.7f);
                host.Press(Map.Panels().Single().GetChild(0).GetChild(2).GetChild(0).GetChild(0).GetChild(1), 0.3f);
            }
            using (GameHost host = Device())
            {
                // The second device starts with empty local data, yet shows the claimed coins and
                // the received flag.
                Assert.Equal(Define.ACHIEVE_ITEMS[0].coinCount, StaticValues._user.coinCount);
                Assert.True(StaticValues._achieveReceivedRewards[0]);
            }
        }
    }
}

namespace Tests
{
    public class FriendTests
    {
        /// <summary>
        /// JSON for a theme holding one stage as [[stars,score]].
        /// </summary>
        static System.Text.Json.Nodes.JsonNode Stage1(int stars, int score) => System.Text.Json.Nodes.JsonNode.Parse($"[[{stars},{score}]]");

        [Fact]
        public void StartPanelRanksFriendsScoresAndSendsAHeart()
        {
            using GameHost host = Map.EnterFacebook(seed: store =>
            {
                store.ByFacebook(StandInAccounts.Friends[0].Id).Themes[0] = Stage1(3, 900);
                store.ByFacebook(StandInAccounts.Friends[1].Id).Themes[0] = Stage1(2, 500);
                Store.User me = store.NewUser();
                (me.FacebookId, me.Themes[0]) = (StandInAccounts.Me.Id, Stage1(1, 300));
            });
            Map.CloseAll();
            // Opening stage 1 lists scores highest first, 900, 500 and 300, with the first friend
            // on top and the player's own 300 last.
            host.Click("MapCanvas/MapRoad/Area0/Stages/1");
            host.Wait(1f);
            Transform grid = Map.Panels().Single(p => p.name == "Panel-Start").GetChild(1).GetChild(0).GetChild(0);
            Assert.Equal(new[] { "900", "500", "300" }, grid.Cast<Transform>().Select(r => r.GetChild(1).GetChild(3).GetComponent<Text>().text));
            Assert.Equal("Alice Kim", grid.GetChild(0).GetChild(1).GetChild(2).GetComponent<Text>().text);

            Transform ben = grid.GetChild(1);
            // Child 3 of the second row sends a heart. The result is one heart mail from the
            // player to the second friend, child 4 of the row shown and isSendHeart set.
            host.Press(ben.GetChild(3), 0.3f);
            Store.Mail heart = Assert.Single(host.Server.Store.Mails);
            Assert.Equal((StandInAccounts.Friends[1].Id, "heart", StandInAccounts.Me.Id), (heart.Owner, heart.Kind, heart.SenderId));
            Assert.True(ben.GetChild(4).gameObject.activeSelf);
            Assert.True(StaticValues._friends.Single(f => f.facebookId == StandInAccounts.Friends[1].Id).isSendHeart);
        }
    }
}

namespace Tests
{
    public class FriendPanelTests
    {
        [Fact]
        public void InvitePanelListsInvitableFriendsAndSendsToAllSelected()
        {
            using GameHost host = Map.EnterFacebook();
            Map.CloseAll();
            MapUIEvent.Instance.OnShowPanelFriend();
            // The grid lists only friends that do not play. Child 1 ticks every row, and child 2
            // sends one request to all of them, in the order of StandInAccounts.Friends.
            Transform fb = Map.Panels().Single().GetChild(0).GetChild(2);
            Transform grid = fb.GetChild(0).GetChild(0);
            Assert.Equal(new[] { "Dana Cho", "Eli Song", "Fay Han" }, grid.Cast<Transform>().Select(r => r.GetChild(2).GetComponent<Text>().text));
            host.Click(fb.GetChild(1));
            Assert.All(grid.Cast<Transform>(), r => Assert.True(r.GetComponent<Toggle>().isOn));
            host.Press(fb.GetChild(2));
            var request = StandInAccounts.Requests.Last();
            Assert.Equal(StandInAccounts.Friends.Where(f => !f.PlaysGame).Select(f => f.Id), request.to);
            Assert.Equal("Successful", Map.Panels().Last().GetChild(0).GetChild(2).GetComponent<Text>().text);
        }

        [Fact]
        public void EventViewListsFriendsInBothTabsAndAsksAndSendsThroughTheServer()
        {
            using GameHost host = Map.EnterFacebook();
            Map.CloseAll();
            // Opens the event view with a host "call" command. Its ask and send lists each hold
            // three friends.
            host.Execute("call MapUIEvent.OnEventDetailClick");
            Transform ask = MapUIObjects.Instance._panelEventObject.transform.GetChild(3).GetChild(2);
            Transform send = MapUIObjects.Instance._panelEventObject.transform.GetChild(4).GetChild(2);
            Assert.Equal((3, 3), (ask.childCount, send.childCount));
            // A friend ticked and unticked again is left out.
            ask.GetChild(1).GetChild(0).GetComponent<Toggle>().isOn = true;
            ask.GetChild(1).GetChild(0).GetComponent<Toggle>().isOn = false;
            // Only the first ask row stays ticked, so one ask mail goes to the first friend and
            // isAskHeart is set.
            ask.GetChild(0).GetChild(0).GetComponent<Toggle>().isOn = true;
            host.Execute("call MapUIEvent.OnAskEventToFriends");
            host.Wait(0.3f);
            string alice = StandInAccounts.Friends[0].Id, ben = StandInAccounts.Friends[1].Id;
            Assert.Equal(new[] { alice }, host.Server.Store.Mails.Where(m => m.Kind == "ask").Select(m => m.Owner));
            Assert.True(StaticValues._friends.Single(f => f.facebookId == alice).isAskHeart);

            send.GetChild(0).GetChild(0).GetComponent<Toggle>().isOn = true;
            send.GetChild(0).GetChild(0).GetComponent<Toggle>().isOn = false;
            // Only the second send row stays ticked, so one heart mail goes to the second friend.
            send.GetChild(1).GetChild(0).GetComponent<Toggle>().isOn = true;
            host.Execute("call MapUIEvent.OnSendEventToFriends");
            host.Wait(0.3f);
            Assert.Equal(new[] { ben }, host.Server.Store.Mails.Where(m => m.Kind == "heart").Select(m => m.Owner));
            Assert.True(StaticValues._friends.Single(f => f.facebookId == ben).isSendHeart);
        }

        [Fact]
        public void HeartPanelSendsToThePickedRowAndAcceptsAPickedRequest()
        {
            using GameHost host = Map.EnterFacebook();
            Map.CloseAll();
            MapUIEvent.Instance.OnShowPanelHeart(0);
            host.Wait(0.2f);
            const string fb = "MapCanvas/UILayer/_panelsParent/_panelHeartObject(Clone)/Child0/Child2";
            // Row #2 of the first list shows the second friend's name, and Child5 sends that row a
            // heart.
            Assert.Equal("Ben Park", host.Find(fb + "/Child1/Child0/_heartFBAskFriend(Clone)#2/Child1/Child0").GetComponent<Text>().text);
            host.Click(fb + "/Child1/Child0/_heartFBAskFriend(Clone)#2");
            host.Click(fb + "/Child5");
            host.Wait(0.3f);
            Store.Mail sent = Assert.Single(host.Server.Store.Mails);
            Assert.Equal((StandInAccounts.Friends[1].Id, "heart"), (sent.Owner, sent.Kind));

            // Child3 is pressed, row #3 of the list under Child2 is picked, and Child6 then sends
            // a heart mail to the third friend.
            host.Click(fb + "/Child3");
            host.Click(fb + "/Child2/Child0/_heartFBAskFriend(Clone)#3");
            host.Click(fb + "/Child6");
            host.Wait(0.3f);
            Assert.Contains(host.Server.Store.Mails, m => m.Kind == "heart" && m.Owner == StandInAccounts.Friends[2].Id);
        }
    }
}
