// Scene "Achievement": the achievements with their progress and rewards, and the game-services sign-in item (AchievementScene, AchievementItem).
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;
using static Host.Kit;

namespace Host
{
    /// <summary>
    /// AchievementScene puts the game's QuaroNor.UI.AchievementScene component on a new root and
    /// fills its fields with the objects built under it; list items are not built here but through
    /// the builder handed to EngineHost.Prefab.
    /// </summary>
    public static class AchievementScene
    {
        public const string NAME = "TwistTheBall-PlatformJumper/Scene/Achievement";
        /// <summary>
        /// The list is 1000 by 1500 and each item 1000 by 220 with 20 between them, so six items
        /// take 6 × 220 + 5 × 20 = 1420 and a seventh goes past the list's height into the scroll
        /// view.
        /// </summary>
        static readonly Vector2 LIST_SIZE = new Vector2(1000, 1500), ITEM_SIZE = new Vector2(1000, 220);
        const float ITEM_SPACING = 20;

        public static void build()
        {
            var scene = ui("Achievement", null).AddComponent<QuaroNor.UI.AchievementScene>();
            var root = scene.transform;
            ui("Center", root);
            scene.fadingGroup = ui("Fading Group", root, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            scene.topGradient = image("Top Gradient", root);
            scene.buttonBack = button("Button Back", root, scene.goback).transform;
            scene.transformTotalDiamonds = SongbookScene.counter<DiamondUIDirector>("Total Diamonds", root).transform;

            // The list sits inside the Scroll View and carries both the layout group and a
            // CanvasGroup; the sign-in item is added to it first, before any achievement item.
            var list = scene.verticleGroup = ui("Verticle Group", ui("Scroll View", root, typeof(ScrollRect)).transform, typeof(VerticalLayoutGroup), typeof(CanvasGroup)).transform;
            ((RectTransform)list).sizeDelta = LIST_SIZE;
            list.GetComponent<VerticalLayoutGroup>().spacing = ITEM_SPACING;
            scene.itemConnectGpgs = button("Item Connect Game Services", list, scene.signInGameService).gameObject;
            // EngineHost.Prefab receives the builder itself, not an object built from it.
            scene.itemPrefab = EngineHost.Prefab(item);

            scene.touchBlocker = image("Touch Blocker", root);
            // The touch blocker is built but does not catch raycasts to begin with.
            scene.touchBlocker.raycastTarget = false;
        }

        static GameObject item()
        {
            var item = ui("Achievement Item", null).AddComponent<AchievementItem>();
            var t = item.transform;
            ((RectTransform)t).sizeDelta = ITEM_SIZE;
            item.achievementIcon = image("Icon", t);
            item.title = label("Title", t);
            item.description = label("Description", t);
            // The claim button starts non-interactable, and its progress fill, set to 0, and its
            // label are its own children.
            var claim = button("Button Claim", t, item.claimReward);
            claim.interactable = false;
            item.buttonClaim = claim.gameObject;
            item.progressFill = image("Progress Fill", claim.transform);
            item.progressFill.fillAmount = 0;
            item.buttonLabel = label("Label", claim.transform);
            var reward = ui("Reward", t).transform;
            item.iconDiamondReward = image("Icon", reward).gameObject;
            item.textDiamondReward = label("Text", reward);
            // The claimed tick and the lock both start hidden, so a new item shows neither until
            // the game enables one.
            item.claimedIcon = image("Claimed", t).gameObject;
            item.claimedIcon.SetActive(false);
            item.iconLock = image("Lock", t).gameObject;
            item.iconLock.SetActive(false);
            return item.gameObject;
        }
    }
}
