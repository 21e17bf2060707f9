// Scene "DialogEasterEgg": the easter-egg event's eggs, collected or not, and its reward (DialogEasterEgg, ItemDialogEgg).
using Lean.Localization;
using QuaroNor.EasterEgg;
using UnityEngine;
using static Host.Kit;

namespace Host
{
    /// <summary>
    /// DialogEasterEggScene builds the easter-egg dialog: two grids, the reward text and icon, a
    /// description, a single button, and one egg item used as the template.
    /// </summary>
    public static class DialogEasterEggScene
    {
        public const string NAME = "TwistTheBall-PlatformJumper/Scene/DialogEasterEgg";

        public static void build()
        {
            Transform panel;
            var dialog = dialog<DialogEasterEgg>(out panel);
            dialog.gridviewEaster = ui("Gridview Easter", panel).transform;
            dialog.gridviewEgg = ui("Gridview Egg", panel).transform;
            dialog.textReward = label("Text", ui("Reward", panel).transform);
            dialog.iconDiamond = image("Icon Diamond", panel).gameObject;
            dialog.description = label("Description", panel);
            var claim = button("Button", panel, dialog.onClickButton);
            // The button label's text is looked up under "close" when the scene is built.
            dialog.buttonLabel = label("Label", claim.transform, LeanLocalization.GetTranslationText("close"));

            // The egg template is built inside the panel and hidden rather than made a root with
            // make, so it belongs to the scene and goes with it.
            var egg = ui("Item Egg", panel, typeof(CanvasGroup)).AddComponent<ItemDialogEgg>();
            egg.canvasGroupEgg = egg.GetComponent<CanvasGroup>();
            egg.imageEgg = image("Egg", egg.transform);
            egg.textSymbol = label("Symbol", egg.transform);
            egg.tickIcon = image("Tick", egg.transform).gameObject;
            egg.gameObject.SetActive(false);
            dialog.prefabItemEgg = egg.gameObject;
        }
    }
}
