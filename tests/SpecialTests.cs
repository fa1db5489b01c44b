/*
 * Checks special-piece behaviour on boards staged from rows of space-separated tokens. Each helper
 * starts a host with Board.Stage, sends a "drag x y direction" command, waits simulated seconds
 * and then reads the global StaticValues state the game left behind. After reports which helper
 * type formed, while ScoreAfter and Combination turn the score into a count of broken blocks. In
 * the drag commands y counts up from the last row string, so "2 0 up" swaps the third token of the
 * last row with the one above it.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    public class SpecialPieceTests
    {
        readonly ITestOutputHelper _out;
        public SpecialPieceTests(ITestOutputHelper output) { _out = output; }

        /// <summary>
        /// Three upper rows reused by tests that differ only in their bottom two rows.
        /// </summary>
        static readonly string[] Top = { "2 4 5 2 3", "5 3 4 3 1", "4 5 3 4 5" };

        HelperType After(string[] rows, string swap)
        {
            using GameHost host = Board.Start(1, layout: () => Board.Stage(rows));
            host.Execute("drag " + swap);
            host.Wait(3f);
            host.DumpErrors(_out);
            // Scans the 5 x 5 grid in row-major order, so i = 7 reads row 1, column 2; empty tiles
            // and plain blocks map to None and are dropped.
            var specials = Enumerable.Range(0, 25).Select(i => StaticValues._tiles[i / 5][i % 5]._block ? StaticValues._tiles[i / 5][i % 5]._block._block._helperType : HelperType.None).Where(t => t != HelperType.None).ToArray();
            // First throws when no special piece formed, which fails the test instead of returning
            // a default.
            return specials.First();
        }

        [Fact]
        public void FourInARowMakesALinePiece() =>
            Assert.Equal(HelperType.Width1Line, After(Top.Concat(new[] { "3 4 1 5 4", "1 1 2 1 3" }).ToArray(), "2 0 up"));

        [Fact]
        public void FourUpAColumnMakesALinePieceDown() =>
            Assert.Equal(HelperType.Height1Line, After(new[] { "2 4 5 2 3", "5 3 1 3 1", "4 5 1 4 5", "3 1 2 5 4", "1 2 1 4 3" }, "1 1 right"));

        [Fact]
        public void AnLMakesABomb() =>
            Assert.Equal(HelperType.Bomb, After(new[] { "2 4 5 2 3", "5 3 4 4 1", "4 5 1 3 5", "3 4 1 5 4", "1 1 2 1 3" }, "2 0 right"));

        [Fact]
        public void FiveInARowMakesAColourBomb() =>
            Assert.Equal(HelperType.ColorBomb, After(Top.Concat(new[] { "3 4 1 5 4", "1 1 2 1 1" }).ToArray(), "2 0 up"));

        int ScoreAfter(string[] rows, string swap)
        {
            using GameHost host = Board.Start(1, layout: () => Board.Stage(rows));
            host.Execute("drag " + swap);
            host.Wait(4f);
            host.DumpErrors(_out);
            // Integer division counts the score in units of _brokenScore, which the tests compare
            // with block counts.
            return StaticValues._currentScore / StaticValues._brokenScore;
        }

        [Fact]
        public void ColourBombSwappedClearsEveryBlockOfThatColour()
        {
            string[] rows = { "2 4 5 2 3", "5 3 4 3 1", "4 5 3 4 5", "3 4 1 5 4", "1 660 2 1 3" };
            // Counts only the exact token "2", giving three plain 2s here; multi-digit tokens are
            // not counted.
            int twos = string.Join(" ", rows).Split(' ').Count(c => c == "2");
            Assert.True(ScoreAfter(rows, "1 0 right") >= twos, "every block of colour 2 broke");
        }

        /// <summary>
        /// A row and a column of a 5 x 5 board share one tile, so at least 5 + 5 - 1 = 9 blocks
        /// break.
        /// </summary>
        [Fact]
        public void TwoLinePiecesSwappedClearARowAndAColumn() =>
            Assert.True(ScoreAfter(new[] { "2 4 5 2 3", "5 3 4 3 1", "4 5 3 4 5", "3 4 1 5 4", "1 601 622 1 3" }, "1 0 right") >= 9);

        [Fact]
        public void MatchedLinePieceClearsItsRow()
        {
            using GameHost host = Board.Start(1, layout: () => Board.Stage(Top.Concat(new[] { "3 4 1 5 4", "601 1 2 3 4" }).ToArray()));
            host.Execute("drag 2 0 up");
            host.Wait(2f);
            host.DumpErrors(_out);
            // Five times _brokenScore is the full width of the last row.
            Assert.True(StaticValues._currentScore >= 5 * StaticValues._brokenScore, "the whole row broke: " + StaticValues._currentScore);
        }

        /// <summary>Two special pieces side by side at the bottom of a 7 x 7 board without runs, swapped: the blocks broken.</summary>
        int Combination(string a, string b)
        {
            // Each plain tile is (x + 2 * (6 - r)) % 5 + 1, so horizontal neighbours differ by one
            // and vertical neighbours by two modulo 5, and no two adjacent tiles match; the
            // top-left tile, for example, is 12 % 5 + 1 = 3.
            var rows = Enumerable.Range(0, 7).Select(r => string.Join(" ", Enumerable.Range(0, 7).Select(x =>
                r == 6 && x == 2 ? a : r == 6 && x == 3 ? b : ((x + 2 * (6 - r)) % 5 + 1).ToString()))).ToArray();
            using GameHost host = Board.Start(1, layout: () => Board.Stage(rows));
            // x 2 and x 3 of the last row hold the two pieces, so this swaps them with each other.
            host.Execute("drag 2 0 right");
            host.Wait(4f);
            return StaticValues._currentScore / StaticValues._brokenScore;
        }

        [Theory]
        [InlineData("601", "641", 29)] // line and bomb: three rows and three columns (two rows at the bottom edge)
        [InlineData("641", "642", 15)] // bomb and bomb: five by five, three rows at the bottom edge
        [InlineData("661", "601", 49)] // colour bomb and line: every block of that colour fires as a line
        [InlineData("661", "662", 49)] // two colour bombs: the whole board
        public void SwappedSpecialPiecesFireTheirCombination(string a, string b, int least) =>
            Assert.True(Combination(a, b) >= least);

        /// <summary>
        /// Swapping the piece with a plain 1 forms no run, so nothing breaks and the score stays
        /// zero.
        /// </summary>
        [Fact]
        public void SpecialPieceSwappedWithoutARunBreaksNothing() =>
            Assert.Equal(0, Combination("641", "1"));
    }
}
