using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    public class ObstacleTests
    {
        readonly ITestOutputHelper _out;
        public ObstacleTests(ITestOutputHelper output) { _out = output; }

        void Dump(GameHost host)
        {
            foreach (var l in host.Log.Where(l => l.Contains("Exception") || l.Contains("   at ")).Take(20)) _out.WriteLine(l);
        }

        [Fact]
        public void ChainedBlockBreaksItsChainWhenMatched()
        {
            using GameHost host = Board.Start(1, layout: () => Board.Stage(new[] { "2 4 5 2 3", "5 3 4 3 1", "4 5 1 4 5", "1 201 2 5 4", "3 1 4 1 3" }));
            Assert.Equal(1, StaticValues._breakObsCount[1]);
            BlockCover chained = StaticValues._tiles[1][1]._block;
            Assert.True(chained._isFixed && chained._block._isObstacle);
            host.Execute("drag 2 1 up");
            host.Wait(3f);
            Dump(host);
            Assert.Equal(0, StaticValues._breakObsCount[1]);
            Assert.False(chained._isFixed);
        }
    }
}
