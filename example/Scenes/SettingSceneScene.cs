// Scene "SettingScene": language, sound effects, tutorial reset, restore purchases, rate, feedback and credits (SettingScene, LanguageItem).
using System.Collections.Generic;
using Lean.Localization;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;
using static Host.Kit;

namespace Host
{
    public static class SettingSceneScene
    {
        public const string NAME = "TwistTheBall-PlatformJumper/Scene/SettingScene";
        static readonly Vector2 BACKGROUND_SIZE = new Vector2(1080, 1200), LINE_SIZE = new Vector2(1080, 4);

        public static void build()
        {
            var scene = ui("SettingScene", null).AddComponent<SettingScene>();
            var root = scene.transform;
            scene.backgroundGroup = ui("Background", root, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            scene.bottomBg = (RectTransform)image("Bottom Bg", root).transform;
            scene.bottomBg.sizeDelta = BACKGROUND_SIZE;
            scene.bottomLine = (RectTransform)image("Bottom Line", root).transform;
            scene.bottomLine.sizeDelta = LINE_SIZE;
            var title = ui("Title", root, typeof(CanvasGroup));
            // The title text is taken from LeanLocalization once, while the scene is built, so it
            // is the "settings" translation current at that moment.
            scene.sceneTitle = label("Text", title.transform, LeanLocalization.GetTranslationText("settings"));
            // Only the title's CanvasGroup is listed as a fading object; the background and icon
            // groups have their own fields.
            scene.fadingObjects = new List<CanvasGroup> { title.GetComponent<CanvasGroup>() };
            scene.iconGroup = ui("Icon Group", root, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            // The back button gets no click handler here.
            scene.buttonBack = button("Button Back", root, null).transform;

            scene.subtitleLanguage = label("Subtitle Language", root).transform;
            scene.languageSettingHorizView = ui("Language View", root, typeof(HorizontalLayoutGroup)).transform;
            scene.languageItemPrefab = EngineHost.Prefab(languageItem);
            scene.subtitleSoundfx = label("Subtitle Sound Fx", root).transform;
            var soundFx = ui("Sound Fx", root).transform;
            scene.buttonSoundFxOn = button("Button On", soundFx, scene.toggleSoundFx).gameObject;
            // The On and Off buttons both call toggleSoundFx, so either press flips the setting.
            scene.buttonSoundFxOff = button("Button Off", soundFx, scene.toggleSoundFx).gameObject;

            scene.buttonGroup = ui("Button Group", root).transform;
            // Five action buttons go under the button group in this order; each calls its own
            // SettingScene method.
            button("Button Reset Tutorial", scene.buttonGroup, scene.resetTutorial);
            button("Button Restore Purchase", scene.buttonGroup, scene.restorePurchase);
            button("Button Rate", scene.buttonGroup, scene.rateGame);
            button("Button Feedback", scene.buttonGroup, scene.sendFeedback);
            button("Button Credit", scene.buttonGroup, scene.showCredit);

            scene.creditGroup = ui("Credit Group", root, typeof(CanvasGroup)).transform;
            label("Credits", scene.creditGroup);
            // The credits group is built hidden.
            scene.creditGroup.gameObject.SetActive(false);
        }

        static GameObject languageItem()
        {
            // Each language entry is a clickable Image with a LanguageItem that holds its flag,
            // its name and a selected mark.
            var item = ui("Language Item", null, typeof(Image), typeof(Button)).AddComponent<LanguageItem>();
            item.flag = image("Flag", item.transform);
            item.languageName = label("Name", item.transform);
            item.selectedMark = image("Selected Mark", item.transform).gameObject;
            return item.gameObject;
        }
    }
}
