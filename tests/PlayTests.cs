/*
 * Plays scene 0 from a fresh or written save: launch and the save file, the tutorial and menu,
 * moves by key and by touch point, each tile's rules, undo and replay, and the result panel. Play
 * takes eight strings of five, top row first. Board returns the same rows joined by slashes, with
 * @ marking the root's tip. Lower-case letters, plus + and -, mark tiles the root has already
 * taken or broken. Run sends commands such as click, key and wait and returns the log they
 * produce.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Scene 0: start and save, the first experience, playing, undo and the result panel.</summary>
    public class PlayTests : Harness
    {
        [Fact]
        public void FirstLaunchCreatesThePlainSaveAndALaterLaunchReadsItBack()
        {
            // With no save written, launch creates one with firstExperienceWatched false and the
            // sliders at 0.5 for music and 1 for sound.
            Start();
            JObject save = JObject.Parse(File.ReadAllText(SaveFile));
            Assert.False((bool)save["firstExperienceWatched"]);
            Assert.Equal(0.5f, Find<Slider>("Canvas/Menu/Settings/MusicSlider").value);
            Assert.Equal(1f, Find<Slider>("Canvas/Menu/Settings/SoundSlider").value);

            // A written save's volume and scores come back: level 1's score of 2 lights its Star2
            // and unlocks level 2.
            Save("{\"firstExperienceWatched\": true, \"MusicVolume\": 0.25, \"worldLevelsUnlocked\": [{\"levelScore\": [2]}]}");
            Start();
            Assert.Equal(0.25f, Find<Slider>("Canvas/Menu/Settings/MusicSlider").value);
            Assert.True(Active("Canvas/Menu/WorldSelect/Levels/Level1/Star2"));
            Assert.True(Find<Button>("Canvas/Menu/WorldSelect/Levels/Level2").interactable);
        }

        [Fact]
        public void TheTutorialLoadsTheFirstLevelMovesTheCameraAndSavesTheWatchedFlag()
        {
            // A fresh save plays the tutorial. Two seconds later it has logged the start of level
            // 1, moved the camera and saved the watched flag.
            Start();
            Assert.Equal("Tutorial", Find<Animator>("Canvas/Menu/Tutorial").currentState);
            string log = Run("wait 2");
            Assert.Contains("Analytics LevelStart 1", log);
            Assert.Equal("CameraToGameBoard", Find<Animator>("Main Camera").currentState);
            Assert.True((bool)JObject.Parse(File.ReadAllText(SaveFile))["firstExperienceWatched"]);
            Assert.Equal("..@../...../..F../..F../...../..F../...../.....", Board());
        }

        [Fact]
        public void BeforeTheTutorialALevelButtonStartsTheCinematicAndAfterItTheTreeShowsTheHighestWorld()
        {
            Save("{\"firstExperienceWatched\": false}");
            Start();
            // Before the tutorial is watched, a level button plays the tree's Tutorial state and
            // leaves the camera animator with no state.
            Run("click Canvas/Menu/WorldSelect/Levels/Level1");
            Assert.Equal("Tutorial", Find<Animator>("Canvas/Menu/Tree").currentState);
            Assert.Null(Find<Animator>("Main Camera").currentState);

            Save("{\"firstExperienceWatched\": true, \"highestWorldUnlocked\": 2}");
            Start();
            Animator tree = Find<Animator>("Canvas/Menu/Tree");
            // After the tutorial, the tree grows to highestWorldUnlocked in its Skip state, and
            // the same button loads level 1 directly.
            Assert.Equal(2, tree.GetInteger("GrowTo"));
            Assert.Equal("Skip", tree.currentState);
            Run("click Canvas/Menu/WorldSelect/Levels/Level1", "wait 3.5");
            Assert.Equal("..@../...../..F../..F../...../..F../...../.....", Board());
        }

        [Fact]
        public void TouchPointsShowTheOpenMovesAndMoveTheRoot()
        {
            Save(Watched);
            Start();
            Play(".....", "....R", ".....", ".....", ".....", ".....", ".....", ".....");
            // A touch point's collider is on only while its move is open. From (2,7), up would
            // leave the board.
            Assert.True(Find<BoxCollider2D>("TouchPoints/Down").enabled);
            Assert.False(Find<BoxCollider2D>("TouchPoints/Up").enabled);
            // Run reports a bad path or key name in the log it returns instead of throwing.
            Assert.Equal("no active object at TouchPoints/Nowhere\n", Run("click TouchPoints/Nowhere"));
            Assert.Equal("unknown key: DownArow\n", Run("key DownArow"));
            Run("click TouchPoints/Right", "wait 2");
            // Right of (3,7) is open, below it the rock can be visited but not passed.
            Assert.Equal("...@./....R/...../...../...../...../...../.....", Board());
            Assert.True(Find<BoxCollider2D>("TouchPoints/Right").enabled);
            Assert.False(Find<BoxCollider2D>("TouchPoints/Left").enabled);
            // At (4,7), with the rock below and the edge to the right, neither Down nor Right is
            // offered.
            Run("click TouchPoints/Right", "wait 2");
            Assert.False(Find<BoxCollider2D>("TouchPoints/Down").enabled);
            Assert.False(Find<BoxCollider2D>("TouchPoints/Right").enabled);
            // A tap fires once, on pointer down.
            Assert.Equal(0.125f, Find<Animator>("MrHand").GetFloat("Speed"));
            // A press held past the move and let go over the point moves once too.
            Play(".....", ".....", ".....", ".....", ".....", ".....", ".....", ".....");
            GameObject down = Engine.Find("TouchPoints/Down");
            // Pointer down and click both go to the same point, with the move finished in between;
            // the board then shows one row taken.
            EventSystem.Pointer<IPointerDownHandler>(down, (h, d) => h.OnPointerDown(d));
            Run("wait 2");
            EventSystem.Pointer<IPointerClickHandler>(down, (h, d) => h.OnPointerClick(d));
            Run("wait 2");
            Assert.Equal("...../..@../...../...../...../...../...../.....", Board());
        }

        [Fact]
        public void FertilizerSlidesRocksBounceAndAPowerPillBreaksARock()
        {
            Save(Watched);
            Start();
            // Fertilizer at (2,6) and (2,5) lead to the rock at (2,4), with the pill and a second
            // rock below it.
            Play(".....", "..F..", "..F..", "..R..", "..P..", "..R..", ".....", ".....");
            Move("DownArrow");
            // The slide stops before the rock and bounces back with a bump.
            Assert.Equal("...../..f../..@../..R../..P../..R../...../.....", Board());
            // The bounce plays the player's sound once.
            Assert.Equal(1, Find<AudioSource>("RootLine/Player").timesPlayed);
            // Straight into the rock from the next tile does nothing.
            Move("DownArrow");
            Assert.Equal("...../..f../..@../..R../..P../..R../...../.....", Board());
            // Left, then down onto the pill at (1,6), and the next move down breaks the rock at
            // (1,5) and stands on its tile.
            Play(".....", ".P...", ".R...", ".....", ".....", ".....", ".....", ".....");
            Move("LeftArrow", "DownArrow", "DownArrow");
            Assert.Equal("...../.p.../.@.../...../...../...../...../.....", Board());
        }

        [Fact]
        public void SlitsPassOneWayAndBreakWithAPowerPill()
        {
            Save(Watched);
            Start();
            // A horizontal slit directly below blocks a move down, so the root stays at the top.
            Play(".....", "..=..", ".....", ".....", ".....", ".....", ".....", ".....");
            Move("DownArrow");
            Assert.Equal("..@../..=../...../...../...../...../...../.....", Board());
            // A vertical slit lets the root in from above but not out to the left.
            Play(".....", "..H..", ".....", ".....", ".....", ".....", ".....", ".....");
            Move("DownArrow", "LeftArrow");
            Assert.Equal("...../..@../...../...../...../...../...../.....", Board());
            // Taking the pill at (1,6) first, the root enters the horizontal slit at (2,6) from
            // the side.
            Play(".....", ".P=..", ".....", ".....", ".....", ".....", ".....", ".....");
            Move("LeftArrow", "DownArrow", "RightArrow");
            Assert.Equal("...../.p@../...../...../...../...../...../.....", Board());
            // Leaving down through the slit spends the pill and breaks it.
            Move("DownArrow");
            Assert.Equal("...../.p-../..@../...../...../...../...../.....", Board());
        }

        [Fact]
        public void RootOverLaunchPadTarIceAndStarFollowTheirRules()
        {
            Save(Watched);
            Start();
            // Root over lets the root cross a walked tile; the bars count what is left.
            Play(".O...", ".....", ".....", ".....", ".....", ".....", ".....", ".....");
            // Left and back right recrosses the walked tile at (2,7). Bar3 hides once that
            // crossing is spent.
            Move("LeftArrow", "RightArrow");
            Assert.Equal(".o@../...../...../...../...../...../...../.....", Board());
            Assert.True(Find<Animator>("RootLine/Player/RootOverBars/Bar2").GetBool("Show"));
            Assert.False(Find<Animator>("RootLine/Player/RootOverBars/Bar3").GetBool("Show"));
            // A launch pad carries the root on until something stops it.
            Play(".L...", ".....", ".....", ".....", ".....", ".....", ".....", ".....");
            // Left onto the pad at (1,7) carries the root on to the edge at (0,7), and the pad
            // adds one to fertilizerWalkedOn.
            Move("LeftArrow");
            Assert.Equal("@l.../...../...../...../...../...../...../.....", Board());
            Assert.Equal(1, growtoward.currentPlayer.fertilizerWalkedOn);
            // Tar ends the next slide.
            Play(".T...", ".F...", ".F...", ".....", ".....", ".....", ".....", ".....");
            // Taking the tar at (1,7) shows the TarBall, and it stays a T on the board. The next
            // slide stops on the first fertilizer at (1,6), which hides the ball.
            Move("LeftArrow");
            Assert.True(Find<Animator>("RootLine/Player/TarBall").GetBool("Show"));
            Move("DownArrow");
            Assert.Equal(".T.../.@.../.F.../...../...../...../...../.....", Board());
            Assert.False(Find<Animator>("RootLine/Player/TarBall").GetBool("Show"));
            // Ice needs a run-up.
            Play(".....", "..I..", ".....", ".....", ".....", ".....", ".....", ".....");
            // From a standstill the move onto ice is refused. After a slide over fertilizer, the
            // root goes onto the ice at (2,5).
            Move("DownArrow");
            Assert.Equal("..@../..I../...../...../...../...../...../.....", Board());
            Play(".....", "..F..", "..I..", ".....", ".....", ".....", ".....", ".....");
            Move("DownArrow");
            Assert.Equal("...../..f../..@../...../...../...../...../.....", Board());
            // A star gives a power pill, root over and tar.
            Play(".....", "..*..", "..R..", ".....", ".....", ".....", ".....", ".....");
            // The star at (2,6) gives a pill, so the next press down breaks the rock at (2,5).
            Move("DownArrow", "DownArrow");
            Assert.Equal("...../..+../..@../...../...../...../...../.....", Board());
            Assert.True(Find<Animator>("RootLine/Player/TarBall").GetBool("Show"));
            Assert.True(Find<Animator>("RootLine/Player/RootOverBars/Bar3").GetBool("Show"));
        }

        [Fact]
        public void UndoStepsBackOneMoveAtATimeAndReplayResets()
        {
            Save(Watched);
            Start();
            Play(".....", "..F..", "..F..", ".....", "..R..", ".....", ".....", ".....");
            // The slide stops at (2,4) above the rock; then left to (1,4) and down to (1,3).
            Move("DownArrow", "LeftArrow", "DownArrow");
            Assert.Equal("...../..f../..f../...../.@R../...../...../.....", Board());
            // Two presses queue two steps back; a third takes back the slide and its fertilizer.
            Run("key Z", "click Canvas/UndoButton", "wait 3");
            Assert.Equal("...../..f../..f../..@../..R../...../...../.....", Board());
            // The slide counts as one move, so a single undo returns the root to (2,7) and
            // restores both fertilizer.
            Run("key Z", "wait 3");
            Assert.Equal("..@../..F../..F../...../..R../...../...../.....", Board());
            Assert.Equal(0, growtoward.currentPlayer.fertilizerWalkedOn);
            Move("DownArrow", "LeftArrow");
            // ReplayLevel puts the board back to its starting state.
            MapLoader.CurrentMapLoader.ReplayLevel();
            Run("wait 1");
            Assert.Equal("..@../..F../..F../...../..R../...../...../.....", Board());
        }

        [Fact]
        public void AFinishedLevelShowsItsStarsSavesTheBestAndGoesOn()
        {
            // A fresh save runs the tutorial into level 1 before the moves begin.
            Start();
            Run("wait 5");
            // One fertilizer of three: down column 1, then right across one.
            Move("LeftArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow", "RightArrow", "DownArrow", "DownArrow");
            Run("wait 3");
            Assert.True(Active("Canvas/ResultPanel"));
            Assert.Equal("Good Job", Find<Text>("Canvas/ResultPanel/Title").text);
            Assert.Equal("Show", Find<Animator>("Canvas/ResultPanel/Star1").currentState);
            Assert.NotEqual("Show", Find<Animator>("Canvas/ResultPanel/Star2").currentState);
            // Level 1's best score is stored at worldLevelsUnlocked[0].levelScore[0].
            Assert.Equal(1, (int)JObject.Parse(File.ReadAllText(SaveFile))["worldLevelsUnlocked"][0]["levelScore"][0]);
            // The panel's undo goes back one step from the end.
            Run("click Canvas/ResultPanel/Undo", "wait 3");
            Assert.False(Active("Canvas/ResultPanel"));
            Assert.Equal("...../...../..F../..F../...../..f../...@./.....", Board());
            // Replay, then all three: stars come one by one.
            MapLoader.CurrentMapLoader.ReplayLevel();
            Run("wait 1");
            Move("DownArrow", "DownArrow", "DownArrow");
            Run("key DownArrow");
            while (!Active("Canvas/ResultPanel")) Run("wait 0.1");
            // The stars come one by one: 1.2 s after the panel, the second shows and the third is
            // still to come; it shows within another 0.5 s.
            Run("wait 1.2");
            Assert.Equal("Excellent!", Find<Text>("Canvas/ResultPanel/Title").text);
            Assert.Equal("Show", Find<Animator>("Canvas/ResultPanel/Star2").currentState);
            Assert.NotEqual("Show", Find<Animator>("Canvas/ResultPanel/Star3").currentState);
            Run("wait 0.5");
            Assert.Equal("Show", Find<Animator>("Canvas/ResultPanel/Star3").currentState);
            Assert.Equal(3, (int)JObject.Parse(File.ReadAllText(SaveFile))["worldLevelsUnlocked"][0]["levelScore"][0]);
            Assert.Equal("Next Level", Find<Text>("Canvas/ResultPanel/Next/Label").text);
            // Space presses Next, and MapLoader.Level becomes 1, the next level.
            Run("key Space", "wait 1");
            Assert.False(Active("Canvas/ResultPanel"));
            Assert.Equal(1, MapLoader.Level);
        }

        [Fact]
        public void TheResultButtonReadsReplayWithoutAnyStarAndContinueAtTheLastLevel()
        {
            Save(Watched);
            Start();
            // The only fertilizer is at (1,5). Moving right first leaves it behind, so the level
            // ends with none taken.
            Play(".....", ".....", ".F...", ".....", ".....", ".....", ".....", ".....");
            Move("RightArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow");
            Run("wait 1");
            Assert.Equal("Replay", Find<Text>("Canvas/ResultPanel/Next/Label").text);
            Assert.Equal("Uh-oh...", Find<Text>("Canvas/ResultPanel/Title").text);
            // With no star, Next reads Replay and reloads the same board.
            Run("click Canvas/ResultPanel/Next", "wait 2");
            Assert.Equal("..@../...../.F.../...../...../...../...../.....", Board());

            // Seven levels scored 3 and the eighth 2; LoadLevel(0, 7) opens that eighth, last
            // level of world 0.
            Save("{\"firstExperienceWatched\": true, \"worldLevelsUnlocked\": [{\"levelScore\": [3,3,3,3,3,3,3,2]}]}");
            Start();
            MapLoader.CurrentMapLoader.LoadLevel(0, 7);
            Run("wait 3.5");
            Play(".....", ".....", ".....", ".....", ".....", ".....", ".....", "F....");
            // The root goes straight down column 2 and misses the fertilizer at (0,0).
            Move("DownArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow");
            Run("wait 1");
            // An earlier best is remembered; the last level reads Continue and returns to the menu.
            Assert.Equal("You can do it!", Find<Text>("Canvas/ResultPanel/Title").text);
            Assert.Equal("You have earned 2 stars on this level before.", Find<Text>("Canvas/ResultPanel/Instructions").text);
            Assert.Equal("Continue", Find<Text>("Canvas/ResultPanel/Next/Label").text);
            Run("click Canvas/ResultPanel/Next", "wait 1");
            Assert.Equal("Show", Find<Animator>("Canvas/Menu").currentState);
        }

        [Fact]
        public void StarsFollowTheShareOfFertilizerTaken()
        {
            Save(Watched);
            Start();
            // Four fertilizer are set. StarCount is driven here by setting fertilizerWalkedOn
            // directly, without making any move.
            Play(".....", "..F..", ".....", "..F..", ".....", "..F..", "..F..", ".....");
            MapLoader map = MapLoader.CurrentMapLoader;
            Assert.Equal(4, MapLoader.FertilizerInLevel);
            growtoward.currentPlayer.fertilizerWalkedOn = 0;
            Assert.Equal(0, map.StarCount());
            growtoward.currentPlayer.fertilizerWalkedOn = 1;
            Assert.Equal(1, map.StarCount());
            growtoward.currentPlayer.fertilizerWalkedOn = 2;
            Assert.Equal(2, map.StarCount());
            growtoward.currentPlayer.fertilizerWalkedOn = 4;
            Assert.Equal(3, map.StarCount());
            // A board with no fertilizer gives three stars.
            Play(".....", ".....", ".....", ".....", ".....", ".....", ".....", ".....");
            Assert.Equal(3, map.StarCount());
        }
    }
}
