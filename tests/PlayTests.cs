/*
 * Drives single stages of the match-three board through GameHost and checks layout, swaps,
 * scoring, goals and the end-of-stage panels. Board starts a stage from the map and can put a
 * fixed grid in place of stage 1's data. It also searches a copy of the block colours for a swap
 * that does or does not make a run. The tests then send "drag" commands, wait in game time, and
 * read StaticValues and the UI. Board.FindSwap reads StaticValues when called, so it is only
 * useful once the board has been laid out.
 */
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
    /// <summary>
    /// Helpers that reach a stage's board and inspect it. Coordinates are (x, y): x is the column
    /// and y the row, matching StaticValues._tiles[y][x].
    /// </summary>
    static class Board
    {
        /// <summary>Plays a stage from the map: its start panel, then Play.</summary>
        public static GameHost Start(int stage, Action<UserData> edit = null, Action layout = null)
        {
            // Map.Enter saves a guest with no cleared stages and logs in. edit lets a test change
            // the saved user before login, such as its heart timer.
            GameHost host = Map.Enter(edit: edit);
            // layout runs after login and before the start panel opens, so a Board.Stage call here
            // replaces the stage data before the stage is played.
            layout?.Invoke();
            // Closes the panels the map opened on login, so the name lookup below sees only the
            // start panel opened next.
            Map.CloseAll();
            StaticValues._selectedStageNum = stage;
            MapUIEvent.Instance.OnShowPanelStart(0, stage);
            // Child 3 of the start popup is the button the other tests in this file also press to
            // begin a stage.
            host.Press(Map.Panels().Single(p => p.name == "Panel-Start").GetChild(0).GetChild(3), 1f);
            // The extra three seconds let the game scene load and the board settle before the
            // caller reads StaticValues.
            host.Wait(3f);
            return host;
        }

        /// <summary>A stage of fixed pieces as the stage data holds it, put in place of stage 1. Rows are read top
        /// first; each cell is a piece number (BlockType), "n" for none, as numbers separated by spaces.
        /// tiles and snow hold each cell's tile kind and snow layers, bottom row first.</summary>
        public static void Stage(string[] rows, int turns = 20, int score = 1000, string extra = "", int[] tiles = null, int[] snow = null)
        {
            // Builds the stage JSON by hand, compresses it with Zipper, Base64-encodes it and
            // stores it in slot 0 of MapData._mapData.
            var sb = new StringBuilder();
            int h = rows.Length, w = rows[0].Split(' ').Length;
            // The two- and three-star scores are twice and three times score, so the default 1000
            // gives 1000, 2000 and 3000. extra is pasted in as raw JSON text right after
            // childCount, so it has to start with a comma.
            sb.Append("{\"mapCount\":1,\"gameType\":0,\"limitTurn\":").Append(turns).Append(",\"needScore\":").Append(score)
              .Append(",\"needScore2\":").Append(score * 2).Append(",\"needScore3\":").Append(score * 3)
              .Append(",\"breakObsCount\":[false,false,false,false,false,false,false,false],\"ingredientCount\":[0,0,0,0,0,0],\"fillBlockCount\":[0,0,0,0,0,0]")
              .Append(",\"blockCount\":5,\"lineCount\":").Append(h).Append(",\"childCount\":").Append(w).Append(extra).Append(",\"m0\":{\"m\":[");
            for (int y = 0; y < h; y++)
            {
                // The stage data lists rows bottom first while rows is written top first, so y
                // counts up from rows[h - 1]. With five rows, y = 0 reads rows[4].
                string[] cells = rows[h - 1 - y].Split(' ');
                sb.Append(y > 0 ? ",[" : "[");
                // Each cell becomes [x,1,tile,0,snow,0,piece]. tiles and snow are indexed y * w +
                // x with y from the bottom, giving 0 when the array is null; for example, w = 5
                // makes cell (2, 1) read index 7. "n" is written as the JSON string "n", and other
                // cells go in unquoted.
                for (int x = 0; x < w; x++)
                    sb.Append(x > 0 ? "," : "").Append('[').Append(x).Append(",1,").Append(tiles?[y * w + x] ?? 0).Append(",0,").Append(snow?[y * w + x] ?? 0).Append(",0,")
                      .Append(cells[x] == "n" ? "\"n\"" : cells[x]).Append(']');
                sb.Append(']');
            }
            sb.Append("]}}");
            MapData._mapData[0] = DGMisc.EncodeBase64(Zipper.ZipString(sb.ToString()));
        }

        /// <summary>
        /// The block number of the block on tile (x, y), or 0 when the tile holds no block. _tiles
        /// is indexed row first.
        /// </summary>
        public static int Colour(int x, int y) => StaticValues._tiles[y][x]._block ? StaticValues._tiles[y][x]._block._block._blockNumber : 0;

        /// <summary>
        /// Reads c[x, y], giving -1 outside the grid, so the run counting below stops at an edge
        /// without its own bounds checks.
        /// </summary>
        static int At(int[,] c, int x, int y) => x >= 0 && y >= 0 && x < c.GetLength(0) && y < c.GetLength(1) ? c[x, y] : -1;

        /// <summary>
        /// Whether cell (x, y) lies in a horizontal or vertical line of at least three equal
        /// values. Both counts start at 1 for the cell itself and walk outward each way until a
        /// different value or the edge. For example, values 3 3 [3] 4 along a row give h = 3. Empty
        /// cells (0) are compared like any other value.
        /// </summary>
        static bool Runs(int[,] c, int x, int y)
        {
            int k = c[x, y], h = 1, v = 1;
            for (int i = x - 1; At(c, i, y) == k; i--) h++;
            for (int i = x + 1; At(c, i, y) == k; i++) h++;
            for (int j = y - 1; At(c, x, j) == k; j--) v++;
            for (int j = y + 1; At(c, x, j) == k; j++) v++;
            return h >= 3 || v >= 3;
        }

        /// <summary>A swap of a cell with its right or upper neighbour: whether it makes a run of three (of that colour, through a
        /// swapped cell that at accepts).</summary>
        public static (int x, int y, string dir)? FindSwap(bool matching, int colour = 0, Func<int, int, bool> at = null)
        {
            // Copies every colour into c[x, y] once, so trial swaps happen in the copy and leave
            // the live board alone.
            int w = StaticValues._tileChildCount, hgt = StaticValues._blockLineCount;
            var c = new int[w, hgt];
            for (int x = 0; x < w; x++) for (int y = 0; y < hgt; y++) c[x, y] = Colour(x, y);
            // Tries every rightward swap over the whole board before any upward one, scanning x
            // then y. It returns the first swap whose outcome equals matching, so FindSwap(false)
            // gives a swap that makes no run.
            foreach (var (dx, dy, dir) in new[] { (1, 0, "right"), (0, 1, "up") })
                for (int x = 0; x + dx < w; x++)
                    for (int y = 0; y + dy < hgt; y++)
                    {
                        // Swapping two equal colours changes nothing, so such pairs are never
                        // returned either way.
                        if (c[x, y] == c[x + dx, y + dy]) continue;
                        (c[x, y], c[x + dx, y + dy]) = (c[x + dx, y + dy], c[x, y]);
                        // A swapped cell counts only if it has the requested colour (0 means any),
                        // passes at when at is given, and lies in a run after the swap.
                        bool Ok(int px, int py) => (colour == 0 || c[px, py] == colour) && (at == null || at(px, py)) && Runs(c, px, py);
                        bool run = Ok(x, y) || Ok(x + dx, y + dy);
                        (c[x, y], c[x + dx, y + dy]) = (c[x + dx, y + dy], c[x, y]);
                        if (run == matching) return (x, y, dir);
                    }
            // No pair qualified. Callers take .Value, which throws InvalidOperationException here.
            return null;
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
            host.DumpErrors(_out);
            Assert.True(SceneManager.GetSceneByName("GameScene").IsValid());
            Assert.Equal((7, 7), (StaticValues._blockLineCount, StaticValues._tileChildCount));
            Assert.All(Enumerable.Range(0, 49), i => Assert.InRange(Board.Colour(i % 7, i / 7), 1, 5));
            // The block on _tiles[2][3] sits at world (3, 2, 0): the column index is world x and
            // the row index is world y.
            Assert.Equal(new Vector3(3, 2, 0), StaticValues._tiles[2][3]._block.transform.position);
            Assert.Equal("20", GameUIObjects.Instance._turnCountText.text);
            Assert.True(StaticValues._isRunning);
        }

        [Fact]
        public void ChosenStartItemsAreUsedAndTheGoalPopupShows()
        {
            using GameHost host = Map.Enter(5000);
            Map.CloseAll();
            MapUIEvent.Instance.OnShowPanelStart(0, 1);
            Transform popup = Map.Panels().Single(p => p.name == "Panel-Start").GetChild(0);
            // Children 0 and 1 of popup child 5 are pressed before Play. The checks below expect
            // exactly one Height1Line helper on the board and 25 moves shown, where a plain start
            // shows 20.
            host.Press(popup.GetChild(5).GetChild(0));
            host.Press(popup.GetChild(5).GetChild(1));
            host.Press(popup.GetChild(3), 1f);
            bool shown = false;
            // Polls every 0.1 s for at most 50 tries, about five seconds. The goal popup has to be
            // seen open here and then found closed after three more seconds.
            for (int i = 0; i < 50 && !shown; i++)
            {
                host.Wait(0.1f);
                shown = GameUIObjects.Instance._panelGoal.activeSelf;
            }
            Assert.True(shown, "the goal popup shows");
            host.Wait(3f);
            host.DumpErrors(_out);
            Assert.False(GameUIObjects.Instance._panelGoal.activeSelf);
            Assert.Equal("25", GameUIObjects.Instance._turnCountText.text);
            Assert.Equal(1, Enumerable.Range(0, 49).Count(i => StaticValues._tiles[i / 7][i % 7]._block._block._helperType == HelperType.Height1Line));
            Assert.True(StaticValues._isRunning);
        }

        [Fact]
        public void SwapMakingARunBreaksItRefillsAndTakesAMove()
        {
            using GameHost host = Board.Start(1);
            // The first swap that makes a run. The three-second wait covers the break, the refill
            // and the scoring.
            var (x, y, dir) = Board.FindSwap(true).Value;
            host.Execute($"drag {x} {y} {dir}");
            host.Wait(3f);
            host.DumpErrors(_out);
            // A run breaks at least three blocks, so the score is at least three times
            // _brokenScore. One move is spent, 20 to 19, and every cell holds a colour again.
            Assert.True(StaticValues._currentScore >= 3 * StaticValues._brokenScore);
            Assert.Equal("19", GameUIObjects.Instance._turnCountText.text);
            Assert.All(Enumerable.Range(0, 49), i => Assert.InRange(Board.Colour(i % 7, i / 7), 1, 5));
        }

        static void MatchOnce(GameHost host)
        {
            var (x, y, dir) = Board.FindSwap(true).Value;
            host.Execute($"drag {x} {y} {dir}");
        }

        [Fact]
        public void MeetingTheGoalClearsRecordsStarsAndContinueMovesOn()
        {
            using GameHost host = Board.Start(1);
            // Starting the score at _makeScore2 means the one matching swap ends the stage with at
            // least two stars. The 20-second wait covers the end sequence and the result panel.
            StaticValues._currentScore = StaticValues._makeScore2;
            MatchOnce(host);
            host.Wait(20f);
            host.DumpErrors(_out);
            Transform result = GameUIObjects.Instance._panelsParent.Cast<Transform>().Single().GetChild(0);
            int score = StaticValues._currentScore;
            // For example, with thresholds 2000 and 3000, a score of 2150 gives 2 stars and 3000
            // or more gives 3.
            int stars = score >= StaticValues._makeScore3 ? 3 : score >= StaticValues._makeScore2 ? 2 : 1;
            Assert.Equal(stars, StaticValues._currentStar);
            // Reloads the saved data, so the checks read what was written rather than what is held
            // in memory.
            StaticValues.LoadUserData();
            Assert.Equal((stars, score), (StaticValues._stages[0].getStars, StaticValues._stages[0].bestScore));
            Assert.Equal(2, StaticValues._user.stageNum);
            // Child 4 of the result popup goes back to the map. Afterwards GameScene is gone, the
            // car sits under the first area, and four seconds later the start panel for stage 2 is
            // open.
            host.Press(result.GetChild(4), 1.5f);
            host.DumpErrors(_out);
            Assert.False(SceneManager.GetSceneByName("GameScene").IsValid());
            Assert.Equal(host.Find("MapCanvas/MapRoad/Area0").transform, CarObject.Instance.transform.parent);
            host.Wait(4f);
            Assert.Contains(Map.Panels(), p => p.name == "Panel-Start");
            Assert.Equal(2, StaticValues._selectedStageNum);

            // The next stage plays from a clean state: its first matching swap takes a move.
            host.Press(Map.Panels().Single(p => p.name == "Panel-Start").GetChild(0).GetChild(3), 4f);
            // Reads the moves shown before the swap, since stage 2 need not start with the same
            // count as stage 1.
            string moves = GameUIObjects.Instance._turnCountText.text;
            MatchOnce(host);
            host.Wait(3f);
            Assert.Equal((int.Parse(moves) - 1).ToString(), GameUIObjects.Instance._turnCountText.text);
        }

        [Fact]
        public void RunningOutOfMovesCostsAHeartRetryOrMap()
        {
            using GameHost host = Board.Start(1);
            // With a limit of one, the single swap uses the last move and the game-over panel
            // opens. Four hearts are then expected, and child 3 retries the stage with its 20
            // moves back.
            StaticValues._turnCountLimit = 1;
            MatchOnce(host);
            host.Wait(8f);
            host.DumpErrors(_out);
            Transform over = GameUIObjects.Instance._panelsParent.Cast<Transform>().Single().GetChild(0);
            Assert.Equal(4, StaticValues._user.heartCount);
            host.Press(over.GetChild(3), 1f);
            Assert.True(SceneManager.GetSceneByName("GameScene").IsValid());
            host.Wait(3f);
            Assert.Equal("20", GameUIObjects.Instance._turnCountText.text);
        }

        [Fact]
        public void LeavingWhileALinePieceSweepsStopsEveryRunningSequence()
        {
            using GameHost host = Board.Start(1, layout: () => Board.Stage(new[] { "2 4 5 2 3", "5 3 4 3 1", "4 5 3 4 5", "3 4 1 5 4", "601 1 2 3 4" }));
            // Swaps the third cell of the bottom row upward. The loop then waits up to 60 frames
            // of 1/30 s, two seconds in all, for at least ten DOTween sequences to be running.
            host.Execute("drag 2 0 up");
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            // _seqList is private, so it is read by reflection with non-public instance flags. The
            // same flags read each Tween's private _killed field below.
            var list = (System.Collections.Generic.List<DG.Tweening.Sequence>)typeof(BlockController).GetField("_seqList", flags).GetValue(BlockController.Instance);
            for (int frame = 0; frame < 60 && list.Count < 10; frame++) host.Wait(1f / 30f);
            // Copies the running sequences before KillAllSequence, so the check covers exactly
            // those alive at that moment.
            DG.Tweening.Sequence[] running = list.ToArray();
            BlockController.Instance.KillAllSequence();
            Assert.All(running, s => Assert.True((bool)typeof(DG.Tweening.Tween).GetField("_killed", flags).GetValue(s)));
        }

        [Fact]
        public void WithNoHeartLeftTheEndIsEmptyHeartAndTheMapOpensTheShop()
        {
            using GameHost host = Board.Start(1, u => u.heartTime = (int)StaticValues.nowTime() + 4 * StaticValues._refillTime);
            // The edit above moves heartTime four refill periods ahead. After the one-move loss,
            // child 4 of the game-over panel goes to the map, where the end type must be
            // EmptyHeart and a shop panel must open.
            StaticValues._turnCountLimit = 1;
            MatchOnce(host);
            host.Wait(8f);
            Transform over = GameUIObjects.Instance._panelsParent.Cast<Transform>().Single().GetChild(0);
            host.Press(over.GetChild(4), 1.5f);
            host.DumpErrors(_out);
            Assert.Equal(EndGameType.EmptyHeart, StaticValues._endGameType);
            Assert.Contains(Map.Panels(), p => p.name.StartsWith("_panelShopObject"));
        }

        [Fact]
        public void FillGoalCountsDownAsItsColourBreaks()
        {
            using GameHost host = Board.Start(4);
            // Stage 4 has a fill goal. The counter in the mission background must show
            // _fillBlockCount[0] both before and after a break.
            Assert.True(StaticValues._isFillBlock);
            Assert.Equal("Collect the blocks!", GameUIObjects.Instance._popupGoal.GetChild(1).GetChild(5).GetComponent<Text>().text);
            int before = StaticValues._fillBlockCount[0];
            Text counter = GameUIObjects.Instance._missionBg.GetChild(1).GetChild(0).GetChild(0).GetComponent<Text>();
            Assert.Equal(before.ToString(), counter.text);
            // Asks for a run of colour 1 only, because the check expects _fillBlockCount[0] to
            // drop by at least three when that colour breaks.
            var (x, y, dir) = Board.FindSwap(true, 1).Value;
            host.Execute($"drag {x} {y} {dir}");
            host.Wait(3f);
            host.DumpErrors(_out);
            Assert.True(StaticValues._fillBlockCount[0] <= before - 3);
            Assert.Equal(StaticValues._fillBlockCount[0].ToString(), counter.text);
        }

        [Theory]
        [InlineData(",\"breakObsCount\":[true,true,true,true,true,false,false,false]")]
        [InlineData(",\"fillBlockCount\":[9,9,9,9,9,0]")]
        [InlineData(",\"ingredientCount\":[1,1,1,1,1,0]")]
        public void AGoalOfFiveKindsShowsItsFirstFourIconsInTheFourIconLayout(string goals)
        {
            using GameHost host = Board.Start(1, layout: () => Board.Stage(new[] { "2 4 5 2 3", "5 3 4 3 1", "4 5 3 4 5" }, extra: goals));
            // Each case passes extra JSON that sets five goal kinds on a three-row stage. Child 4
            // of the goal popup's second child is the four-icon layout, and its first four icons
            // must each have a sprite.
            host.DumpErrors(_out);
            Transform layout = GameUIObjects.Instance._popupGoal.GetChild(1).GetChild(4);
            Assert.True(layout.gameObject.activeSelf);
            Assert.All(Enumerable.Range(0, 4), k => Assert.NotNull(layout.GetChild(k).GetComponent<Image>().sprite));
        }

        [Fact]
        public void AGoalMetWithMovesLeftButNoPlainBlockEndsWithTheResult()
        {
            // Fixed boxes on top keep the board from refilling; the run leaves only the line piece.
            using GameHost host = Board.Start(1, layout: () => Board.Stage(new[] { "704 704 704 704", "1 1 602 1" }, score: 1));
            // Swapping the piece at (2, 0) with its right neighbour turns the bottom row into 1 1
            // 1 followed by that piece, a run of three. With score set to 1, any break meets the
            // goal.
            host.Execute("drag 2 0 right");
            host.Wait(20f);
            host.DumpErrors(_out);
            Assert.Single(GameUIObjects.Instance._panelsParent.Cast<Transform>());
            Assert.Equal(2, StaticValues._user.stageNum);
        }

        [Fact]
        public void EachGoalTypeMustBeMetForSuccess()
        {
            using GameHost host = Board.Start(1);
            // OnReset clears the goal state, so with no goal set CheckConditionSuccess is false.
            GameUIEvent.Instance.OnReset();
            Assert.False(StaticValues.CheckConditionSuccess());
            // The score goal passes at exactly _makeScore: 99 fails and 100 passes.
            StaticValues._isScore = true; StaticValues._makeScore = 100; StaticValues._currentScore = 99;
            Assert.False(StaticValues.CheckConditionSuccess());
            StaticValues._currentScore = 100;
            Assert.True(StaticValues.CheckConditionSuccess());
            // Sets one more goal kind, expects failure, then meets it and expects success. Goals
            // pile up across calls, so each later check also needs every earlier goal to stay met.
            void Goal(System.Action set, System.Action meet)
            {
                set();
                Assert.False(StaticValues.CheckConditionSuccess());
                meet();
                Assert.True(StaticValues.CheckConditionSuccess());
            }
            Goal(() => { StaticValues._isBreakObs = true; StaticValues._saveBreakObsCount[1] = true; StaticValues._breakObsCount[1] = 2; }, () => StaticValues._breakObsCount[1] = 0);
            Goal(() => { StaticValues._isFillBlock = true; StaticValues._fillBlockCount[2] = 1; }, () => StaticValues._fillBlockCount[2] = 0);
            Goal(() => { StaticValues._isDelivery = true; StaticValues._ingredientCount[0] = 1; }, () => StaticValues._ingredientCount[0] = 0);
            Goal(() => { StaticValues._isRescue = true; StaticValues._rescueCount[0] = 2; }, () => StaticValues._rescueCount[0] = 0);
            Goal(() => { StaticValues._isOnTile = true; StaticValues._tileCount = 3; }, () => StaticValues._tileCount = 0);
        }

        [Fact]
        public void SwapWithoutRunGoesBackAndKeepsTheMove()
        {
            using GameHost host = Board.Start(1);
            // The first swap that makes no run. The piece must come back to its cell, with no
            // score and no move spent.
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
