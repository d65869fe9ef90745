using UnityEngine;
using Xunit;

namespace Tests
{
    public class PrototypeTests : Harness
    {
        [Fact]
        public void ArrowKeysMoveTheRootOnTheTextureBoardAndFertilizerCarriesIt()
        {
            Start(2);
            string board = Run("key DownArrow", "key LeftArrow", "key DownArrow", "show Canvas/Board");
            // Root at (1,5), old root grey behind it, fertilizer green at (2,4).
            Assert.Contains("| 000000 000000 808080 000000 000000", board);
            Assert.Contains("| 000000 808080 808080 000000 000000", board);
            Assert.Contains("| 000000 FFFFFF 000000 000000 000000", board);
            // Right from (1,5) is empty; down from (2,5) lands on fertilizer and slides on to (2,3).
            board = Run("key RightArrow", "key DownArrow", "show Canvas/Board");
            Assert.Contains("| 000000 000000 FFFFFF 000000 000000", board);
        }

        [Fact]
        public void OldRootAndEdgesHoldTheRootAndTheBottomRowLoadsTheNextLevel()
        {
            Start(2);
            Run("key DownArrow", "key UpArrow", "key RightArrow", "key RightArrow", "key RightArrow");
            // Up into its own old root and right off the edge do nothing: the root stays at (4,6).
            Assert.Contains("| 000000 000000 808080 808080 FFFFFF", Run("show Canvas/Board"));
            // Down column 4 to the bottom row loads level 2, whose rocks are orange.
            string board = Run("key DownArrow", "key DownArrow", "key DownArrow", "key DownArrow", "key DownArrow", "key DownArrow", "show Canvas/Board");
            Assert.Contains("| 000000 000000 FFFFFF 000000 000000", board);
            Assert.Contains("FF6600", board);
            // Escape restarts the level from its template.
            Run("key LeftArrow");
            Assert.Contains("| 000000 000000 FFFFFF 000000 000000", Run("key Escape", "show Canvas/Board"));
        }

        [Fact]
        public void MoverWalksOneTileNeverBackAndEndsTwoBelowTheBoard()
        {
            Start(2);
            Transform mover = Find<Transform>("Mover");
            Run("key DownArrow", "key UpArrow", "key LeftArrow", "key LeftArrow", "key LeftArrow");
            Assert.Equal(new Vector3(0, 6), mover.position);
            for (int i = 0; i < 6; i++) Run("key DownArrow");
            Assert.Equal(new Vector3(0, -2), mover.position);
        }
    }
}
