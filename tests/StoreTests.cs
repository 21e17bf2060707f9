/*
 * Exercises the in-app store through the running game. Prices set with StandInStore.setPrice feed
 * the diamond packs and the remove-ads item. A purchase pays out only once StandInStore.approve
 * has been called for that product id. Each test boots the game, drives it by clicks and button
 * invokes, and waits with runUntil or EngineHost.Run before asserting on User.main, the signed-in
 * user record and the ad checks.
 */
using System.Linq;
using Host;
using QuaroNor;
using QuaroNor.TwistTheBall;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class StoreTests : GameTest
    {
        /// <summary>
        /// Product ids are the Android app id plus a suffix, and a pack id ends in its diamond
        /// count, so PACK + "500" names the 500-diamond pack.
        /// </summary>
        const string PACK = Constant.ANDROID_APP_ID + ".diamondpack.", NO_ADS = Constant.ANDROID_APP_ID + ".adfree";

        /// <summary>
        /// FindObjectsOfType returns objects in no fixed order, so sorting by sibling index gives
        /// on-screen order and lets packs()[1] mean the second pack.
        /// </summary>
        static ItemBuyDiamond[] packs()
        {
            return Object.FindObjectsOfType<ItemBuyDiamond>().OrderBy(p => p.transform.GetSiblingIndex()).ToArray();
        }

        [Fact]
        public void theDiamondStoreListsThePacksAndPaysOnlyAnApprovedPurchase()
        {
            StandInStore.setPrice(PACK + "100", 0.99m, "$0.99");
            StandInStore.setPrice(PACK + "500", 3.99m, "$3.99");
            StandInStore.setPrice(PACK + "1000", 6.99m, "$6.99");
            var user = signedIn(10, 10);
            boot();
            // Waits until all three products have loaded with the 500 pack second, so the dialog
            // opens with a complete list.
            runUntil(() => IAPDiaMondManager.products.Count == 3 && IAPDiaMondManager.products[1].value == 500);
            click("Diamonds");
            runUntil(() => packs().Length == 3);
            Assert.Equal(new[] { "X100/$0.99", "X500/$3.99", "X1000/$6.99" }, packs().Select(p => p.textValue.text + "/" + p.textPrice.text));

            // unpaid unless the store approves it: the failure is shown, nothing is added
            packs()[1].GetComponentInChildren<Button>().onClick.Invoke();
            runUntil(() => find<DialogSampleScript>() != null);
            // The extra second lets the declined purchase finish before the balance is checked.
            EngineHost.Run(1f);
            Assert.Equal("Error", find<DialogSampleScript>().dialogTitle.text);
            Assert.Equal(10, User.main.diamonds);

            StandInStore.approve(PACK + "500");
            packs()[1].GetComponentInChildren<Button>().onClick.Invoke();
            // 10 + 500 = 510, first on User.main and then on the signed-in user record once it has
            // synced.
            runUntil(() => User.main.diamonds == 510);
            runUntil(() => user.diamonds == 510);

            // The reward is paid through exactly one rewarded video, giving 510 + 5 = 515.
            click("Button Get");
            Assert.Equal(515, User.main.diamonds);
            Assert.Equal(new[] { IronSource.REWARDED_VIDEO }, IronSource.standInShown);
        }

        [Fact]
        public void removeAdsIsDeclinedByDefaultAndOnceApprovedInterstitialsStop()
        {
            // an approval left by an earlier session pays nothing in this one
            StandInStore.approve(NO_ADS);
            // The approval comes before GameHost.setUp, so the first purchase below is still
            // declined.
            GameHost.setUp();
            StandInStore.setPrice(NO_ADS, 1.99m, "$1.99");
            boot();
            var ads = find<AdsManager>();
            runUntil(() => IronSource.Agent.isInterstitialReady());
            // With an interstitial ready and the counter raised, canShowInterstitial is true,
            // which is the baseline the purchase must turn off.
            ads.increCounterInterstitial();
            Assert.True(ads.canShowInterstitial());
            click("Button Shop");
            runUntil(() => find<ItemRemoveAdsScript>() != null && find<ItemRemoveAdsScript>().textPrice.text == "$1.99");
            var buy = find<ItemRemoveAdsScript>().GetComponentInChildren<Button>();

            buy.onClick.Invoke();
            EngineHost.Run(1f);
            Assert.False(IAPNoAds.noAdsIsActive());
            Assert.True(ads.canShowInterstitial());

            StandInStore.approve(NO_ADS);
            buy.onClick.Invoke();
            runUntil(() => IAPNoAds.noAdsIsActive());
            EngineHost.Run(1f);
            // Once no-ads is active, the shop drops the item, and all three interstitial checks
            // return false.
            Assert.Null(find<ItemRemoveAdsScript>());
            Assert.False(ads.canShowInterstitial());
            Assert.False(ads.canShowInterstitialOnFirstTime());
            Assert.False(QuaroNor.Utils.needShowChartBoostInterstitial());
        }
    }
}
