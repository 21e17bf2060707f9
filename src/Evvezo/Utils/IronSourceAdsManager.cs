using UnityEngine;

namespace Evvezo.Utils
{
    /// <summary>
    /// Forwards IronSource ad callbacks to AdsService.Instance. Handlers are attached only while
    /// this component is enabled.
    /// </summary>
    public class IronSourceAdsManager : MonoBehaviour
    {
        public string appKey;
        bool isVideoRewarded;

        /// <summary>
        /// Every += here needs its -= in OnDisable. The events are static and keep a reference to
        /// this instance, so a disabled or destroyed manager would otherwise still get callbacks.
        /// </summary>
        void OnEnable()
        {
            IronSourceEvents.onInterstitialAdShowSucceededEvent += OnInterstitialShown;
            IronSourceEvents.onInterstitialAdShowFailedEvent += OnInterstitialShowFailed;
            IronSourceEvents.onInterstitialAdClosedEvent += OnInterstitialClosed;
            IronSourceEvents.onRewardedVideoAdOpenedEvent += OnVideoOpened;
            IronSourceEvents.onRewardedVideoAdRewardedEvent += OnVideoRewarded;
            IronSourceEvents.onRewardedVideoAdClosedEvent += OnVideoClosed;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent += OnVideoShowFailed;
        }

        void OnDisable()
        {
            IronSourceEvents.onInterstitialAdShowSucceededEvent -= OnInterstitialShown;
            IronSourceEvents.onInterstitialAdShowFailedEvent -= OnInterstitialShowFailed;
            IronSourceEvents.onInterstitialAdClosedEvent -= OnInterstitialClosed;
            IronSourceEvents.onRewardedVideoAdOpenedEvent -= OnVideoOpened;
            IronSourceEvents.onRewardedVideoAdRewardedEvent -= OnVideoRewarded;
            IronSourceEvents.onRewardedVideoAdClosedEvent -= OnVideoClosed;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent -= OnVideoShowFailed;
        }

        public void Initialize()
        {
            // appKey must be set before this is called.
            IronSource.Agent.init(appKey);
        }

        public string GetAdvertiserId()
        {
            return IronSource.Agent.getAdvertiserId();
        }

        public void LoadInterstitial(bool isFirstTime)
        {
            Debug.Log("IronSource LoadInterstitial, first time: " + isFirstTime);
            IronSource.Agent.loadInterstitial();
        }

        public void ShowInterstitial()
        {
            IronSource.Agent.showInterstitial();
        }

        public void ShowRewardedVideo()
        {
            // Cleared before each show so that a close without a reward callback reports
            // JUST_CLOSE. Without this, a reward from an earlier video would carry over.
            isVideoRewarded = false;
            IronSource.Agent.showRewardedVideo();
        }

        void OnInterstitialShown()
        {
            AdsService.Instance.ResetDefaultInterstitialAds();
            AdsService.Instance.LogIncFullAds();
        }

        void OnInterstitialShowFailed(IronSourceError error)
        {
            Debug.Log("IronSource interstitial show failed: " + error);
            AdsService.Instance.AdsInterstitialQueueError();
            // A new interstitial is loaded after a failed show as well, ready for the next
            // ShowInterstitial.
            LoadInterstitial(false);
        }

        void OnInterstitialClosed()
        {
            LoadInterstitial(false);
        }

        void OnVideoOpened()
        {
            AdsService.Instance.LogIncVideoAds();
        }

        void OnVideoRewarded(IronSourcePlacement placement)
        {
            isVideoRewarded = true;
        }

        void OnVideoClosed()
        {
            // The reward counts only if OnVideoRewarded ran before the close. If it arrives after,
            // this reports JUST_CLOSE.
            AdsService.Instance.OnFinishRewardVideo(isVideoRewarded ? RewardVideoResult.FINISH_REWARD_ADS : RewardVideoResult.JUST_CLOSE);
        }

        void OnVideoShowFailed(IronSourceError error)
        {
            Debug.Log("IronSource rewarded video show failed: " + error);
            AdsService.Instance.AdsVideoRewardQueueError();
        }
    }
}
