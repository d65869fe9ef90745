/*
 * Each test starts scene 0 from a save with the first experience watched, then drives the settings
 * panel, the AudioAnimationUtility fades, the delete button, Reload, the link buttons and the
 * splash. Mixer levels are read back through the AudioMixer held by SaveData.currentSaveData.
 * Values that must persist are checked by starting a fresh session on the same save folder or by
 * parsing the save file with JObject.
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
    /// <summary>Scene 0's menu: sound settings, the music and menu fades, deleting progress, reloading, links.</summary>
    public class MenuTests : Harness
    {
        const string Settings = "Canvas/Menu/Settings/";

        /// <summary>
        /// Returns the channel's current value in decibels, as the mixer reports it; the bool that
        /// GetFloat returns is not checked.
        /// </summary>
        static float Mixer(string channel)
        {
            SaveData.currentSaveData.AM.GetFloat(channel, out float value);
            return value;
        }

        [Fact]
        public void ASliderSetsItsChannelAlongTheCurveAndTheNextSaveKeepsIt()
        {
            Save(Watched);
            Start();
            Run("slide " + Settings + "SoundSlider 0.5", "slide " + Settings + "MusicSlider 0");
            // A slider value of 0.5 maps to -10 dB, and a value of 0 maps to -80 dB.
            Assert.Equal(-10f, Mixer("Sound"));
            Assert.Equal(-80f, Mixer("Music"));
            // The player data keeps the slider value itself, 0.5, and not the decibel figure.
            Assert.Equal(0.5f, SaveData.currentSaveData.playerData.SoundVolume);
            // A value outside 0 to 1 moves the mixer but is not kept.
            SaveData.currentSaveData.ChangeMusic(1.5f);
            Assert.Equal(0f, SaveData.currentSaveData.playerData.MusicVolume);
            SaveData.currentSaveData.Save();
            // A second Start builds a new session on the same save folder, so the slider and both
            // mixer channels must come back from the file that Save() wrote.
            Start();
            Assert.Equal(0.5f, Find<Slider>(Settings + "SoundSlider").value);
            Assert.Equal(-10f, Mixer("Sound"));
            Assert.Equal(-80f, Mixer("Music"));
        }

        [Fact]
        public void MusicMutesAndComesBackOnceEachAndTheMenuFades()
        {
            Save(Watched);
            Start();
            AudioAnimationUtility audio = Find<AudioAnimationUtility>("Canvas/Menu");
            audio.UnMuteBG();
            Run("wait 1.2");
            Assert.Equal(-10f, Mixer("Music"));
            audio.MuteBG();
            Run("wait 0.5");
            // Half a second into the mute, the level lies between -10 and -80, so the fade is
            // gradual; it reaches -80 by 1.2 s.
            Assert.InRange(Mixer("Music"), -79f, -11f);
            Run("wait 0.7");
            Assert.Equal(-80f, Mixer("Music"));
            SaveData.currentSaveData.AM.SetFloat("Music", -3f);
            audio.MuteBG();
            Run("wait 1.2");
            // Music is already muted, so this second MuteBG does not fade again and the -3 dB set
            // by hand stays.
            Assert.Equal(-3f, Mixer("Music"));
            audio.UnMuteBG();
            Run("wait 1.2");
            Assert.Equal(-10f, Mixer("Music"));

            audio.HideMenu();
            Run("wait 1");
            CanvasGroup menu = Find<CanvasGroup>("Canvas/Menu");
            Assert.False(menu.interactable);
            // One second into HideMenu, the menu group is about half faded and not interactable,
            // which also blocks the Reload button inside it.
            Assert.InRange(menu.alpha, 0.4f, 0.6f);
            Assert.False(Find<Button>(Settings + "Reload").IsInteractable());
            audio.ShowMenu();
            Run("wait 2.1");
            Assert.True(menu.interactable);
            Assert.True(menu.alpha >= 1f);
        }

        [Fact]
        public void HoldingDeleteCountsDownThenBlanksTheSaveAndQuits()
        {
            Save("{\"firstExperienceWatched\": true, \"highestWorldUnlocked\": 3}");
            Start();
            GameObject delete = Engine.Find(Settings + "Delete");
            EventSystem.Pointer<IPointerDownHandler>(delete, (h, d) => h.OnPointerDown(d));
            Run("wait 1.5");
            // After 1.5 s of a held pointer, the label has counted down to 4.
            Assert.Equal("4", Find<Text>(Settings + "Delete/Label").text);
            EventSystem.Pointer<IPointerUpHandler>(delete, (h, d) => h.OnPointerUp(d));
            Assert.Equal("Hold to delete progress", Find<Text>(Settings + "Delete/Label").text);
            // Right after a reload, too, letting go brings the label back.
            Run("click " + Settings + "Reload", "hold " + Settings + "Delete 2");
            Assert.Equal("Hold to delete progress", Find<Text>(Settings + "Delete/Label").text);
            // The aborted holds leave the save file's highest world at 3 and the session running.
            Assert.Equal(3, (int)JObject.Parse(File.ReadAllText(SaveFile))["highestWorldUnlocked"]);
            Assert.False(session.Ended);

            // A 6-second hold completes the countdown. The session ends, the label reads Deleted,
            // and the save file is rewritten with highestWorldUnlocked 0 and
            // firstExperienceWatched false.
            Run("hold " + Settings + "Delete 6");
            Assert.True(session.Ended);
            Assert.Equal("Deleted", Find<Text>(Settings + "Delete/Label").text);
            JObject save = JObject.Parse(File.ReadAllText(SaveFile));
            Assert.Equal(0, (int)save["highestWorldUnlocked"]);
            Assert.False((bool)save["firstExperienceWatched"]);
        }

        [Fact]
        public void ReloadReadsTheSaveAgainAndTheLinksOpenTheirAddresses()
        {
            Save(Watched);
            Start();
            // The save is rewritten after launch, so world 2 can only come from a fresh read by
            // Reload; the tree's GrowTo parameter then follows it.
            Save("{\"firstExperienceWatched\": true, \"highestWorldUnlocked\": 2}");
            Run("click " + Settings + "Reload", "wait 0.1");
            Assert.Equal(2, SaveData.HighestWorldUnlocked);
            Assert.Equal(2, Find<Animator>("Canvas/Menu/Tree").GetInteger("GrowTo"));
            // The Site button's URL appears in the printed output, while the Review button's URL
            // is read from the last entry of Application.OpenedURLs.
            Assert.Contains("OpenURL: https://example.com/", Run("click " + Settings + "Site"));
            Run("click " + Settings + "Review");
            Assert.StartsWith("market://details?id=", Application.OpenedURLs[Application.OpenedURLs.Count - 1]);
        }

        [Fact]
        public void ThankYouHidesOnTapShowForPcAtStartAndTheSplashFadesAway()
        {
            Save(Watched);
            Start();
            Assert.False(Active("Canvas/Menu/ShowForPc"));
            Run("click Canvas/Menu/ThankYou");
            Assert.False(Active("Canvas/Menu/ThankYou"));
            RawImage splash = Find<RawImage>("Canvas/Splash");
            Run("wait 0.8");
            // The splash is half faded at 0.8 s, and its object is gone from the scene by 1.6 s.
            Assert.InRange(splash.color.a, 0.4f, 0.6f);
            Run("wait 0.8");
            Assert.Null(Engine.Find("Canvas/Splash"));
        }
    }
}
