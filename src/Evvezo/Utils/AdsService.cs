/*
 * Coordinates interstitial and rewarded video ads through an IronSource manager and reports
 * progress to the UI through static actions. Interstitials are gated by a switch, by a capping
 * interval measured in game time that Update accumulates, and by a space flag set by callers.
 * After a show request, a coroutine retries every two seconds while an error flag raised by
 * AdsInterstitialQueueError stays set. Rewarded video uses an isClicked guard to keep one request
 * pending at a time, plus a timeout coroutine that retries on error and ends with a TIME_OUT
 * message. OnFinishRewardVideo delivers the result and cancels that timeout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Evvezo.Utils
{
    public class AdsService : SingletonMono<AdsService>
    {
        public IronSourceAdsManager ironSourceManager;
        public bool isAutoInitial = true;
        public bool isCanShowAds = true;
        public bool isCanShowLog = true;
        public float intestitialAdsTimeCapping = 60;
        public int maxTimeRetryIntestitialAds = 3;
        public int maxTimeRetryRewardAds = 2;
        private bool isSpaceCanShowAds = true;
        public bool IsSpaceCanShowAds { get { return isSpaceCanShowAds; } }

        /// <summary>
        /// These are static, so UI objects can subscribe without holding a reference to the
        /// instance. Every invocation below checks for null, so having no subscriber is allowed.
        /// </summary>
        public static System.Action<bool> requestLoadingUIAction;
        public static System.Action<RewardVideoResult> requestMessageUIAction;
        public static System.Action<TypeReward> callbackRewardedVideo;
        public static System.Action<CustomEvent> logEventAction;

        public void SetConditionalSpaceShowAds(bool isAllow)
        {
            isSpaceCanShowAds = isAllow;
        }
        /// <summary>
        /// Drops the event when the name is null or empty or when nothing listens. Otherwise the
        /// dictionary is wrapped in a CustomEvent and passed on.
        /// </summary>
        public void LogEvent(string eventName, Dictionary<string, string> param)
        {
            if (!string.IsNullOrEmpty(eventName) && logEventAction != null)
            {
                logEventAction(new CustomEvent(eventName, param));
            }
        }
        /// <summary>
        /// Builds a one-entry dictionary, for example ("intersitial_ads", "status",
        /// "client_call_show") yields params {status: client_call_show}.
        /// </summary>
        public void LogEvent(string eventName, string eventKey, string eventValue)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param[eventKey] = eventValue;
            LogEvent(eventName, param);
        }

        int currentFullAdsIndex;

        bool isRetryAllInterstitialAdsError;
        /// <summary>
        /// Both values are seconds of scaled game time summed in Update, not clock time.
        /// lastTimeAdsShown starts at 0, so with the default 60 s capping no interstitial passes
        /// until a minute of play has accumulated.
        /// </summary>
        float lastTimeAdsShown;
        float currentTimeInGame;


        int currentVideoRewardIndex;
        bool isRetryAllRewardedAdsError;
        bool isAllowShowReward;
        TypeReward typeReward;

        /// <summary>
        /// Set from a rewarded request until a result arrives or the timeout routine finishes.
        /// While it is set, further rewarded requests are ignored.
        /// </summary>
        bool isClicked;

        public bool CheckCanShowAds()
        {
            return isCanShowAds;
        }
        public TypeReward GetTypeReward()
        {
            return typeReward;
        }
        void Start()
        {
            if (isAutoInitial)
                Initialize();
        }

        private void Update()
        {
            currentTimeInGame += Time.deltaTime;
        }
        /// <summary>
        /// Called from Start when isAutoInitial is set. It requires ironSourceManager to be
        /// assigned, and it schedules the first interstitial load three seconds later.
        /// </summary>
        public void Initialize()
        {
            if (isCanShowLog)
                Debug.Log("Ads Service Initialize");
            ironSourceManager.Initialize();
            StartCoroutine(DelayCacheIronSrcAds());
        }
        /// <summary>
        /// Returns an empty string when no manager is assigned, instead of calling into it.
        /// </summary>
        public string GetAdvertiseId()
        {
            if (ironSourceManager != null)
            {
                return ironSourceManager.GetAdvertiserId();
            }
            return string.Empty;
        }
        public void ShowInterstitialAds()
        {
            if (isCanShowLog)
                Debug.Log("ShowInterstitialAds()");

            if (isCanShowAds == false)
                return;

            // Passes once the game time elapsed since the last recorded show reaches the capping.
            // For example, with capping 60, current 130 and last 80, the elapsed 50 is below 60,
            // so the call only logs 10 s remaining and returns. This method never updates
            // lastTimeAdsShown; ResetDefaultInterstitialAds does.
            if (currentTimeInGame - lastTimeAdsShown >= intestitialAdsTimeCapping)
            {
                if (isCanShowLog)
                    Debug.Log("Pass Capping Time-> OnShowFullScreenAdsRoutine()");

                if (IsSpaceCanShowAds)
                {
                    // The error flag is cleared before the show, so only an error reported after
                    // this request triggers retries.
                    isRetryAllInterstitialAdsError = false;
                    ShowFullScreenQueue();

                    // Stopping by name before starting keeps a single retry routine running. The
                    // string form matters because StopCoroutine by name only stops coroutines that
                    // were started by name.
                    StopCoroutine("OnShowFullScreenAdsRoutine");
                    StartCoroutine("OnShowFullScreenAdsRoutine");
                }
                // Logged whenever the capping check passes, even when the space flag blocked the
                // show.
                LogEvent("intersitial_ads", "status", "client_call_show");
            }
            else
            {
                if (isCanShowLog)
                    Debug.Log("ShowInterstitialAds: is not enough time for capping ads, still remain second:" + (intestitialAdsTimeCapping - (currentTimeInGame - lastTimeAdsShown)));
                return;
            }
        }
        public void ShowRewardedVideoAds(TypeReward type=TypeReward.Ruby)
        {
            // The type is stored before the guard, so a call made while another request is pending
            // still changes the type that the pending reward will report.
            typeReward = type;
            Debug.LogError("ShowRewardedVideoAds:" + type);
            if (!isClicked)
            {
                isRetryAllRewardedAdsError = false;
                isAllowShowReward = true;

                isClicked = true;
                ShowVideoRewardAdsProgress();

                // Each request gets a new token. An older timeout routine exits quietly once its
                // token no longer matches.
                indexTimeout++;
                StopCoroutine("TimeOutVideoReward");
                StartCoroutine("TimeOutVideoReward", indexTimeout);

                Dictionary<string, string> param = new Dictionary<string, string>();
                param["client_call_ads"] = "1";
                param["type"] = type.ToString();
                LogEvent("rewardedvideo_ads", param);

                return;
            }
        }

        /// <summary>
        /// Positive while capping still blocks interstitials, and zero or negative once they may
        /// show.
        /// </summary>
        public float GetTimeCappingRemain()
        {
            return intestitialAdsTimeCapping - (currentTimeInGame - lastTimeAdsShown);
        }

        //Full Ads 
        IEnumerator DelayCacheIronSrcAds()
        {
            // The first interstitial load waits three seconds after Initialize has started the
            // manager.
            yield return new WaitForSeconds(3);
            if (isCanShowLog)
                Debug.Log("ironSourceManager->LoadInterstitial first time");
            ironSourceManager.LoadInterstitial(true);
        }

        /// <summary>
        /// Records the current game time as the last show, which restarts the capping interval, and
        /// clears the error flag so pending retries stop.
        /// </summary>
        public void ResetDefaultInterstitialAds()
        {
            lastTimeAdsShown = currentTimeInGame;
            isRetryAllInterstitialAdsError = false;
        }
        /// <summary>
        /// Sets the flag that OnShowFullScreenAdsRoutine reads on its next two-second tick to
        /// decide whether to show again.
        /// </summary>
        public void AdsInterstitialQueueError()
        {
            isRetryAllInterstitialAdsError = true;
        }

        public void ResetRoutineAds()
        {
            isRetryAllInterstitialAdsError = false;
            StopCoroutine("OnShowFullScreenAdsRoutine");
        }
        void ShowFullScreenQueue()
        {
            ironSourceManager.ShowInterstitial();
        }
        /// <summary>
        /// Checks every two seconds, at most maxTimeRetryIntestitialAds times, and stops at the
        /// first check with no error flagged. While the flag is set, it shows again whenever the
        /// space flag allows. The flag is not cleared here, so with the default 3 and an error that
        /// stays set, shows repeat at about 2, 4 and 6 s.
        /// </summary>
        IEnumerator OnShowFullScreenAdsRoutine()
        {
            int count = 0;
            while (count < maxTimeRetryIntestitialAds)
            {
                yield return new WaitForSeconds(2);
                count++;
                if (isRetryAllInterstitialAdsError)
                {
                    if (IsSpaceCanShowAds)
                    {
                        if (isCanShowLog)
                            Debug.Log("OnShowFullScreenAdsRoutine->Retry Again:" + count);
                        ShowFullScreenQueue();
                    }
                }
                else
                {
                    break;
                }
            }
        }
        #region Video Reward
        public void AdsVideoRewardQueueError()
        {
            isRetryAllRewardedAdsError = true;
        }
        /// <summary>
        /// Handles the result first, then clears the error flag and stops the timeout routine, so
        /// no TIME_OUT message follows a delivered result.
        /// </summary>
        public void OnFinishRewardVideo(RewardVideoResult state)
        {
            OnVideoRewardResult(state);
            isRetryAllRewardedAdsError = false;
            StopCoroutine("TimeOutVideoReward");
        }

        private void RewardFinishVideoAd()
        {
            if (isCanShowLog)
                Debug.Log("RewardFinishVideoAd->Finish Reward Video: Add bonus in here");
            if (callbackRewardedVideo != null)
            {
                callbackRewardedVideo(typeReward);
            }
        }
        int indexTimeout = 0;
        /// <summary>
        /// Runs maxTimeRetryRewardAds two-second ticks, so the default 2 gives about 4 s, and
        /// retries the show on any tick where an error was flagged. If isClicked is still set
        /// afterwards, no result arrived, so the routine clears the guard, hides loading and
        /// reports TIME_OUT.
        /// </summary>
        IEnumerator TimeOutVideoReward(int countIndex)
        {
            indexTimeout = countIndex;
            int count = 0;
            while (count < maxTimeRetryRewardAds)
            {
                yield return new WaitForSeconds(2);
                count++;
                // A newer request has replaced this one, so the routine leaves without any timeout
                // message.
                if (indexTimeout != countIndex)
                    yield break;
                if (isRetryAllRewardedAdsError)
                {
                    if (isCanShowLog)
                        Debug.Log("TimeOutVideoReward->Retry Again:" + count);
                    ShowVideoRewardQueue();
                }
            }
            if (isCanShowLog)
                Debug.LogWarning("TimeOutVideoReward:" + isClicked);

            if (isClicked)
            {
                isClicked = false;
                if (requestLoadingUIAction != null)
                {
                    requestLoadingUIAction(false);
                }
                if (requestMessageUIAction != null)
                {
                    requestMessageUIAction(RewardVideoResult.TIME_OUT);
                }
            }
        }
        public void ShowVideoRewardQueue()
        {
            ironSourceManager.ShowRewardedVideo();
        }

        /// <summary>
        /// Proceeds only while isAllowShowReward is set. It shows loading and clears the error flag
        /// before asking the manager to show.
        /// </summary>
        void ShowVideoRewardAdsProgress()
        {
            if (isAllowShowReward)
            {
                if (requestLoadingUIAction != null)
                {
                    requestLoadingUIAction(true);
                }
                ResetQueueVideoReward();
                ShowVideoRewardQueue();
            }
        }

        public void ResetQueueVideoReward()
        {
            isRetryAllRewardedAdsError = false;
        }

        /// <summary>
        /// Every result clears the guard and hides loading, so BEGIN_SHOW also frees the way for a
        /// new request. A finished ad fires the reward callback with the stored type. JUST_CLOSE
        /// and BEGIN_SHOW do nothing more, and any other result shows the ERROR message.
        /// </summary>
        void OnVideoRewardResult(RewardVideoResult result)
        {
            isClicked = false;
            if (requestLoadingUIAction != null)
            {
                requestLoadingUIAction(false);
            }
            switch (result)
            {
                case RewardVideoResult.FINISH_REWARD_ADS:
                    RewardFinishVideoAd();
                    break;
                case RewardVideoResult.JUST_CLOSE:
                case RewardVideoResult.BEGIN_SHOW:
                    break;
                default:
                    if (isAllowShowReward)
                    {
                        if (requestLoadingUIAction != null)
                        {
                            requestLoadingUIAction(false);
                        }
                        if (requestMessageUIAction != null)
                        {
                            requestMessageUIAction(RewardVideoResult.ERROR);
                        }
                    }
                    break;
            }
        }
        #endregion


        //log event
        const string INCREMENTAL_INTERSTITIAL_ADS = "AMA_INC_INTERSTITIAL_ADS";
        const string INCREMENTAL_VIDEO_ADS = "AMA_INC_VIDEO_ADS";
        /// <summary>
        /// Keeps the interstitial count in PlayerPrefs so the total persists across sessions. For
        /// example, a stored 4 becomes 5 and is sent as quantity "5".
        /// </summary>
        public void LogIncFullAds()
        {
            var cur = PlayerPrefs.GetInt(INCREMENTAL_INTERSTITIAL_ADS, 0);
            cur += 1;
            PlayerPrefs.SetInt(INCREMENTAL_INTERSTITIAL_ADS, cur);

            Dictionary<string, string> param = new Dictionary<string, string>();
            param["quantity"] = cur.ToString();
            LogEvent("incremental_interstitial_ads", param);
            if (isCanShowLog)
                Debug.Log("LogIncFullAds:" + cur);
        }
        /// <summary>
        /// Uses the same counter scheme as LogIncFullAds, under its own key and event name.
        /// </summary>
        public void LogIncVideoAds()
        {
            var cur = PlayerPrefs.GetInt(INCREMENTAL_VIDEO_ADS, 0);
            cur += 1;
            PlayerPrefs.SetInt(INCREMENTAL_VIDEO_ADS, cur);

            Dictionary<string, string> param = new Dictionary<string, string>();
            param["quantity"] = cur.ToString();
            LogEvent("incremental_rewardedvideo_ads", param);
            if (isCanShowLog)
                Debug.Log("LogIncVideoAds:" + cur);
        }
    }

    /// <summary>
    /// Event record passed to logEventAction; every constructor leaves eventParams non-null.
    /// </summary>
    public class CustomEvent
    {
        public string eventName;
        public Dictionary<string, string> eventParams;
        public CustomEvent(string eventName)
        {
            this.eventName = eventName;
            eventParams = new Dictionary<string, string>();

        }
        public CustomEvent(string eventName, string key, string value)
        {
            this.eventName = eventName;
            eventParams = new Dictionary<string, string>();
            eventParams[key] = value;

        }
        /// <summary>
        /// Keeps the caller's dictionary reference rather than a copy, so later changes by the
        /// caller show in the event. A null dictionary becomes an empty one.
        /// </summary>
        public CustomEvent(string eventName, Dictionary<string, string> eventParams)
        {
            this.eventName = eventName;
            this.eventParams = eventParams;
            if (this.eventParams == null)
                this.eventParams = new Dictionary<string, string>();
        }
    }
    /// <summary>
    /// Same shape as CustomEvent, with integer parameter values.
    /// </summary>
    public class CustomEventInt
    {
        public string eventName;
        public Dictionary<string, int> eventParams;
        public CustomEventInt(string eventName)
        {
            this.eventName = eventName;
            eventParams = new Dictionary<string, int>();

        }
        public CustomEventInt(string eventName, string key, int value)
        {
            this.eventName = eventName;
            eventParams = new Dictionary<string, int>();
            eventParams[key] = value;

        }
        public CustomEventInt(string eventName, Dictionary<string, int> eventParams)
        {
            this.eventName = eventName;
            this.eventParams = eventParams;
            if (this.eventParams == null)
                this.eventParams = new Dictionary<string, int>();
        }
    }
}
