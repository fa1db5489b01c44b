using System;
using System.Linq;
using System.Text;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    static class Board
    {
        /// <summary>Plays a stage from the map: its start panel, then Play.</summary>
        public static GameHost Start(int stage, Action<UserData> edit = null)
        {
            GameHost host = Map.Enter(edit: edit);
            Map.CloseAll();
            MapUIEvent.Instance.OnShowPanelStart(0, stage);
            host.Press(Map.Panels().Single(p => p.name == "Panel-Start").GetChild(0).GetChild(3), 1f);
            host.Wait(3f);
            return host;
        }

        public static int Colour(int x, int y) => StaticValues._tiles[y][x]._block ? StaticValues._tiles[y][x]._block._block._blockNumber : 0;

        static int At(int[,] c, int x, int y) => x >= 0 && y >= 0 && x < c.GetLength(0) && y < c.GetLength(1) ? c[x, y] : -1;

        static bool Runs(int[,] c, int x, int y)
        {
            int k = c[x, y], h = 1, v = 1;
            for (int i = x - 1; At(c, i, y) == k; i--) h++;
            for (int i = x + 1; At(c, i, y) == k; i++) h++;
            for (int j = y - 1; At(c, x, j) == k; j--) v++;
            for (int j = y + 1; At(c, x, j) == k; j++) v++;
            return h >= 3 || v >= 3;
        }

        /// <summary>A swap of a cell with its right or upper neighbour: whether it makes a run of three.</summary>
        public static (int x, int y, string dir)? FindSwap(bool matching)
        {
            int w = StaticValues._tileChildCount, hgt = StaticValues._blockLineCount;
            var c = new int[w, hgt];
            for (int x = 0; x < w; x++) for (int y = 0; y < hgt; y++) c[x, y] = Colour(x, y);
            foreach (var (dx, dy, dir) in new[] { (1, 0, "right"), (0, 1, "up") })
                for (int x = 0; x + dx < w; x++)
                    for (int y = 0; y + dy < hgt; y++)
                    {
                        if (c[x, y] == c[x + dx, y + dy]) continue;
                        (c[x, y], c[x + dx, y + dy]) = (c[x + dx, y + dy], c[x, y]);
                        bool run = Runs(c, x, y) || Runs(c, x + dx, y + dy);
                        (c[x, y], c[x + dx, y + dy]) = (c[x + dx, y + dy], c[x, y]);
                        if (run == matching) return (x, y, dir);
                    }
            return null;
        }

        public static string Show()
        {
            var sb = new StringBuilder();
            for (int y = StaticValues._blockLineCount - 1; y >= 0; y--)
            {
                for (int x = 0; x < StaticValues._tileChildCount; x++) sb.Append(Colour(x, y));
                sb.AppendLine();
            }
            return sb.ToString();
        }
    }

    public class PlayTests
    {
        readonly ITestOutputHelper _out;
        public PlayTests(ITestOutputHelper output) { _out = output; }

        [Fact]
        public void StageLaysOutItsBoardMovesAndStars()
        {
            using GameHost host = Board.Start(1);
            _out.WriteLine(Board.Show());
            foreach (var l in host.Log.Where(l => l.Contains("Exception") || l.Contains("   at "))) _out.WriteLine(l);
            Assert.True(SceneManager.GetSceneByName("GameScene").IsValid());
            Assert.Equal((7, 7), (StaticValues._blockLineCount, StaticValues._tileChildCount));
            Assert.All(Enumerable.Range(0, 49), i => Assert.InRange(Board.Colour(i % 7, i / 7), 1, 5));
            Assert.Equal(new Vector3(3, 2, 0), StaticValues._tiles[2][3]._block.transform.position);
            Assert.Equal("20", GameUIObjects.Instance._turnCountText.text);
            Assert.True(StaticValues._isRunning);
        }

        [Fact]
        public void SwapMakingARunBreaksItRefillsAndTakesAMove()
        {
            using GameHost host = Board.Start(1);
            var (x, y, dir) = Board.FindSwap(true).Value;
            _out.WriteLine(Board.Show() + $"swap {x},{y} {dir}");
            host.Execute($"drag {x} {y} {dir}");
            host.Wait(3f);
            _out.WriteLine(Board.Show());
            foreach (var l in host.Log.Where(l => l.Contains("Exception") || l.Contains("   at "))) _out.WriteLine(l);
            Assert.True(StaticValues._currentScore >= 3 * StaticValues._brokenScore);
            Assert.Equal("19", GameUIObjects.Instance._turnCountText.text);
            Assert.All(Enumerable.Range(0, 49), i => Assert.InRange(Board.Colour(i % 7, i / 7), 1, 5));
        }

        [Fact]
        public void SwapWithoutRunGoesBackAndKeepsTheMove()
        {
            using GameHost host = Board.Start(1);
            var (x, y, dir) = Board.FindSwap(false).Value;
            int a = Board.Colour(x, y);
            host.Execute($"drag {x} {y} {dir}");
            host.Wait(2f);
            Assert.Equal(a, Board.Colour(x, y));
            Assert.Equal(0, StaticValues._currentScore);
            Assert.Equal("20", GameUIObjects.Instance._turnCountText.text);
        }
    }
}
