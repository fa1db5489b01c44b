/*
 * Plays stage 1 on a fixed 5-by-5 layout with chosen item counts and coins, and selects an item
 * through GameUIEvent. It then taps cells and checks the score, the item counts stored for the
 * user, and the shop panels that open when an item has run out.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    public class ItemTests
    {
        readonly ITestOutputHelper _out;
        public ItemTests(ITestOutputHelper output) { _out = output; }

        static readonly string[] Rows = { "2 4 5 2 3", "5 3 4 3 1", "4 5 3 4 5", "3 4 1 5 4", "1 2 4 1 3" };

        GameHost Play(int item, int count, int coins = 0)
        {
            // Sets the item count and the coins on the user before the stage starts, then selects
            // the item as if its button had been pressed.
            GameHost host = Board.Start(1, u => { u.gameItemCount[item] = count; u.coinCount = coins; }, () => Board.Stage(Rows));
            GameUIEvent.Instance.OnSelectItem(item);
            return host;
        }

        [Fact]
        public void HammerBreaksTheTappedBlockAndOneFewerIsSaved()
        {
            using GameHost host = Play(0, 2);
            Assert.Equal(BlockType.ItemHammer, StaticValues._selectedItemNum);
            host.Execute("tap 2 2");
            host.Wait(3f);
            host.DumpErrors(_out);
            Assert.True(StaticValues._currentScore >= 100 + StaticValues._brokenScore);
            Assert.Equal(BlockType.None, StaticValues._selectedItemNum);
            // Reloading the user data shows the count was stored and not only changed in memory: 2
            // − 1 = 1.
            StaticValues.LoadUserData();
            Assert.Equal(1, StaticValues._user.gameItemCount[0]);
        }

        [Fact]
        public void LineItemClearsItsRow()
        {
            using GameHost host = Play(1, 1);
            host.Execute("tap 2 2");
            host.Wait(3f);
            host.DumpErrors(_out);
            // The tapped row holds five blocks, so the score floor has five times _brokenScore.
            Assert.True(StaticValues._currentScore >= 100 + 5 * StaticValues._brokenScore);
            Assert.Equal(0, StaticValues._user.gameItemCount[1]);
        }

        [Fact]
        public void SwitchRefusedByAFixedCellLeavesTheBoardFreeForAnotherPick()
        {
            using GameHost host = Board.Start(1, u => u.gameItemCount[3] = 1, () => Board.Stage(new[] { "2 4 5 2 3", "5 3 4 3 1", "4 5 3 4 5", "3 4 1 704 4", "1 2 4 1 3" }));
            GameUIEvent.Instance.OnSelectItem(3);
            // The first two taps do not leave the board locked. The later tap on (1, 0) still
            // takes effect, and afterwards (0, 0) and (1, 0) read 2 and 1 with no blocks moving.
            host.Execute("tap 0 0");
            host.Execute("tap 3 1");
            host.Wait(2f);
            host.Execute("tap 1 0");
            host.Wait(3f);
            host.DumpErrors(_out);
            Assert.Equal((2, 1), (Board.Colour(0, 0), Board.Colour(1, 0)));
            Assert.False(StaticValues._isMovingBlocks);
        }

        [Fact]
        public void NoItemLeftOpensTheShopWhereCoinsBuyThem()
        {
            using GameHost host = Play(0, 0, 5000);
            // With none of the item left, selecting it opens the buy panel as the only panel.
            Transform shop = GameUIObjects.Instance._panelsParent.Cast<Transform>().Single();
            Assert.StartsWith("_panelBuyItemsObject", shop.name);
            host.Wait(0.5f);
            host.DumpErrors(_out);
            // Children 3, 4 and 5 under the panel's first child hold packs 0, 1 and 2, and each
            // pack has its buy button as child 3. Pressing pack 0's button sets the count to that
            // pack's quantity and takes its price off the 5000 coins.
            host.Press(shop.GetChild(0).GetChild(3).GetChild(3));
            Assert.Equal(Define.SHOP_GAME_ITEM1_IDS[0].quantity, StaticValues._user.gameItemCount[0]);
            Assert.Equal(5000 - Define.SHOP_GAME_ITEM1_IDS[0].needCoin, StaticValues._user.coinCount);

            // Too few coins for the x30 pack, which has its coin price, or the x10 one: the coin shop opens with its
            // packs, bought for money (unpaid).
            Transform x30 = shop.GetChild(0).GetChild(5).GetChild(3);
            // The price label shows the coin price with group separators, as the N0 format gives.
            Assert.Equal(Define.SHOP_GAME_ITEM1_IDS[2].needCoin.ToString("N0"), x30.GetChild(0).GetComponent<UnityEngine.UI.Text>().text);
            host.Press(x30);
            // The count stays at pack 0's quantity, so this press bought nothing.
            Assert.Equal(Define.SHOP_GAME_ITEM1_IDS[0].quantity, StaticValues._user.gameItemCount[0]);
            host.Press(shop.GetChild(0).GetChild(4).GetChild(3));
            // The coin shop opens as the last panel. Its pack list lies four levels below the
            // panel and holds one entry per coin pack.
            Transform packs = GameUIObjects.Instance._panelsParent.Cast<Transform>().Last().GetChild(0).GetChild(2).GetChild(0).GetChild(0);
            Assert.Equal(Define.SHOP_COIN_IDS.Count, packs.childCount);
            host.Press(packs.GetChild(1).GetChild(0));
            Assert.Contains(host.Log, l => l.Contains(Define.SHOP_COIN_IDS[1].productID + ": not paid"));
            // Coins stay where the first purchase left them.
            Assert.Equal(5000 - Define.SHOP_GAME_ITEM1_IDS[0].needCoin, StaticValues._user.coinCount);
        }
    }
}
