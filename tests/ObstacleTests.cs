/*
 * Lays out small 5×5 boards with obstacle pieces, makes one swap through the host's drag command,
 * and checks the obstacle counters in StaticValues._breakObsCount or the tiles afterwards. Row
 * strings are listed top row first, and _tiles[y][x] counts y from the bottom. The tiles and snow
 * arrays are indexed y × 5 + x. After runs one such turn and returns a copy of the counters, and
 * most tests build on it. Engine errors are written to the test output through DumpErrors before
 * the assertions.
 */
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

        [Fact]
        public void ChainedBlockBreaksItsChainWhenMatched()
        {
            using GameHost host = Board.Start(1, layout: () => Board.Stage(new[] { "2 4 5 2 3", "5 3 4 3 1", "4 5 1 4 5", "1 201 2 5 4", "3 1 4 1 3" }));
            // The single chained piece starts the chain counter at 1. It sits in the fourth string
            // at column 1, which is _tiles[1][1].
            Assert.Equal(1, StaticValues._breakObsCount[1]);
            BlockCover chained = StaticValues._tiles[1][1]._block;
            Assert.True(chained._isFixed && chained._block._isObstacle);
            host.Execute("drag 2 1 up");
            host.Wait(3f);
            host.DumpErrors(_out);
            Assert.Equal(0, StaticValues._breakObsCount[1]);
            Assert.False(chained._isFixed);
        }

        // A run of 1s in the second row from the bottom is made by "drag 2 1 right"; the cell above its middle is (1, 2).
        static string[] Beside(string above) => new[] { "2 4 5 2 3", "5 3 4 3 1", "4 " + above + " 2 4 5", "1 1 2 1 4", "3 2 4 1 3" };

        int[] After(string[] rows, string drag = "2 1 right", string extra = "", int[] tiles = null, int[] snow = null, System.Action<GameHost> before = null)
        {
            using GameHost host = Board.Start(1, layout: () => Board.Stage(rows, extra: extra, tiles: tiles, snow: snow));
            before?.Invoke(host);
            host.Execute("drag " + drag);
            host.Wait(4f);
            host.DumpErrors(_out);
            // Copies the counters before the using disposes the host, so the caller gets the
            // values at the end of the turn.
            return (int[])StaticValues._breakObsCount.Clone();
        }

        [Fact]
        public void ARunStartingOnChainedPiecesIsMatchedAndBreaksTheirChains() =>
            Assert.Equal(0, After(new[] { "2 4 5 2 3", "5 3 4 3 5", "4 5 1 4 5", "201 201 3 4 2", "3 2 4 1 3" }, "2 1 up",
                before: h => Assert.Equal(2, StaticValues._breakObsCount[1]))[1]);

        [Fact]
        public void BoxBesideARunBreaksAndItsGoalCountsDown() =>
            Assert.Equal(0, After(Beside("401"), before: h => Assert.Equal(1, StaticValues._breakObsCount[0]))[0]);

        [Theory]
        [InlineData("701", 0)]
        [InlineData("705", 1)]
        public void OnlyTheShieldedMetalBoxBreaksBesideARun(string box, int goal)
        {
            using GameHost host = Board.Start(1, layout: () => Board.Stage(Beside(box)));
            Assert.Equal(goal, StaticValues._breakObsCount[6]);
            host.Execute("drag 2 1 right");
            host.Wait(4f);
            host.DumpErrors(_out);
            Assert.Equal(0, StaticValues._breakObsCount[6]);
            // The cell above the run still holds a cover of the same type only for the goal 0
            // case. So "701" survives and "705" breaks, and either way counter 6 ends at 0.
            BlockCover above = StaticValues._tiles[2][1]._block;
            Assert.Equal(goal == 0, above && above._block._blockType == (BlockType)int.Parse(box));
        }

        [Fact]
        public void IceInTheRunLosesOneLayerAMatch()
        {
            using GameHost host = Board.Start(1, layout: () => Board.Stage(new[] { "2 4 5 2 3", "5 3 4 3 1", "4 5 2 4 5", "1 421 2 1 4", "3 2 4 1 3" }));
            BlockCover ice = StaticValues._tiles[1][1]._block;
            int layers = ice._shieldCount;
            host.Execute("drag 2 1 right");
            host.Wait(4f);
            host.DumpErrors(_out);
            // The ice sits in the run at _tiles[1][1]. It loses exactly one shield layer, and
            // counter 4 reads 1 afterwards.
            Assert.Equal((layers - 1, 1), (ice._shieldCount, StaticValues._breakObsCount[4]));
        }

        [Theory]
        [InlineData("321", 3)]
        [InlineData("301", 2)]
        [InlineData("311", 5)]
        public void LavaCloudAndPoisonSpreadWhenNoneBrokeThatTurn(string kind, int goal)
        {
            int[] counts = After(new[] { "2 4 5 2 " + kind, "5 3 4 3 1", "4 5 2 4 5", "1 1 2 1 4", "3 2 4 1 3" });
            Assert.Equal(2, counts[goal]);
            // The piece starts at the top-right, _tiles[4][4], and the cell below it must now hold
            // the same kind. For "321" the character '3' must equal blockType / 100, so a 3xx type
            // matches.
            Assert.Equal((int)kind[0] - '0', (int)StaticValues._tiles[3][4]._block._block._blockType / 100);
        }

        [Fact]
        public void SnowLayerOnATileBreaksFromARunOnIt()
        {
            var snow = new int[25];
            // Index 5 is x 0, y 1, so that tile holds two snow layers. The tile count of 2 before
            // the turn falls to 1 after the run breaks one layer.
            snow[5] = 2;
            After(Beside("5"), snow: snow, before: h => Assert.Equal(2, StaticValues._tileCount));
            Assert.Equal(1, StaticValues._tiles[1][0]._shieldCount);
            Assert.Equal(1, StaticValues._tileCount);
        }

        [Theory]
        [InlineData("21", ",\"gameType\":1,\"ingredientCount\":[1,0,0,0,0,0]")]
        [InlineData("7", ",\"gameType\":4")]
        public void IngredientOrAlienFallingOntoTheGoalTileLeavesAndCounts(string piece, string goal)
        {
            var tiles = new int[25];
            // Index 1 is x 1, y 0, so the goal tile lies directly under the piece in the fourth
            // string. The extra JSON sets the game type and its counter, which must fall from 1 to
            // 0.
            tiles[1] = (int)TileType.GoalDown;
            int Left() => piece == "21" ? StaticValues._ingredientCount[0] : StaticValues._rescueCount[0];
            After(new[] { "2 4 5 2 3", "5 3 4 3 1", "4 5 2 4 5", "1 " + piece + " 2 3 4", "3 3 4 3 1" }, "2 0 right", goal, tiles,
                before: h => Assert.Equal(1, Left()));
            Assert.Equal(0, Left());
        }

        [Fact]
        public void TheRescueStagesAliensLeaveThroughItsBottomRow()
        {
            using GameHost host = Board.Start(5);
            Assert.Equal(2, StaticValues._rescueCount[0]);
            // True when any row above (x, y) in the same column holds Alien1. It counts rows y + 1
            // up to _blockLineCount − 1.
            bool BelowAlien(int x, int y) => Enumerable.Range(y + 1, StaticValues._blockLineCount - y - 1)
                .Any(j => StaticValues._tiles[j][x]._block && StaticValues._tiles[j][x]._block._block._blockType == BlockType.Alien1);
            for (int move = 0; move < 25 && StaticValues._rescueCount[0] > 0; move++)
            {
                // Swaps under an alien come first, and any matching swap is the fallback. The loop
                // stops at 25 moves or once both aliens have left.
                var (x, y, dir) = (Board.FindSwap(true, at: BelowAlien) ?? Board.FindSwap(true)).Value;
                host.Execute($"drag {x} {y} {dir}");
                host.Wait(4f);
            }
            host.DumpErrors(_out);
            Assert.Equal(0, StaticValues._rescueCount[0]);
        }

        [Fact]
        public void ABeltMovesItsRowOneCellAtTheEndOfTheTurn()
        {
            int[] TopRow(int[] tiles)
            {
                After(Beside("5"), tiles: tiles);
                // Reads the colours of the top row, y 4, after one turn on the given tiles.
                return Enumerable.Range(0, 5).Select(x => Board.Colour(x, 4)).ToArray();
            }
            int[] still = TopRow(null);
            var belt = new int[25];
            // Indices 20 to 24 are the top row, all set to MoveRight.
            for (int x = 0; x < 5; x++) belt[20 + x] = (int)TileType.MoveRight;
            // The belted row must be the still row shifted one place right with wrap-around:
            // [a,b,c,d,e] becomes [e,a,b,c,d].
            Assert.Equal(still.Skip(4).Concat(still.Take(4)), TopRow(belt));
        }
    }
}
