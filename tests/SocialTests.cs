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
            Assert.False(popup.GetChild(5).gameObject.activeSelf);

            host.Press(popup.GetChild(7).GetChild(0).GetChild(0).GetChild(0).GetChild(0));
            Assert.Contains(host.Log, l => l.Contains(Define.SHOP_COIN_IDS[0].productID + ": not paid"));
            Assert.Equal(10000, StaticValues._user.coinCount);

            host.Press(popup.GetChild(6).GetChild(1).GetChild(1).GetChild(1));
            Assert.Equal((5, 10000 - Define.SHOP_HEART_IDS[1].needCoin), (StaticValues._user.heartCount, StaticValues._user.coinCount));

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
