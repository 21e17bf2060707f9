// Scene "DiamondStore": the diamond packs from the billing store and the free diamonds by a video (DialogDiamondStoreScript, ItemBuyDiamond, ItemGetDiamondFree).
using QuaroNor.UI;
using UnityEngine;
using static Host.Kit;

namespace Host
{
    /// <summary>
    /// DiamondStoreScene builds the diamond store dialog: an uppercased title, a list holding the
    /// hidden free-diamond item, a loading image, and the pack items through a builder handed to
    /// EngineHost.Prefab.
    /// </summary>
    public static class DiamondStoreScene
    {
        public const string NAME = "TwistTheBall-PlatformJumper/Scene/DiamondStore";
        /// <summary>
        /// Three pack sizes, each with its own row of icons, and two icons on the free item.
        /// </summary>
        const int PACK_KINDS = 3, FREE_ICONS = 2;
        static readonly Vector2 ITEM_SIZE = new Vector2(800, 200);

        public static void build()
        {
            Transform panel;
            var store = dialog<DialogDiamondStoreScript>(out panel);
            store.title = label("Title", panel);
            store.title.gameObject.AddComponent<UppercaseHelper>();
            var list = store.verticleGroup = ui("Verticle Group", panel).transform;
            var free = ui("Item Diamond Free", list).AddComponent<ItemGetDiamondFree>();
            ((RectTransform)free.transform).sizeDelta = ITEM_SIZE;
            icons(ui("Icon Group", free.transform).transform, FREE_ICONS);
            free.value = label("Value", free.transform);
            button("Button Get", free.transform, free.onClickButtonGetDiamondFree);
            store.itemDiamondFree = free.gameObject;
            // The free item is added to the list first and starts hidden.
            store.itemDiamondFree.SetActive(false);
            store.loadingIndicator = image("Loading", panel).gameObject;
            store.prefabItemDiamond = EngineHost.Prefab(itemDiamond);
            ui("Diamond Holder", store.transform);
            // As in the achievement screen, the touch blocker starts with raycasts off.
            store.touchBlocker = image("Touch Blocker", store.transform);
            store.touchBlocker.raycastTarget = false;
        }

        // a pack: its value, price, buy button and the "Icon Group" with one row of icons per pack size (child k has k+1 icons)
        static GameObject itemDiamond()
        {
            var item = ui("Item Diamond", null).AddComponent<ItemBuyDiamond>();
            ((RectTransform)item.transform).sizeDelta = ITEM_SIZE;
            item.iconGroups = ui("Icon Group", item.transform);
            // For k = 0, 1, 2 the rows hold 1, 2 and 3 icons, six diamond images in all.
            for (int k = 0; k < PACK_KINDS; k++) icons(ui("Icons " + k, item.iconGroups.transform).transform, k + 1);
            item.textValue = label("Value", item.transform);
            item.textPrice = label("Price", item.transform);
            button("Button Buy", item.transform, item.onClickButtonBuy);
            return item.gameObject;
        }

        static void icons(Transform parent, int count)
        {
            // A count of 0 or less adds no image.
            for (int i = 0; i < count; i++) image("Diamond", parent);
        }
    }
}
