/*
 * Each test writes a save with chosen worlds, scores and flags, starts scene 0 and checks the
 * world select panel. It looks at which level buttons are open, which world is shown with what
 * title, and what unlocking a world or the bonus worlds changes. Scores builds the
 * worldLevelsUnlocked entries, one per world, all with the same levelScore array. Worlds and
 * levels count from 0 in the save and in SaveData, while titles and button names count from 1.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Scene 0's world select: level buttons, moving between worlds, unlocking, the end and bonus worlds.</summary>
    public class WorldSelectTests : Harness
    {
        const string Select = "Canvas/Menu/WorldSelect/";

        /// <summary>
        /// Scores(2, "3,1") yields {"levelScore": [3,1]},{"levelScore": [3,1]}, ready to go inside
        /// the JSON array brackets.
        /// </summary>
        static string Scores(int worlds, string scores) { return string.Join(",", Enumerable.Repeat("{\"levelScore\": [" + scores + "]}", worlds)); }

        [Fact]
        public void LevelButtonsShowOpenLevelsStarsAndPlantsAndLoadTheirLevel()
        {
            Save("{\"firstExperienceWatched\": true, \"worldLevelsUnlocked\": [{\"levelScore\": [3,1]}]}");
            Start();
            // Two scored levels open Level3, the one after them, while Level4 stays locked with
            // its number hidden.
            Assert.True(Find<Button>(Select + "Levels/Level3").interactable);
            Assert.False(Find<Button>(Select + "Levels/Level4").interactable);
            Assert.False(Active(Select + "Levels/Level4/Number"));
            Assert.Equal(Color.white, Find<Image>(Select + "Levels/Level2/Star1").color);
            Assert.NotEqual(Color.white, Find<Image>(Select + "Levels/Level2/Star2").color);
            Assert.True(Active(Select + "Levels/Level1/Plant"));
            Assert.False(Active(Select + "Levels/Level3/Plant"));
            Assert.False(Active(Select + "Levels/Level3/Star1"));
            Run("click " + Select + "Levels/Level2", "wait 4");
            // Level2 is index 1 in MapLoader.Level. After 4 s the camera is on the board, and the
            // player is enabled and fully opaque.
            Assert.Equal(1, MapLoader.Level);
            Assert.Equal("CameraToGameBoard", Find<Animator>("Main Camera").currentState);
            Assert.True(growtoward.currentPlayer.enabled);
            Assert.True(Find<SpriteRenderer>("RootLine/Player").color.a >= 1f);

            Save("{\"firstExperienceWatched\": true, \"bonusWorlds\": true}");
            Start();
            Assert.True(Find<Button>(Select + "Levels/Level8").interactable);
        }

        [Fact]
        public void NextAndPreviousMoveBetweenTheWorldsUnlockedWithTheirTitles()
        {
            // World 1 has all eight levels at 3 stars and world 2 is already unlocked, so the
            // unlock button does not appear and the next-world lock stays hidden.
            Save("{\"firstExperienceWatched\": true, \"highestWorldUnlocked\": 1, \"worldLevelsUnlocked\": [" + Scores(1, "3,3,3,3,3,3,3,3") + "]}");
            Start();
            Assert.False(Active(Select + "PreviousWorld"));
            Assert.False(Active(Select + "UnlockWorld"));
            Assert.False(Active(Select + "NextWorld/Lock"));
            Run("click " + Select + "NextWorld", "wait 1");
            Assert.Equal(1, SaveData.WorldLoaded);
            Assert.Equal("World 2\nStony Ground", Find<Text>(Select + "EpisodeTitle").text.Replace("\r", ""));
            Assert.Equal(1, Find<Animator>(Select + "Background").GetInteger("World"));
            // World index 1 is the highest unlocked, so NextWorld hides there; with no scores
            // saved for that world, only Level1 is open.
            Assert.False(Active(Select + "NextWorld"));
            Assert.True(Find<Button>(Select + "Levels/Level1").interactable);
            Assert.False(Find<Button>(Select + "Levels/Level2").interactable);
            Run("click " + Select + "PreviousWorld", "wait 1");
            Assert.Equal(0, SaveData.WorldLoaded);
            Assert.Equal("World 1\nFirst Roots", Find<Text>(Select + "EpisodeTitle").text.Replace("\r", ""));

            Save("{\"firstExperienceWatched\": true, \"bonusWorlds\": true, \"worldLoaded\": 6}");
            Start();
            Run("click " + Select + "NextWorld", "wait 1");
            // With bonus worlds on and world index 6 loaded, NextWorld goes to 7 and stays shown,
            // although the save sets no highestWorldUnlocked.
            Assert.Equal(7, SaveData.WorldLoaded);
            Assert.True(Active(Select + "NextWorld"));
        }

        [Fact]
        public void UnlockingRaisesTheWorldGrowsTheTreeAndPlaysTheCinematic()
        {
            Save("{\"firstExperienceWatched\": true, \"worldLevelsUnlocked\": [" + Scores(1, "3,3,3,3,3,3,1") + "]}");
            Start();
            // Seven scored levels, 19 stars in all, keep UnlockWorld hidden. The second save adds
            // an eighth level at 1 star, 20 in all, and the button appears.
            Assert.False(Active(Select + "UnlockWorld"));
            Save("{\"firstExperienceWatched\": true, \"worldLevelsUnlocked\": [" + Scores(1, "3,3,3,3,3,3,1,1") + "]}");
            Start();
            // The next world's need-stars parts show while it is locked.
            Assert.True(Find<Transform>(Select + "NextWorld/Lock").gameObject.activeSelf);
            Assert.False(Find<Button>(Select + "NextWorld").interactable);
            AudioMixer mixer = SaveData.currentSaveData.AM;
            // 1.5 s after the click, the highest world is 1, the tree grows to it, music is muted
            // to -80 and the menu is blocked while the cinematic runs.
            Run("click " + Select + "UnlockWorld", "wait 1.5");
            Assert.Equal(1, SaveData.HighestWorldUnlocked);
            Assert.Equal(1, Find<Animator>("Canvas/Menu/Tree").GetInteger("GrowTo"));
            mixer.GetFloat("Music", out float music);
            Assert.Equal(-80f, music);
            Assert.False(Find<CanvasGroup>("Canvas/Menu").interactable);
            string line = Find<Text>(Select + "Cinematics/Line").text;
            // At this point the line holds its first characters as plain text, followed by a color
            // tag. Three seconds later it is the full world title, and world index 1 is loaded.
            Assert.StartsWith("Worl<color=", line);
            Run("wait 3");
            Assert.Equal("World 2 - Stony Ground", Find<Text>(Select + "Cinematics/Line").text);
            Assert.Equal(1, SaveData.WorldLoaded);
            Assert.Equal("World 2\nStony Ground", Find<Text>(Select + "EpisodeTitle").text.Replace("\r", ""));
            Run("wait 2");
            Assert.True(Find<CanvasGroup>("Canvas/Menu").interactable);
            mixer.GetFloat("Music", out music);
            // Two more seconds give back the menu and bring music to -10 dB, compared to 2 decimal
            // places.
            Assert.Equal(-10f, music, 2);
        }

        [Fact]
        public void TheBonusPanelCountsStarsAndUnlocksTheBonusWorldWhoseLevelsPlayUpToTheEnd()
        {
            // Eight worlds scored 3,3,3,3,3,3,3,2 give 8 × 23 = 184 stars out of 8 × 8 × 3 = 192.
            // Short of the full count, the Unlock button stays hidden, and world index 8 shows the
            // bonus title with no level buttons.
            Save("{\"firstExperienceWatched\": true, \"highestWorldUnlocked\": 8, \"worldLoaded\": 8, \"worldLevelsUnlocked\": [" + Scores(8, "3,3,3,3,3,3,3,2") + "]}");
            Start();
            Assert.False(Active(Select + "ComingSoon"));
            Assert.False(Active(Select + "Levels"));
            Assert.Equal("184 / 192 stars", Find<Text>(Select + "BonusWorlds/Count").text);
            Assert.False(Active(Select + "BonusWorlds/Unlock"));
            Assert.Equal("World 9\nBonus Roots", Find<Text>(Select + "EpisodeTitle").text.Replace("\r", ""));

            Save("{\"firstExperienceWatched\": true, \"highestWorldUnlocked\": 8, \"worldLoaded\": 8, \"worldLevelsUnlocked\": [" + Scores(8, "3,3,3,3,3,3,3,3") + "]}");
            Start();
            // After the click the flag is set at once, but the level buttons replace the bonus
            // panel only somewhere between 1 and 3 seconds later.
            Run("click " + Select + "BonusWorlds/Unlock", "wait 1");
            Assert.True(SaveData.BonusWorlds);
            Assert.False(Active(Select + "Levels"));
            Run("wait 2");
            Assert.False(Active(Select + "BonusWorlds"));
            Assert.True(Find<Button>(Select + "Levels/Level8").interactable);
            Assert.True(Find<Button>(Select + "NextWorld").interactable);
            // Past the bonus world is the end, where more worlds are coming soon.
            Run("click " + Select + "NextWorld", "wait 1");
            Assert.True(Active(Select + "ComingSoon"));
            Assert.False(Active(Select + "Levels"));
            Assert.False(Active(Select + "NextWorld"));
            Assert.Equal("The End\nThank you for growing", Find<Text>(Select + "EpisodeTitle").text.Replace("\r", ""));
            Run("click " + Select + "PreviousWorld", "wait 1");
            Run("click " + Select + "Levels/Level1", "wait 4");
            // Back in the bonus world, these twelve moves finish its level 1 with the Excellent
            // result. The save file records that as score 3 at worldLevelsUnlocked[8], first
            // levelScore.
            Move("DownArrow", "DownArrow", "DownArrow", "DownArrow", "LeftArrow", "UpArrow", "UpArrow", "UpArrow", "RightArrow", "RightArrow", "RightArrow", "DownArrow");
            Run("wait 2");
            Assert.Equal("Excellent!", Find<Text>("Canvas/ResultPanel/Title").text);
            Assert.Equal(3, (int)Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(SaveFile))["worldLevelsUnlocked"][8]["levelScore"][0]);
        }
    }
}
