/*
 * Each test writes a save marking the first experience watched, starts scene 0, opens level 1 from
 * world select and waits 4 seconds before it edits. Board() shows the board as rows from top to
 * bottom joined by '/'. The LevelInput text holds the same board in the Level() layout, with
 * spaces where the board prints '.', so the two views are checked against each other.
 */
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Scene 0's level editor: E, tile keys and clicks on the board, and custom levels.</summary>
    public class EditorTests : Harness
    {
        const string Input = "Canvas/EditorPanel/LevelInput";

        [Fact]
        public void ATileKeyAndAClickOnTheBoardPutThatTileThere()
        {
            Save(Watched);
            Start();
            Run("click Canvas/Menu/WorldSelect/Levels/Level1", "wait 4");
            Assert.False(Active("Canvas/EditorPanel"));
            Run("key E");
            Assert.True(Active("Canvas/EditorPanel"));
            // Tile 0,1 is under pixel 110,200; tile 4,7 under 430,680.
            Run("key Alpha3", "mouse 110 200", "key Alpha2", "mouse 430 680");
            Assert.Equal("..@.F/...../..F../..F../...../..F../R..../.....", Board());
            string level = Find<InputField>(Input).text;
            // The level string runs column by column, eight tiles per column starting at y=0, so
            // tile x,y sits at index x*8+y. Tile 0,1 is index 1, the 'R' in the second row from
            // the bottom. Tile 4,7 is index 39, the 'F' at the top right.
            Assert.Equal('R', level[0 * 8 + 1]);
            Assert.Equal('F', level[4 * 8 + 7]);
            Run("key Alpha1", "mouse 270 520");
            // Alpha1 followed by a click on tile 2,5 leaves that tile empty where an F stood.
            Assert.Equal("..@.F/...../...../..F../...../..F../R..../.....", Board());
            Run("key E");
            Assert.False(Active("Canvas/EditorPanel"));
            // Editing off, a click draws nothing.
            Run("key Alpha3", "mouse 430 120");
            Assert.Equal("..@.F/...../...../..F../...../..F../R..../.....", Board());
        }

        [Fact]
        public void NothingIsDrawnWhileTheResultPanelIsShown()
        {
            Save(Watched);
            Start();
            Run("click Canvas/Menu/WorldSelect/Levels/Level1", "wait 4", "key E");
            Move("DownArrow", "DownArrow", "DownArrow", "DownArrow");
            Run("wait 1");
            Assert.True(Active("Canvas/ResultPanel"));
            Run("key Alpha3", "mouse 110 200");
            // The key and click that drew R at 0,1 in the first test leave this board unchanged.
            Assert.Equal("...../...../..f../..f../...../..f../...../.....", Board());
        }

        [Fact]
        public void ATypedLevelLoadsAndPlaysWhileTouchPointsStayUnfired()
        {
            Save(Watched);
            Start();
            Run("click Canvas/Menu/WorldSelect/Levels/Level1", "wait 4", "key E");
            Run("type " + Input + " " + Level(".....", ".....", "..F..", "..F..", ".....", ".....", ".....", "....."), "click Canvas/EditorPanel/Load", "wait 1");
            Assert.Equal("..@../...../..F../..F../...../...../...../.....", Board());
            Run("click TouchPoints/Down", "wait 2");
            // The click on the touch point leaves the root on its start tile.
            Assert.Equal("..@../...../..F../..F../...../...../...../.....", Board());
            Move("DownArrow", "DownArrow");
            // Two presses carry the root four rows, from 2,7 to 2,3, past both F tiles, which now
            // print in lowercase.
            Assert.Equal("...../...../..f../..f../..@../...../...../.....", Board());
            Move("DownArrow", "DownArrow", "DownArrow");
            Run("wait 1");
            Assert.True(Active("Canvas/ResultPanel"));
        }
    }
}
