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
            Assert.Equal("1,234", MapUIObjects.Instance._textCoinCount.text);
            Assert.Equal("5", MapUIObjects.Instance._textHeartCount.text);
            Assert.Equal("FULL", MapUIObjects.Instance._textHeartTime.text);
            MapButton first = host.Find("MapCanvas/MapRoad/Area0/Stages/1").GetComponent<MapButton>();
            Assert.Equal(3, first._stars.Count(s => s.activeSelf));
            Assert.Equal(2, host.Find("MapCanvas/MapRoad/Area0/Stages/2").GetComponent<MapButton>()._stars.Count(s => s.activeSelf));
            Assert.NotNull(host.Find("MapCanvas/MapRoad/Area0/Stages/3/BottomCircle"));
            Assert.Equal(CarObject.Instance.transform.parent, host.Find("MapCanvas/MapRoad/Area0").transform);
            host.Wait(0.5f);
            Assert.Single(Map.Panels(), p => p.name.StartsWith("_panelDailyBonusObject"));

            Map.CloseAll();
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
        static int Now => (int)StaticValues.nowTime();
        static int Seconds(string mmss) => int.Parse(mmss.Split(':')[0]) * 60 + int.Parse(mmss.Split(':')[1]);

        [Fact]
        public void HeartRefillsAfterItsPeriodAndIsSaved()
        {
            using GameHost host = Map.Enter();
            StaticValues._user.heartTime = Now + StaticValues._refillTime + 5;
            host.Wait(1f);
            Assert.Equal("3", MapUIObjects.Instance._textHeartCount.text);
            Assert.InRange(Seconds(MapUIObjects.Instance._textHeartTime.text), 3, 5);
            host.Wait(10f);
            Assert.Equal("4", MapUIObjects.Instance._textHeartCount.text);
            StaticValues.LoadUserData();
            Assert.Equal(4, StaticValues._user.heartCount);
        }

        [Fact]
        public void UnlimitedHeartTimeCountsDown()
        {
            using GameHost host = Map.Enter();
            StaticValues._user.unlimitedTime = Now + 600;
            host.Wait(1f);
            int left = Seconds(MapUIObjects.Instance._textHeartTime.text);
            Assert.InRange(left, 597, 600);
            host.Wait(10f);
            Assert.Equal(left - 10, Seconds(MapUIObjects.Instance._textHeartTime.text));
            Assert.True(MapUIObjects.Instance._textHeartCount.transform.GetChild(0).gameObject.activeSelf);
        }

        [Fact]
        public void AdRefillGivesUnlimitedTimeAndCoinRefillTakes4000()
        {
            using GameHost host = Map.Enter(5000, edit: u => u.heartTime = Now + 3000);
            Map.CloseAll();
            MapUIEvent.Instance.OnShowAdsForHeart();
            Assert.Equal(Now + StaticValues._freeHeartTime, StaticValues._user.unlimitedTime);

            StaticValues._user.unlimitedTime = 0;
            host.Wait(1f);
            MapUIEvent.Instance.OnBuyFullHeartByCoin(4000);
            Assert.Equal((5, 1000), (StaticValues._user.heartCount, StaticValues._user.coinCount));

            StaticValues._user.heartTime = Now + 3000;
            host.Wait(1f);
            MapUIEvent.Instance.OnBuyFullHeartByCoin(4000);
            Assert.Equal(1000, StaticValues._user.coinCount);
            Assert.Contains(Map.Panels(), p => p.name.StartsWith("_panelShopObject"));
        }
    }
}
