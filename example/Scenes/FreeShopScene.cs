// Scene "FreeShop": free diamonds by a video, the balls free by a video and the songs unlocked by ads (FreeShop).
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;
using static Host.Kit;

namespace Host
{
    public static class FreeShopScene
    {
        public const string NAME = "TwistTheBall-PlatformJumper/Scene/FreeShop";
        const int FREE_DIAMOND_ICONS = 3;

        public static void build()
        {
            // FreeShop is the root object, built with no parent; every other part of the scene
            // hangs under its transform.
            var shop = ui("FreeShop", null).AddComponent<FreeShop>();
            var root = shop.transform;
            shop.fadingGroup = ui("Fading Group", root, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            shop.buttonBack = button("Button Back", root, shop.goback).transform;
            // The diamond total reuses SongbookScene.counter, so it carries a DiamondUIDirector
            // with an "Icon" image and a "Text" label, the same as the Songbook and Summary
            // totals.
            shop.totalDiamonds = SongbookScene.counter<DiamondUIDirector>("Total Diamonds", root).transform;

            // The scroll view is created inline as the parent of the vertical group, and both
            // shop.verticleGroup and the local list point to that group; the free-diamond item and
            // the category rows go into it in this order.
            var list = shop.verticleGroup = ui("Verticle Group", ui("Scroll View", root, typeof(ScrollRect)).transform, typeof(VerticalLayoutGroup)).transform;
            var free = ui("Item Free Diamond", list).AddComponent<ItemGetDiamondFree>();
            var panel = ui("Panel", free.transform).transform;
            free.value = label("Value", panel);
            shop.freeDiamondIcons = ui("Icon Group", panel).transform;
            // With FREE_DIAMOND_ICONS at 3, three "Diamond" images are added under the icon group.
            for (int i = 0; i < FREE_DIAMOND_ICONS; i++) image("Diamond", shop.freeDiamondIcons);
            button("Button Get", panel, free.onClickButtonGetDiamondFree);
            label("Title", ui("Category Balls", list).transform);
            shop.gridviewBall = ui("Grid Balls", list).transform;
            label("Title", ui("Category Songs", list).transform);

            // Ball items reuse the Shop scene's itemBall builder, so both shops build identical
            // ball entries.
            shop.ballItemPrefab = EngineHost.Prefab(ShopScene.itemBall);
            // songItem is passed null as the parent, so each song copy is built without a parent.
            shop.songItemPrefab = EngineHost.Prefab(() => SongbookScene.songItem(null));
        }
    }
}
