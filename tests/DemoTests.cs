/*
 * Each test writes a save, starts scene 1 and drives it with host commands passed to Run, such as
 * wait, click and key, or with arrow presses through Move. Run and Move return the log text their
 * steps produced, so analytics lines can be checked in it. Assertions then read animator states,
 * texts, which objects are active, the Board string, MapLoader and SaveData values, and the save
 * file's JSON. The last test calls Encryption directly, without a scene.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Scene 1, the testers' build: the tutorial hand, the old result panel, the lock-out, the reset;
    /// and the save encryption of release builds.</summary>
    public class DemoTests : Harness
    {
        const string Panel = "Canvas/OldResultPanel";

        /// <summary>Each level load plays the hand's demonstration first, which ends by restarting the player.</summary>
        void AfterTheHand() { Run("wait 13"); }

        /// <summary>
        /// The second test completes level 1 with these same four down moves. The wait gives the
        /// result panel a second to come up before it is checked.
        /// </summary>
        void FinishFirstLevel()
        {
            Move("DownArrow", "DownArrow", "DownArrow", "DownArrow");
            Run("wait 1");
        }

        [Fact]
        public void TheTutorialHandMovesUndoesAndRestartsThePlayer()
        {
            Start(1);
            // The waits in this test add up to 14.5 seconds: 1.5 + 4 + 4 + 1.5 + 1.5 + 2. That
            // covers the hand's whole run, which AfterTheHand allows 13 seconds for.
            Run("wait 1.5");
            Assert.Equal("TutorialHand", Find<Animator>("Canvas/TutorialHand").currentState);
            Run("wait 4");
            // Board gives eight rows of five cells joined by '/'. F cells are turned into '.' here
            // so that only the '@' cell's place is compared while the hand moves it.
            Assert.Equal("...../..@../...../...../...../...../...../.....", Board().Replace("F", "."));
            Run("wait 4");
            Assert.Equal("....@/...../...../...../...../...../...../.....", Board().Replace("F", "."));
            Run("wait 1.5");
            Assert.Equal("...@./...../...../...../...../...../...../.....", Board().Replace("F", "."));
            Run("wait 1.5");
            Assert.Equal("....@/...../...../...../...../...../...../.....", Board().Replace("F", "."));
            Run("wait 2");
            // This check keeps the F cells, so the whole board after the restart must match
            // exactly. The hand's animator must also have stopped playing a clip.
            Assert.Equal("..@../...../..F../..F../...../..F../...../.....", Board());
            Assert.False(Find<Animator>("Canvas/TutorialHand").isPlayingClip);
        }

        [Fact]
        public void TheOldPanelPlaysTitlesAndLogsByWhatWasDoneBeforeAndNow()
        {
            Save(Watched);
            Start(1);
            Run("click Canvas/Menu/WorldSelect/Levels/Level1");
            AfterTheHand();
            // One left move among the down moves makes this attempt fail. The panel then plays
            // RedoLevel with the title Keep Growing!, and a LevelFail for level 1 with a Time
            // Taken entry appears in the log.
            string log = Move("DownArrow", "LeftArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow") + Run("wait 1");
            Assert.Equal("RedoLevel", Find<Animator>(Panel).currentState);
            Assert.Equal("Keep Growing!", Find<Text>(Panel + "/Title").text);
            Assert.Contains("Analytics LevelFail 1 {Time Taken: ", log);
            // The menu button logs a skip, as nothing is saved for the level, and Close turns the panel off.
            Assert.Contains("Analytics LevelSkip 1", Run("click " + Panel + "/Menu", "wait 1"));
            Assert.False(Active(Panel));

            // Replaying and moving down four times completes the level for the first time. So the
            // panel plays AppearFirstTimeCompleted and shows Next, not Continue.
            MapLoader.CurrentMapLoader.ReplayLevel();
            AfterTheHand();
            log = Move("DownArrow", "DownArrow", "DownArrow", "DownArrow") + Run("wait 1");
            Assert.Equal("AppearFirstTimeCompleted", Find<Animator>(Panel).currentState);
            Assert.Equal("Level Complete!", Find<Text>(Panel + "/Title").text);
            Assert.Contains("Analytics LevelComplete 1", log);
            Assert.True(Active(Panel + "/Next"));
            Assert.False(Active(Panel + "/Continue"));
            Run("key Space", "wait 1");
            Assert.Equal(1, MapLoader.Level);
            // The first world's first levelScore in the saved JSON must read 3 after that
            // completion.
            Assert.Equal(3, (int)JObject.Parse(File.ReadAllText(SaveFile))["worldLevelsUnlocked"][0]["levelScore"][0]);

            // Loading level 0 of world 0 again, now with a score saved, gives AlreadyCompleted.
            // So, unlike the failed run above, the Menu button logs no LevelSkip.
            MapLoader.CurrentMapLoader.LoadLevel(0, 0);
            AfterTheHand();
            FinishFirstLevel();
            Assert.Equal("AlreadyCompleted", Find<Animator>(Panel).currentState);
            Assert.Equal("Level Complete!", Find<Text>(Panel + "/Title").text);
            Assert.DoesNotContain("LevelSkip", Run("click " + Panel + "/Menu", "wait 1"));
        }

        [Fact]
        public void AnEditedLevelPlaysAlreadyCompletedAndTheLastLevelShowsContinue()
        {
            // Seven scores of 3 make Level8 clickable. Key E after the wait lets Play set an empty
            // board, which seven down moves finish.
            Save("{\"firstExperienceWatched\": true, \"worldLevelsUnlocked\": [{\"levelScore\": [3,3,3,3,3,3,3]}]}");
            Start(1);
            Run("click Canvas/Menu/WorldSelect/Levels/Level8", "wait 4", "key E");
            Play(".....", ".....", ".....", ".....", ".....", ".....", ".....", ".....");
            AfterTheHand();
            Move("DownArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow", "DownArrow");
            Run("wait 1");
            Assert.Equal("AlreadyCompleted", Find<Animator>(Panel).currentState);
            Assert.Equal("Level Complete!", Find<Text>(Panel + "/Title").text);
            // Level8 is treated as the last level, so the panel offers Continue instead of Next.
            // Continue closes the panel and the menu animator goes to Show.
            Assert.False(Active(Panel + "/Next"));
            Assert.True(Active(Panel + "/Continue"));
            Run("click " + Panel + "/Continue", "wait 1");
            Assert.False(Active(Panel));
            Assert.Equal("Show", Find<Animator>("Canvas/Menu").currentState);
        }

        [Fact]
        public void WorldOneLocksOutLevelTwoFromLaunchAndOtherWorldsBringItBack()
        {
            Save("{\"firstExperienceWatched\": true, \"highestWorldUnlocked\": 2}");
            Start(1);
            const string select = "Canvas/Menu/WorldSelect/";
            Assert.True(Active(select + "Levels/Level3"));
            // With highestWorldUnlocked at 2, one NextWorld click hides Level3 and shows LockOut.
            // A second click restores both.
            Run("click " + select + "NextWorld", "wait 1");
            Assert.False(Active(select + "Levels/Level3"));
            Assert.True(Active(select + "LockOut"));
            Run("click " + select + "NextWorld", "wait 1");
            Assert.True(Active(select + "Levels/Level3"));
            Assert.False(Active(select + "LockOut"));

            // A launch in world 2 is locked out from the start.
            Save("{\"firstExperienceWatched\": true, \"highestWorldUnlocked\": 2, \"worldLoaded\": 1, \"worldLevelsUnlocked\": [{}, {\"levelScore\": [3,2]}]}");
            Start(1);
            Assert.False(Active(select + "Levels/Level3"));
            Assert.True(Active(select + "LockOut"));
        }

        [Fact]
        public void KeypadMinusBlanksTheSaveAndLoadsTheDemoAfresh()
        {
            Save("{\"firstExperienceWatched\": true, \"highestWorldUnlocked\": 2}");
            Start(1);
            // The key reloads scene 1 rather than moving to another scene. It also resets
            // HighestWorldUnlocked to 0 and writes firstExperienceWatched as false, which brings
            // the tutorial hand back.
            Run("key KeypadMinus");
            Assert.Equal(1, UnityEngine.StandIn.Engine.SceneIndex);
            Assert.Equal(0, SaveData.HighestWorldUnlocked);
            Assert.False((bool)JObject.Parse(File.ReadAllText(SaveFile))["firstExperienceWatched"]);
            Assert.True(Active("Canvas/TutorialHand"));
        }

        [Fact]
        public void WhatEncryptGivesDecryptTurnsBackWithTheSameKeyOnly()
        {
            // Both keys are 24 characters long, so the wrong key is tried at the same length.
            // Decrypting with it may throw CryptographicException or return other text; the test
            // accepts either, as long as the original text does not come back.
            const string key = "a test key of 24 bytes..", text = "{\"skips\": 2}";
            string sealedText = Encryption.Encrypt(text, key);
            Assert.NotEqual(text, sealedText);
            Assert.Equal(text, Encryption.Decrypt(sealedText, key));
            string other;
            try { other = Encryption.Decrypt(sealedText, "another key of 24 bytes."); }
            catch (System.Security.Cryptography.CryptographicException) { other = null; }
            Assert.NotEqual(text, other);
        }
    }
}
