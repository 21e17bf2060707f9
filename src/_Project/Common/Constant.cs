/// <summary>
/// Holds compile-time string constants for store pages and two key names. ANDROIDURL is built from
/// ANDROID_APP_ID and LINK_SHARE equals ANDROIDURL, so changing the id changes both.
/// </summary>
public class Constant
{
    public const string ANDROID_APP_ID = "com.quaronor.twisttheball";
    public const string ANDROIDURL = "https://play.google.com/store/apps/details?id=" + ANDROID_APP_ID;
    public const string iOSURL = "https://apps.apple.com/app/twist-the-ball-platform-jumper/id1000000000";
    public const string LINK_SHARE = ANDROIDURL;

    public const string KEY_CONFIRM_SIGN_IN_GAME_SERVICE = "confirm_sign_in_game_service";
    public const string KEY_LAST_TIME_SHOW_CHARTBOOST = "last_time_show_chartboost";
}
