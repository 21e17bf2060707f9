namespace Evvezo.Utils
{
    /// <summary>
    /// IronSourceAdsManager reports only FINISH_REWARD_ADS or JUST_CLOSE from these.
    /// </summary>
    public enum RewardVideoResult
    {
        SKIP_EDITOR,
        TIME_OUT,
        ERROR,
        FINISH_REWARD_ADS,
        JUST_CLOSE,
        BEGIN_SHOW
    }
}
