/*
 * Wraps the ad service for the game. Rewarded videos route their reward event to the one caller
 * that asked for the video. Interstitials are gated by the no-ads purchase, the ad network's
 * readiness and counters kept per instance: one every second song and one every third songbook
 * visit. Being a Popup, an interstitial can also be shown through that interface.
 */
using System;
using System.Collections;
using Evvezo.Utils;
using Lean.Localization;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.Events;

namespace QuaroNor
{
    public class AdsManager : MonoBehaviour, Popup
    {
        const int SONGS_PER_INTERSTITIAL = 2;
        const int SONGBOOK_VISITS_PER_INTERSTITIAL = 3;

        int songsPlayed;
        int songbookVisits;
        Action<TypeReward> pendingReward;

        void OnEnable()
        {
            // Subscribed only while enabled, so a disabled manager receives no reward events.
            AdsService.callbackRewardedVideo += onVideoRewarded;
        }

        void OnDisable()
        {
            AdsService.callbackRewardedVideo -= onVideoRewarded;
        }

        public static bool isRewardedVideoAvailable()
        {
            return IronSource.Agent.isRewardedVideoAvailable();
        }

        public static bool checkRewardVideoIncludeErrorDialog()
        {
            if (isRewardedVideoAvailable())
            {
                return true;
            }
            // With no video ready, the user sees a localized network error dialog and the caller
            // gets false.
            DialogUtil.showDialogConfirm(LeanLocalization.GetTranslationText("error"), LeanLocalization.GetTranslationText("network_error_msg"), LeanLocalization.GetTranslationText("ok"));
            return false;
        }

        public void ShowRewardedVideo(Action<TypeReward> onReward)
        {
            if (checkRewardVideoIncludeErrorDialog())
            {
                // Only the latest requester is kept; a second request before the reward replaces
                // the first callback.
                pendingReward = onReward;
                AdsService.Instance.ShowRewardedVideoAds();
            }
        }

        void onVideoRewarded(TypeReward type)
        {
            // Cleared before invoking so one reward event pays once, and a later event without a
            // new request pays nothing.
            Action<TypeReward> onReward = pendingReward;
            pendingReward = null;
            if (onReward != null)
            {
                onReward(type);
            }
        }

        static bool interstitialAllowed()
        {
            return !IAPNoAds.noAdsIsActive() && IronSource.Agent.isInterstitialReady();
        }

        public bool canShowInterstitial()
        {
            // Tests the count the next song would reach: with songsPlayed 1, (1+1)%2 is 0 so it
            // may show, with 0 or 2 it does not; increCounterInterstitial advances the count
            // separately.
            return interstitialAllowed() && (songsPlayed + 1) % SONGS_PER_INTERSTITIAL == 0;
        }

        public void increCounterInterstitial()
        {
            songsPlayed++;
        }

        public bool canShowInterstitialOnSongbook()
        {
            // The visit is counted even when no ad is allowed; visits 3, 6 and 9 qualify.
            songbookVisits++;
            return interstitialAllowed() && songbookVisits % SONGBOOK_VISITS_PER_INTERSTITIAL == 0;
        }

        public bool canShowInterstitialOnFirstTime()
        {
            return interstitialAllowed();
        }

        public IEnumerator showInterstitial(float delay, Action onDone)
        {
            yield return new WaitForSeconds(delay);
            showInterstitialNow();
            if (onDone != null)
            {
                onDone();
            }
        }

        public void show(UnityAction onDismiss)
        {
            showInterstitialNow();
            // onDismiss is called straight after the show request returns, not when the ad closes.
            onDismiss();
        }

        void showInterstitialNow()
        {
            // Checked again here because show and showInterstitial reach this without the canShow
            // checks.
            if (!IAPNoAds.noAdsIsActive())
            {
                AdsService.Instance.ShowInterstitialAds();
            }
        }
    }
}
