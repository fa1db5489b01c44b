/*
 * Plays stage 1 on hand-laid single rows to check the idle hint, the shuffle that runs when no
 * move is left, and the failure after repeated shuffles. The checks read block scales, the panels
 * under the panel parent and the user's hearts.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    public class HintTests
    {
        readonly ITestOutputHelper _out;
        public HintTests(ITestOutputHelper output) { _out = output; }

        /// <summary>
        /// Gives the names of the panels open under the panel parent, in sibling order.
        /// </summary>
        static string[] Panels() => GameUIObjects.Instance._panelsParent.Cast<Transform>().Select(t => t.name).ToArray();

        [Fact]
        public void AfterFiveIdleSecondsThePossibleRunIsHinted()
        {
            using GameHost host = Board.Start(1, layout: () => Board.Stage(new[] { "1 2 1 1 3" }));
            float Scale(int x) => StaticValues._tiles[0][x]._block.transform.localScale.x;
            // Cell 1, with colour 2, is outside the hinted run, so it serves as the resting scale.
            float still = Scale(1);
            host.Wait(2.5f);
            Assert.Equal(still, Scale(0));
            // By 5.5 idle seconds the hint has begun. Moving cell 0 right would line up colour 1
            // at cells 1 to 3, so cells 0, 2 and 3 pulse.
            host.Wait(3f);
            host.DumpErrors(_out);
            Assert.All(new[] { 0, 2, 3 }, x => Assert.True(Scale(x) > still, "cell " + x + " pulses"));
            Assert.Equal(still, Scale(1));
            Assert.Equal(still, Scale(4));
        }

        [Fact]
        public void ABoardWithNoMoveIsShuffledIntoOneWithAMove()
        {
            // After the run, the refill leaves "2 1 2 3 2 5": three of colour 2 but no swap lines them up.
            using GameHost host = Board.Start(1, layout: () => Board.Stage(new[] { "2 1 4 4 5 4" }));
            // Swapping cells 4 and 5 turns 4 4 5 4 into 4 4 4 5, which makes a run at cells 2 to
            // 4.
            host.Execute("drag 4 0 right");
            host.Wait(1f);
            Assert.True(GameUIObjects.Instance._panelShuffling.activeSelf);
            host.Wait(8f);
            host.DumpErrors(_out);
            Assert.False(GameUIObjects.Instance._panelShuffling.activeSelf);
            Assert.NotNull(Board.FindSwap(true));
            Assert.Empty(Panels());
            Assert.True(StaticValues._isRunning);
        }

        [Fact]
        public void ABoardThatNoShuffleCanHelpStillStarts()
        {
            // Five colours in one row: no order of them gives a move.
            using GameHost host = Board.Start(1, layout: () => Board.Stage(new[] { "1 2 3 4 5" }));
            host.DumpErrors(_out);
            Assert.True(StaticValues._isRunning);
            // The turn counter still shows the stage's 20 turns.
            Assert.Equal("20", GameUIObjects.Instance._turnCountText.text);
        }

        [Fact]
        public void TheSixthShuffleInARowEndsTheStageAsAFail()
        {
            // After the run the row holds no colour three times, so no shuffle can give a move.
            using GameHost host = Board.Start(1, layout: () => Board.Stage(new[] { "4 1 4 4 5" }));
            int hearts = StaticValues._user.heartCount;
            // Swapping cells 0 and 1 gives 1 4 4 4 5, a run of colour 4 at cells 1 to 3.
            host.Execute("drag 0 0 right");
            host.Wait(12f);
            Assert.Empty(Panels());
            host.Wait(18f);
            host.DumpErrors(_out);
            Assert.Equal(new[] { "_panelGameOverObject(Clone)" }, Panels());
            // The failed stage costs exactly one heart.
            Assert.Equal(hearts - 1, StaticValues._user.heartCount);
        }
    }
}
