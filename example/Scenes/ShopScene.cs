// Scene "Shop": the balls and egg balls to buy with diamonds, select, try or get by a video, and the remove-ads item (ShopScript, ItemBallSingleScript, ItemRemoveAdsScript).
using QuaroNor.TwistTheBall;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;
using static Host.Kit;

namespace Host
{
    public static class ShopScene
    {
        public const string NAME = "TwistTheBall-PlatformJumper/Scene/Shop";

        public static void build()
        {
            var shop = ui("Shop", null).AddComponent<ShopScript>();
            var root = shop.transform;
            shop.topGradient = image("Top Gradient", root);
            shop.listview = ui("Scroll View", root, typeof(ScrollRect)).transform;
            // The list holds a CanvasGroup along with its layout, so the whole list can be faded
            // as one.
            var list = shop.verticleGroup = ui("Verticle Group", shop.listview, typeof(VerticalLayoutGroup), typeof(CanvasGroup)).transform;

            var noAds = ui("Item Remove Ads", list).AddComponent<ItemRemoveAdsScript>();
            var panel = ui("Panel", noAds.transform).transform;
            noAds.textPrice = label("Price", panel);
            button("Button Buy", panel, noAds.onClickButtonBuy);
            shop.itemRemoveAds = noAds.gameObject;
            // The remove-ads item is built hidden.
            shop.itemRemoveAds.SetActive(false);

            shop.itemCategoryBall = ui("Category Balls", list).transform;
            label("Title", shop.itemCategoryBall);
            shop.gridViewItemBalls = ui("Grid Balls", list).transform;
            shop.itemCategoryEgg = ui("Category Eggs", list);
            label("Title", shop.itemCategoryEgg.transform);
            // Only the eggs' title row starts hidden; the "Grid Eggs" container below is left
            // active.
            shop.itemCategoryEgg.SetActive(false);
            shop.gridViewItemEggs = ui("Grid Eggs", list).transform;
            // The builder method itself is passed, not a built object. FreeShopScene passes the
            // same itemBall builder for its ball entries.
            shop.prefabItemBall = EngineHost.Prefab(itemBall);

            shop.topBar = ui("Top Bar", root, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            shop.buttonBack = button("Button Back", shop.topBar.transform, shop.goback).transform;
            // The buy-diamond button shares the top bar with the back button, so the two fade with
            // the bar's CanvasGroup.
            button("Button Buy Diamond", shop.topBar.transform, shop.onClickBuyMoreDiamond);
        }

        // a ball: child 0 is the panel that slides in and holds the light effect
        internal static GameObject itemBall()
        {
            var item = ui("Item Ball", null).AddComponent<ItemBallSingleScript>();
            var panel = ui("Panel", item.transform).transform;
            item.icon = image("Icon", panel);
            item.ballName = label("Name", panel);
            // The four action buttons all sit on the panel. The buy button holds a "Price" label
            // and the select button a "Label".
            item.btnTry = button("Button Try", panel, item.onClickButtonTry).gameObject;
            item.btnBuy = button("Button Buy", panel, item.onClickButtonBuy).gameObject;
            label("Price", item.btnBuy.transform);
            item.btnSelect = button("Button Select", panel, item.onClickButtonSelect).gameObject;
            label("Label", item.btnSelect.transform);
            item.btnGetFree = button("Button Get Free", panel, item.onClickButtonGetFree).gameObject;
            return item.gameObject;
        }
    }
}
