/*
 * Drives the settings, language-file and achievement screens of the booted game, then checks UI
 * text, stored preferences and recorded side effects. Each test boots the game and reaches a
 * screen by invoking click handlers directly. It then uses runUntil and EngineHost.Run to let
 * frames pass before reading state. confirmDialog and starsToUnlockText are shared helpers: the
 * first waits for a dialog, reads it and closes it so the next tap starts without it; the second
 * returns a visible text whose wording follows the current language and any downloaded phrases.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Firebase.RemoteConfig;
using Lean.Localization;
using Newtonsoft.Json.Linq;
using ParseServer;
using QuaroNor;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SettingsTests : GameTest
    {
        /// <summary>
        /// Seconds of frames run after a screen opens or changes, so its animations finish before
        /// the next tap or assertion.
        /// </summary>
        const float SETTLE = 2f;

        // the confirm dialog that the last tap opened: its text, then its only button closes it
        static string confirmDialog()
        {
            // Waits for both the dialog and its button group, so the body is read once the dialog
            // can be closed.
            runUntil(() => find<DialogSampleScript>() != null && find<DialogSampleScript>().group1Button.activeSelf);
            var dialog = find<DialogSampleScript>();
            string body = dialog.dialogBody.text;
            // The close button is the group's first child; invoking its click handler skips any
            // hit testing.
            dialog.group1Button.transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
            // Returns only once the dialog is gone, so a later find or tap cannot reach this
            // dialog.
            runUntil(() => find<DialogSampleScript>() == null);
            return body;
        }

        [Fact]
        public void settingsSwitchLanguageSoundTutorialAndOpenTheirPages()
        {
            // Marked before boot; the reset-tutorial step below then shows the flag being cleared.
            TutorialController.setLaunchedTutorial();
            boot();
            button("Button Settings").onClick.Invoke();
            runUntil(() => find<SettingScene>() != null);
            EngineHost.Run(SETTLE);
            var settings = find<SettingScene>();
            // This one text component is kept across both language switches, so the later asserts
            // show it is retranslated in place.
            var lockText = starsToUnlockText();
            Assert.StartsWith("Collect ", lockText.text);

            // Single throws unless exactly one language item has the code.
            Object.FindObjectsOfType<LanguageItem>().Single(i => i.data.languageCode == "VI").GetComponent<Button>().onClick.Invoke();
            Assert.StartsWith("Thu thập ", lockText.text);
            Assert.Equal("VI", PlayerPrefs.GetString("LeanLocalization.CurrentLanguage"));
            Assert.True(Object.FindObjectsOfType<LanguageItem>().Single(i => i.data.languageCode == "VI").selectedMark.activeSelf);
            Assert.False(Object.FindObjectsOfType<LanguageItem>().Single(i => i.data.languageCode == "EN").selectedMark.activeSelf);

            settings.buttonSoundFxOn.GetComponent<Button>().onClick.Invoke();
            // Reading with a default of 1 means a missing key would fail; 0 shows the off state
            // was written.
            Assert.Equal(0, PlayerPrefs.GetInt("sound_fx", 1));
            Assert.True(settings.buttonSoundFxOff.activeSelf);
            Assert.False(find<SoundManager>().isSoundFxEnabled);

            settings.buttonGroup.Find("Button Reset Tutorial").GetComponent<Button>().onClick.Invoke();
            Assert.Equal("The tutorial has been reset", confirmDialog());
            Assert.False(TutorialController.launchedTutorial());
            settings.buttonGroup.Find("Button Restore Purchase").GetComponent<Button>().onClick.Invoke();
            Assert.Equal("Your purchases are restored", confirmDialog());

            settings.buttonGroup.Find("Button Rate").GetComponent<Button>().onClick.Invoke();
            // Single also checks that this market page is the only page opened so far.
            Assert.Equal("market://details?id=" + Constant.ANDROID_APP_ID, MNAndroidNative.openedPages.Single());
            settings.buttonGroup.Find("Button Feedback").GetComponent<Button>().onClick.Invoke();
            // Application.OpenURL calls are written to the engine log, so the latest entry shows
            // the mail link with its encoded subject.
            Assert.Contains("Application.OpenURL: mailto:feedback@quaronor.example?subject=Elvorio%20QuaroNor%20Feedback", EngineHost.log.Last());

            settings.buttonGroup.Find("Button Credit").GetComponent<Button>().onClick.Invoke();
            // The titles are Vietnamese because that language is still selected; the wait needs
            // both the title and the credit group to change.
            runUntil(() => settings.sceneTitle.text == "Thông tin" && settings.creditGroup.gameObject.activeSelf);
            EngineHost.Run(SETTLE);
            // Back closes the credits and restores the settings title, and the scene stays loaded.
            EngineHost.PressBack();
            runUntil(() => settings.sceneTitle.text == "Cài đặt" && !settings.creditGroup.gameObject.activeSelf);
            EngineHost.Run(SETTLE);
            Object.FindObjectsOfType<LanguageItem>().Single(i => i.data.languageCode == "EN").GetComponent<Button>().onClick.Invoke();
            Assert.StartsWith("Collect ", lockText.text);
            settings.buttonBack.GetComponent<Button>().onClick.Invoke();
            runUntil(() => find<SettingScene>() == null);
            // Leaving settings unloads its scene and returns to the song book.
            Assert.DoesNotContain(EngineHost.loadedScenes, name => name.EndsWith("SettingScene"));
            Assert.NotNull(find<Songbook>());
        }

        // the song book's first "Collect N stars to unlock" text
        static Text starsToUnlockText()
        {
            // Only active texts count, so holders hidden in the hierarchy are skipped; First
            // throws when no locked song is visible.
            return Object.FindObjectsOfType<SongHolder>().Select(h => h.descriptionText).First(t => t.gameObject.activeInHierarchy && t.phraseName == "stars_to_unlock").GetComponent<Text>();
        }

        [Fact]
        public void newerServerLanguageFileIsDownloadedAndShownAndWithoutServerTheBuiltInPhrasesShow()
        {
            // A fresh folder holds a server data set: the usual server.json with the first
            // language's revision raised to 2, and an empty files folder.
            string data = Directory.CreateTempSubdirectory("languages").FullName;
            var json = JObject.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(Host.GameHost.server.filesDir), "server.json")));
            json["languages"][0]["revision"] = 2;
            File.WriteAllText(Path.Combine(data, "server.json"), json.ToString());
            Directory.CreateDirectory(Path.Combine(data, "files"));
            // A second local Parse server on a free port; the remote config value points the game
            // at it.
            var server = new ParseServerStandIn(data) { appId = Constant.ANDROID_APP_ID };
            server.start(ParseServerStandIn.freePort());
            FirebaseRemoteConfig.setServerValue("server_url", server.baseUrl + "/parse");
            // the newer file is not there yet: its failed download keeps nothing
            boot();
            // Waits for the revision query, then lets the download attempt run its course.
            runUntil(() => server.calls.Contains("getLanguageRevision"));
            EngineHost.Run(SETTLE);
            // The stored revision reads as 0 and no file exists, so the missing file left nothing
            // behind.
            Assert.Equal(0, PlayerPrefs.GetInt("language_revision_EN"));
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "languages", "EN.json")));

            File.WriteAllText(Path.Combine(data, "files", "language_EN.json"), "{ \"stars_to_unlock\": \"Gather {0} stars\" }");
            // A new game run against the same server, which now has the language file; the server
            // URL is given again for this run.
            Host.GameHost.setUp();
            FirebaseRemoteConfig.setServerValue("server_url", server.baseUrl + "/parse");
            boot();
            runUntil(() => starsToUnlockText().text.StartsWith("Gather "));
            // Once the file is kept, the stored revision becomes the server's 2.
            Assert.Equal(2, PlayerPrefs.GetInt("language_revision_EN"));

            server.stop();
            Host.GameHost.setUp();
            FirebaseRemoteConfig.setServerValue("server_url", server.baseUrl + "/parse");
            boot();
            EngineHost.Run(SETTLE);
            Assert.StartsWith("Collect ", starsToUnlockText().text);
        }

        [Fact]
        public void achievementsShowProgressPayTheirRewardOnceAndReachGameServicesAfterSignIn()
        {
            // The configured account lets the later connect tap sign in to game services.
            CloudOnce.Cloud.configuredAccount = "player@games.example";
            boot();
            // Two booster uses and the sharing unlock are recorded before the screen opens, giving
            // one partly done achievement and one claimable achievement.
            AchievementHelper.increaseAchievementProgress(new Dictionary<string, int> { { "booster_5", 2 } });
            AchievementHelper.unlockAchievement("first_sharing");
            button("Button Achievement").onClick.Invoke();
            // Waits until every achievement item exists, because the lookups below use Single.
            runUntil(() => find<AchievementScene>() != null && Object.FindObjectsOfType<AchievementItem>().Length == AchievementHelper.achievementItemData.Count);
            EngineHost.Run(SETTLE);
            var items = Object.FindObjectsOfType<AchievementItem>();
            var boosters = items.Single(i => i.title.text == "Boosters");
            // 2 of 5 gives the label "2/5" and a fill of 2 / 5 = 0.4; the tuple compares both.
            Assert.Equal(("2/5", 0.4f), (boosters.buttonLabel.text, boosters.progressFill.fillAmount));
            Assert.False(boosters.buttonClaim.GetComponent<Button>().interactable);
            Assert.True(items.Single(i => i.title.text == "Perfection").iconLock.activeSelf);

            var sharing = items.Single(i => i.title.text == "Sharing is happiness");
            var claim = sharing.buttonClaim.GetComponent<Button>();
            Assert.True(claim.interactable);
            claim.onClick.Invoke();
            // The second click checks that the reward is paid only once: diamonds end at 20.
            claim.onClick.Invoke();
            runUntil(() => sharing.claimedIcon.activeSelf);
            Assert.Equal(20, User.main.diamonds);
            Assert.False(sharing.buttonClaim.activeSelf);

            // Before sign-in nothing reaches game services; after connecting, the unlocked sharing
            // achievement is sent and the unfinished booster one is not.
            Assert.Empty(CloudOnce.Cloud.unlockedAchievements);
            button("Item Connect Game Services").onClick.Invoke();
            runUntil(() => !find<AchievementScene>().itemConnectGpgs.activeSelf);
            Assert.Contains(CloudOnce.Achievements.first_sharing.ID, CloudOnce.Cloud.unlockedAchievements);
            Assert.DoesNotContain(CloudOnce.Achievements.use_5_boosters.ID, CloudOnce.Cloud.unlockedAchievements);
        }
    }
}
