/*
 * Demo panel that drives the ads service and shows what it reports back. Its buttons call the show
 * methods on the AdsService singleton. While the panel is enabled, it subscribes to the service's
 * static loading, message and reward actions, so the service can toggle the loading and message
 * tabs and report rewards here. Each frame it also shows the seconds left before an interstitial
 * may show again.
 */
using UnityEngine;
using UnityEngine.UI;
using Evvezo.Utils;


public class AdsSampleUI : MonoBehaviour
{
    [SerializeField] GameObject loadingTab;
    [SerializeField] GameObject messageTab;
    [SerializeField] Text txtDiamondReward;
    [SerializeField] Text txtCappingTime;
    [SerializeField] Text txtInfo;
    int diamond;
    void Start()
    {

    }
    /// <summary>
    /// The remaining capping time goes negative once the wait has passed, for example capping 60
    /// with 75 s since the last show gives -15. It is clamped to 0 and truncated to whole seconds
    /// for display.
    /// </summary>
    private void Update()
    {
        var time = AdsService.Instance.GetTimeCappingRemain();
        if (time < 0)
            time = 0;
        txtCappingTime.text = ((int)time).ToString();
    }
    void OnEnable()
    {
        AdsService.requestLoadingUIAction += ShowLoading;
        AdsService.requestMessageUIAction += ShowMessage;
        AdsService.callbackRewardedVideo += OnCallbackVideoReward;
    }
    /// <summary>
    /// Unsubscribing mirrors OnEnable, so a disabled or destroyed panel stops receiving the
    /// service's static callbacks.
    /// </summary>
    public void OnDisable()
    {
        AdsService.requestLoadingUIAction -= ShowLoading;
        AdsService.requestMessageUIAction -= ShowMessage;
        AdsService.callbackRewardedVideo -= OnCallbackVideoReward;

    }
    public void ShowInterstitialAds()
    {
        AdsService.Instance.ShowInterstitialAds();
    }
    public void ShowRewardedVideoAds()
    {
        AdsService.Instance.ShowRewardedVideoAds();
    }
    /// <summary>
    /// Only the Ruby type is handled and other types are ignored. Each Ruby reward adds 10 to a
    /// counter kept for this component's lifetime, so three rewards show 30.
    /// </summary>
    private void OnCallbackVideoReward(TypeReward type)
    {
        switch (type)
        {
            case TypeReward.Ruby:

                diamond += 10;
                txtDiamondReward.text = diamond.ToString();
                break;
        }
    }
    /// <summary>
    /// Showing loading hides the message tab first, while hiding loading leaves the message tab as
    /// it is.
    /// </summary>
    public void ShowLoading(bool isShow)
    {
        if (isShow)
            messageTab.SetActive(false);
        loadingTab.SetActive(isShow);
    }
    /// <summary>
    /// Showing a message always hides loading, and any result without its own case falls back to
    /// the -4 text.
    /// </summary>
    public void ShowMessage(RewardVideoResult type)
    {
        loadingTab.SetActive(false);
        messageTab.SetActive(true);
        switch (type)
        {
            case RewardVideoResult.SKIP_EDITOR:
                txtInfo.text = "Error -1,Can not run on Editor";
                break;
            case RewardVideoResult.TIME_OUT:
                txtInfo.text = "Error -2,Request Ads Time out";
                break;
            case RewardVideoResult.ERROR:
                txtInfo.text = "Error -3,Request Ads Error";
                break;
            default:
                txtInfo.text = "Error -4,Request Ads Error";
                break;
        }
    }
    public void HideMessage()
    {
        loadingTab.SetActive(false);
        messageTab.SetActive(false);
    }
}
