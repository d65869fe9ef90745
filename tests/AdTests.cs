/*
 * Checks when scene 0's ad screen appears and what its buttons do. Each test writes a save as
 * JSON, starts the scene, steps it with Run commands, then reads back the live SaveData or the
 * save file on disk, so both memory and file are checked. AdDue builds a save that is already due
 * an ad, and FinishALevel counts one level end by playing out a blank board. An "ad" command given
 * before a click sets the result that the next ad reports.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Scene 0's ads: pacing, the ad screen's buttons and results, remote settings, analytics.</summary>
    public class AdTests : Harness
    {
        const string Screen = "Canvas/AdScreen";

        /// <summary>
        /// The save has adActions at 3, a timeSinceAd long past and the given number of skips, so a
        /// launch opens the screen at once. For example, AdDue(1) shows the single-skip label and
        /// hides PlayAd.
        /// </summary>
        static string AdDue(int skips) { return "{\"firstExperienceWatched\": true, \"adActions\": 3, \"skips\": " + skips + ", \"timeSinceAd\": \"2001-01-01T00:00:00Z\"}"; }

        /// <summary>Plays an empty level to its end and waits for the result panel's ad check.</summary>
        void FinishALevel()
        {
            // A result panel left up by the previous level is cleared with Next, so the next Play
            // starts from the board.
            if (Active("Canvas/ResultPanel")) Run("click Canvas/ResultPanel/Next", "wait 1");
            // Eight empty rows: nothing blocks the root, so seven presses down take it from the
            // top row to the bottom and end the level.
            Play(".....", ".....", ".....", ".....", ".....", ".....", ".....", ".....");
            // Each press gets 0.8 s so the next key lands after the move has finished.
            for (int i = 0; i < 7; i++) Run("key DownArrow", "wait 0.8");
            // The extra wait lets the result panel run its ad check before the caller asserts.
            Run("wait 3");
        }

        [Fact]
        public void EveryThirdLevelEndOutsideWorldZeroShowsTheAdScreen()
        {
            // worldLoaded 1 takes play out of world zero, and with no adActions the count starts
            // at zero, so only the third finish opens the screen.
            Save("{\"firstExperienceWatched\": true, \"worldLoaded\": 1}");
            Start();
            FinishALevel();
            FinishALevel();
            Assert.False(Active(Screen));
            FinishALevel();
            Assert.True(Active(Screen));
            // Opening the screen also writes the file: adActions stays at 3 and timeSinceAd is set
            // to a moment no older than a minute.
            JObject save = JObject.Parse(File.ReadAllText(SaveFile));
            Assert.Equal(3, (int)save["adActions"]);
            Assert.True((DateTime)save["timeSinceAd"] > DateTime.UtcNow.AddMinutes(-1));

            // With the Watched save three finishes still raise AdActions to 3, yet the screen
            // stays shut.
            Save(Watched);
            Start();
            for (int i = 0; i < 3; i++) FinishALevel();
            Assert.False(Active(Screen));
            Assert.Equal(3, SaveData.AdActions);

            // One action short of the count: after RemoveAds, the finish that reaches it opens
            // nothing.
            Save("{\"firstExperienceWatched\": true, \"worldLoaded\": 1, \"adActions\": 2}");
            Start();
            SaveData.currentSaveData.RemoveAds();
            FinishALevel();
            Assert.False(Active(Screen));
        }

        [Fact]
        public void ALaunchShowsTheAdScreenOnlyOnceTheLockOutHasPassedAndTheCountIsReached()
        {
            Save(AdDue(2));
            Start();
            Assert.True(Active(Screen));
            // A timeSinceAd in the future keeps the lock-out running even though the count is
            // reached.
            Save("{\"firstExperienceWatched\": true, \"adActions\": 3, \"timeSinceAd\": \"2099-01-01T00:00:00Z\"}");
            Start();
            Assert.False(Active(Screen));
            // The lock-out has passed but two actions are one short, so nothing opens.
            Save("{\"firstExperienceWatched\": true, \"adActions\": 2, \"timeSinceAd\": \"2001-01-01T00:00:00Z\"}");
            Start();
            Assert.False(Active(Screen));
        }

        [Fact]
        public void SkipsLeftChooseTheButtonsAndSkippingSpendsOne()
        {
            Save(AdDue(1));
            Start();
            Assert.Equal("(1 skip remaining)", Find<Text>(Screen + "/Skip/SkipAmount").text);
            Assert.False(Active(Screen + "/PlayAd"));
            // Skipping spends the skip and resets adActions to 0 in the file as well, so the next
            // ad needs a full count again.
            Run("click " + Screen + "/Skip");
            Assert.False(Active(Screen));
            Assert.Equal(0, SaveData.AdSkips);
            Assert.Equal(0, (int)JObject.Parse(File.ReadAllText(SaveFile))["adActions"]);

            // No skips left: Skip hides and both ad buttons show; with five skips, LongerAd gives
            // way to NoMoreSkips.
            Save(AdDue(0));
            Start();
            Assert.False(Active(Screen + "/Skip"));
            Assert.True(Active(Screen + "/PlayAd"));
            Assert.True(Active(Screen + "/LongerAd"));
            Save(AdDue(5));
            Start();
            Assert.Equal("(5 skips remaining)", Find<Text>(Screen + "/Skip/SkipAmount").text);
            Assert.False(Active(Screen + "/LongerAd"));
            Assert.True(Active(Screen + "/NoMoreSkips"));
        }

        [Fact]
        public void ARegularAdThatEndsClosesTheScreenAndOneThatFailsShowsTheLockOut()
        {
            // For a regular ad, Finished and Skipped both close the screen and reset the count.
            foreach (string result in new[] { "Finished", "Skipped" })
            {
                Save(AdDue(0));
                Start();
                Run("ad " + result, "click " + Screen + "/PlayAd");
                Assert.False(Active(Screen));
                Assert.Equal(0, SaveData.AdActions);
            }
            Save(AdDue(0));
            Start();
            // A failed ad leaves the count at 3 and shows LockOut instead of closing the screen.
            Run("ad Failed", "click " + Screen + "/PlayAd");
            Assert.True(Active(Screen + "/LockOut"));
            Assert.Equal(3, SaveData.AdActions);
        }

        [Fact]
        public void ALongerAdThatFinishesAddsASkipAndOneThatFailsOrIsSkippedShowsTheLockOut()
        {
            Save(AdDue(0));
            Start();
            // Clicked with no ad command, the longer ad finishes and adds one skip, so the screen
            // stays open and offers Skip in place of PlayAd.
            Run("click " + Screen + "/LongerAd");
            Assert.Equal(1, SaveData.AdSkips);
            Assert.Equal("(1 skip remaining)", Find<Text>(Screen + "/Skip/SkipAmount").text);
            Assert.False(Active(Screen + "/PlayAd"));
            // Unlike the regular ad, a skipped longer ad earns nothing and locks out just as a
            // failure does.
            foreach (string result in new[] { "Failed", "Skipped" })
            {
                Save(AdDue(0));
                Start();
                Run("ad " + result, "click " + Screen + "/LongerAd");
                Assert.True(Active(Screen + "/LockOut"));
                Assert.Equal(0, SaveData.AdSkips);
            }
        }

        [Fact]
        public void RemoteSettingsSetTheLockOutHoursAndTheActionsBeforeAnAd()
        {
            // The settings file is written to the working directory, and the finally block deletes
            // it so other tests get the defaults.
            string file = Path.Combine(Environment.CurrentDirectory, "remote-settings.json");
            File.WriteAllText(file, "{\"adHours\": 5, \"actionsBeforeAd\": 1}");
            try
            {
                Save("{\"firstExperienceWatched\": true, \"worldLoaded\": 1}");
                Start();
                Assert.Equal(5, SaveData.currentSaveData.playerData.hourLockout);
                // Because actionsBeforeAd is 1, the first finish is enough to open the screen.
                FinishALevel();
                Assert.True(Active(Screen));
                // At this point timeSinceAd holds the end of the lock-out, about adHours (five)
                // ahead of now.
                DateTime lockOut = SaveData.currentSaveData.playerData.timeSinceAd;
                Assert.InRange((lockOut - DateTime.UtcNow).TotalHours, 4.9, 5.1);
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void ALevelStartIsLoggedOnlyWhenTheLevelHasNoScore()
        {
            // Level 1 already has a score of 2; level 2 has none.
            Save("{\"firstExperienceWatched\": true, \"worldLevelsUnlocked\": [{\"levelScore\": [2]}]}");
            Start();
            // Run returns the log, so analytics calls are checked as text: only the unscored level
            // logs LevelStart, with its number.
            Assert.DoesNotContain("LevelStart", Run("click Canvas/Menu/WorldSelect/Levels/Level1"));
            Assert.Contains("Analytics LevelStart 2", Run("click Canvas/Menu/WorldSelect/Levels/Level2"));
        }
    }
}
