/*
 * Drives the level editor scene through the test host by typing into board and goal fields,
 * clicking or calling UIScript handlers, and tapping cells. It then reads the shared StaticValues
 * and scene objects to check the board, the goals, the painted cells, the saved maps and the test
 * plays. Every test opens its own host with Open, PlayOneTurn or Play.Start and disposes it
 * through using. PlayOneTurn and Save bundle command sequences that several tests repeat.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    public class EditorTests
    {
        readonly ITestOutputHelper _out;
        public EditorTests(ITestOutputHelper output) { _out = output; }

        /// <summary>
        /// Gives the scene half a second of play before the first command is sent.
        /// </summary>
        static GameHost Open()
        {
            GameHost host = Play.Start("PuzzleScene");
            host.Wait(0.5f);
            return host;
        }

        /// <summary>
        /// The board is indexed row first, so cell (x, y) is _tiles[y][x]. A tile whose block tests
        /// false reads as BlockType.None.
        /// </summary>
        static BlockType Piece(int x, int y) => StaticValues._tiles[y][x]._block ? StaticValues._tiles[y][x]._block._block._blockType : BlockType.None;

        [Fact]
        public void BoardFieldsRebuildTheBoardAndGoalFieldsSetTheGoals()
        {
            using GameHost host = Open();
            // Rows and columns rebuild the board at once: 6 rows give _tiles.Length 6, and 7
            // columns give 7 entries per row.
            host.Execute("type UILayer/Board/Rows 6");
            host.Execute("type UILayer/Board/Columns 7");
            Assert.Equal(6, StaticValues._tiles.Length);
            Assert.Equal(7, StaticValues._tiles[0].Length);
            // Typing a score goal also switches _isScore on, alongside the turn limit.
            host.Execute("type UILayer/LimitTurn 12");
            host.Execute("type UILayer/Score/Score1 500");
            Assert.Equal((12, 500, true), (StaticValues._turnCountLimit, StaticValues._makeScore, StaticValues._isScore));
            // Picking the delivery game type swaps the goal panels: the Delivery panel shows and
            // the Score panel hides.
            host.Click("UILayer/GameType/Delivery");
            Assert.Equal(GameType.Delivery, StaticValues._gameType);
            Assert.True(host.Active("UILayer/Delivery"));
            Assert.False(host.Active("UILayer/Score"));
            // The gravity handler takes a number, and 2 must select GravityType.Left on the
            // MainScript.
            host.Execute("call UIScript.OnChangeGravity 2");
            Assert.Equal(GravityType.Left, Object.FindObjectOfType<MainScript>()._gravityType);
            host.DumpErrors(_out);
        }

        [Fact]
        public void TheBoardIsNotRebuiltWhileATestPlayRuns()
        {
            using GameHost host = Open();
            host.Execute("call UIScript.OnStartGame");
            host.Wait(1f);
            // Once a test play runs, the board fields are locked. Typing 5 rows leaves the default
            // 9 rows and puts "9" back into the Rows field.
            host.Execute("type UILayer/Board/Rows 5");
            Assert.Equal(9, StaticValues._tiles.Length);
            Assert.Equal("9", host.Find("UILayer/Board/Rows").GetComponent<InputField>().text);
        }

        [Fact]
        public void BrushesPaintPiecesObstaclesAndSnowAndABrushOnAPieceErasesIt()
        {
            using GameHost host = Open();
            host.Execute("call UIScript.OnSelectedBlock3");
            // tap takes x then y, so this paints cell (1, 1) with the selected Block3.
            host.Execute("tap 1 1");
            Assert.Equal(BlockType.Block3, Piece(1, 1));
            // A chain brush followed by a piece brush paints a fixed piece and adds one to the
            // chain goal in _breakObsCount[1].
            host.Execute("call UIScript.OnSelectedChainObstacle1");
            host.Execute("call UIScript.OnSelectedBlock2");
            host.Execute("tap 2 1");
            Assert.True(StaticValues._tiles[1][2]._block._isFixed);
            Assert.Equal(1, StaticValues._breakObsCount[1]);
            host.Execute("call UIScript.OnSelectedTileObstacle 1");
            host.Execute("tap 4 4");
            Assert.Equal((1, 1), (StaticValues._tiles[4][4]._shieldCount, StaticValues._tileCount));
            // Any shield brush on a shield takes all of that tile's layers back off the goal.
            host.Execute("call UIScript.OnSelectedTileObstacle 3");
            // Shield brush 3 on a bare tile adds three layers, so the tile goal goes from 1 to 4.
            host.Execute("tap 5 4");
            Assert.Equal(4, StaticValues._tileCount);
            host.Execute("call UIScript.OnSelectedTileObstacle 1");
            // Brush 1 on the same tile clears its three layers, so 4 − 3 leaves the goal at 1.
            host.Execute("tap 5 4");
            Assert.Equal((0, 1), (StaticValues._tiles[4][5]._shieldCount, StaticValues._tileCount));
            // With the shield brush still selected, tapping the chained piece at (2, 1) erases it
            // and takes its chain off the goal, from 1 to 0.
            host.Execute("tap 2 1");
            Assert.Null(StaticValues._tiles[1][2]._block);
            Assert.Equal(0, StaticValues._breakObsCount[1]);
            // Only the shielded metal box counts, so erasing an unbreakable one takes nothing back.
            host.Execute("call UIScript.OnSelectedMBoxObstacle1");
            // Box brush 1 paints (3, 3) and box brush 5 paints (5, 5). Between them,
            // _breakObsCount[6] rises only to 1.
            host.Execute("tap 3 3");
            host.Execute("call UIScript.OnSelectedMBoxObstacle5");
            host.Execute("tap 5 5");
            Assert.Equal(1, StaticValues._breakObsCount[6]);
            // Tapping each box again erases it, which brings the count back to 0.
            host.Execute("tap 3 3");
            host.Execute("tap 5 5");
            Assert.Equal(0, StaticValues._breakObsCount[6]);
            host.DumpErrors(_out);
        }

        /// <summary>Paints a piece, sets one turn and the score goal, starts the test play and makes one matching swap.</summary>
        GameHost PlayOneTurn(int score)
        {
            GameHost host = Open();
            host.Execute("call UIScript.OnSelectedBlock3");
            // Cell (0, 0) is painted so the check below can show that the test play keeps a
            // painted piece while it fills the other cells.
            host.Execute("tap 0 0");
            host.Execute("type UILayer/LimitTurn 1");
            host.Execute("type UILayer/Score/Score1 " + score);
            host.Execute("call UIScript.OnStartGame");
            host.Wait(1f);
            Assert.Equal(BlockType.Block3, Piece(0, 0));
            // The 81 cells are 9 rows of 9, with i / 9 as the row and i % 9 as the column, and
            // every one must hold a block after the start.
            Assert.True(Enumerable.Range(0, 81).All(i => StaticValues._tiles[i / 9][i % 9]._block));
            // FindSwap(true) must find a move, since .Value throws when it gives null. Its x, y
            // and direction feed the drag command.
            var (x, y, dir) = Board.FindSwap(true).Value;
            host.Execute($"drag {x} {y} {dir}");
            // The long wait lets the single allowed turn finish before the caller checks the
            // result.
            host.Wait(12f);
            host.DumpErrors(_out);
            return host;
        }

        [Fact]
        public void TestPlayMeetingTheGoalShowsMissionCompletedAndClosingResetsTheBoard()
        {
            using GameHost host = PlayOneTurn(1);
            // With a score goal of 1, the one matching swap meets the goal, and the popup says so.
            Assert.Equal("Mission Completed!", Object.FindObjectOfType<BlockController>()._popupController._text.text);
            host.Click("Popup/Close");
            Assert.False(host.Active("Popup"));
            Assert.False(StaticValues._isRunning);
            // Closing the popup also clears the editor board, so no tile keeps a block, painted or
            // generated.
            Assert.DoesNotContain(StaticValues._tiles.SelectMany(r => r), t => t._block);
        }

        [Fact]
        public void TestPlayMissingTheGoalShowsGameOver()
        {
            using GameHost host = PlayOneTurn(1000000);
            // A goal of 1000000 points is not reached in the single turn, so the play ends in Game
            // Over.
            Assert.Equal("Game Over", Object.FindObjectOfType<BlockController>()._popupController._text.text);
        }

        [Fact]
        public void FreeItemsWorkInTheTestPlay()
        {
            using GameHost host = Open();
            // The out-of-reach score goal keeps the play from ending while the items are tried.
            host.Execute("type UILayer/Score/Score1 1000000");
            host.Execute("call UIScript.OnStartGame");
            host.Wait(1f);
            // The hammer on (4, 4) scores points and leaves _moveTurn at 0.
            host.Execute("call UIScript.OnItemHammer");
            host.Execute("tap 4 4");
            host.Wait(6f);
            Assert.True(StaticValues._currentScore > 0);
            Assert.Equal(0, StaticValues._moveTurn);
            // The shuffle item sets _isShuffling at once, before any wait.
            host.Execute("call UIScript.OnItemShuffle");
            Assert.True(StaticValues._isShuffling);
            host.DumpErrors(_out);
        }

        /// <summary>
        /// Each cell gives the visible flag followed directly by the tile type, then shields, the
        /// empty flag and the block type, or -1 when there is no block. For example, a visible
        /// type-0 tile with no shield, not empty and no block gives 10/0/0/-1.
        /// </summary>
        static string Cells() => string.Join(" ", StaticValues._tiles.SelectMany(r => r).Select(t =>
            $"{(t._isVisible ? 1 : 0)}{(int)t._tileType}/{t._shieldCount}/{(t._isEmpty ? 1 : 0)}/{(t._block ? (int)t._block._block._blockType : -1)}"));

        /// <summary>
        /// The line count and the tile child count are joined by an x. The saved break-obstacle
        /// counts and the fill counts are each joined by commas.
        /// </summary>
        static string Goals() => $"{StaticValues._gameType} {StaticValues._turnCountLimit} {StaticValues._makeScore} {StaticValues._blockCount} " +
            $"{StaticValues._blockLineCount}x{StaticValues._tileChildCount} {string.Join(",", StaticValues._saveBreakObsCount)} {string.Join(",", StaticValues._fillBlockCount)}";

        /// <summary>
        /// Opens the save popup, types the name into its field and saves, passing the name field as
        /// the argument. The half-second wait comes before anything reads the store.
        /// </summary>
        static void Save(GameHost host, string name)
        {
            host.Execute("call UIScript.OnSavePopup");
            host.Execute("type UILayer/SavePopup/MapName " + name);
            host.Execute("call UIScript.OnSaveMap MapNameText");
            host.Wait(0.5f);
        }

        [Fact]
        public void ASavedTwoMapBoardOpenedAgainFromItsRowGivesTheSameCellsAndGoals()
        {
            using GameHost host = Open();
            host.Execute("type UILayer/Board/Rows 7");
            host.Execute("type UILayer/Board/Colours 5");
            host.Execute("type UILayer/Board/Maps 2");
            host.Execute("type UILayer/LimitTurn 15");
            host.Execute("type UILayer/Score/Score1 700");
            host.Click("UILayer/GameType/BreakObs");
            host.Click("UILayer/BreakObs/Chain");
            host.Execute("call UIScript.OnSelectedBlock3");
            host.Execute("tap 0 0");
            // level-a is saved after the first paint, so the chain piece and shield painted next
            // are only in level-b.
            Save(host, "level-a");
            host.Execute("call UIScript.OnSelectedChainObstacle1");
            host.Execute("call UIScript.OnSelectedBlock2");
            host.Execute("tap 1 1");
            host.Execute("call UIScript.OnSelectedTileObstacle 1");
            host.Execute("tap 2 2");
            // Cells and goals are captured just before the second save, so they describe level-b.
            string cells = Cells(), goals = Goals();
            Save(host, "level-b");
            Assert.False(host.Active("UILayer/SavePopup"));
            // The server store keeps the maps in save order.
            Assert.Equal(new[] { "level-a", "level-b" }, host.Server.Store.Maps.Select(m => m.Name));

            host.Execute("call UIScript.OnReset");
            // Reset must change the cells, or the equality after loading would prove nothing.
            Assert.NotEqual(cells, Cells());
            host.Execute("call UIScript.OnLoadMap");
            host.Wait(0.5f);
            // The row addressed with #2 shows level-b, the second save, and its button loads that
            // map.
            Assert.Equal("level-b", host.Find("UILayer/MapList/Viewport/ScrollView/Content/MapRow(Clone)#2/Name").GetComponent<Text>().text);
            host.Click("UILayer/MapList/Viewport/ScrollView/Content/MapRow(Clone)#2/Button");
            host.Wait(0.5f);
            host.DumpErrors(_out);
            Assert.False(host.Active("UILayer/MapList"));
            // Loading restores both the goals string and every cell of level-b.
            Assert.Equal(goals, Goals());
            Assert.Equal(cells, Cells());
        }

        [Fact]
        public void AMapListThatCannotBeFetchedTakesTheLoadingPanelAway()
        {
            using GameHost host = Open();
            // Disposing the host's server before asking for the list makes the fetch fail. The
            // loading panel must still end up hidden.
            host.Server.Dispose();
            host.Execute("call UIScript.OnLoadMap");
            host.Wait(1f);
            host.DumpErrors(_out);
            Assert.False(Object.FindObjectOfType<UIScript>()._loadingPanel.activeSelf);
        }

        [Fact]
        public void AMapSavedWithoutANameIsNamedByItsTime()
        {
            using GameHost host = Open();
            host.Execute("call UIScript.OnSaveMap MapNameText");
            host.Wait(0.5f);
            // With no name typed, the one stored map is named by 14 digits beginning with 20.
            Assert.Matches("^20[0-9]{12}$", host.Server.Store.Maps.Single().Name);
        }

        [Fact]
        public void SidePanelsSlideInAndOutAndLeavingGoesToTheLoadScreen()
        {
            using GameHost host = Open();
            // The first MoveLeftBtn slides the left panel in, and the second one, after
            // MoveRightBtn, slides it out again.
            host.Execute("call UIScript.MoveLeftBtn");
            host.Wait(0.5f);
            Assert.True(host.Active("UILayer/_leftPanel"));
            host.Execute("call UIScript.MoveRightBtn");
            host.Wait(0.5f);
            Assert.True(host.Active("UILayer/_rightPanel"));
            host.Execute("call UIScript.MoveLeftBtn");
            host.Wait(0.5f);
            Assert.False(host.Active("UILayer/_leftPanel"));
            // OnGoMap leaves the editor for LoadScene.
            host.Execute("call UIScript.OnGoMap");
            host.Wait(1f);
            Assert.Equal("LoadScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheLoadScreensEditorButtonOpensTheEditorOnADefaultBoard()
        {
            using GameHost host = Play.Start("LoadScene");
            host.Wait(0.5f);
            // From the load screen, the editor button opens PuzzleScene with all 81 tiles of the
            // 9-by-9 default board active.
            host.Execute("call LoadUIEvent.OnGoToEditor");
            host.Wait(0.5f);
            Assert.Equal("PuzzleScene", SceneManager.GetActiveScene().name);
            Assert.Equal(81, StaticValues._tiles.SelectMany(r => r).Count(t => t.gameObject.activeSelf));
        }
    }
}
