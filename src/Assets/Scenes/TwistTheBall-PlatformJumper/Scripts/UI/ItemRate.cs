/*
 * The rate button plays the click sound and then opens the store link for Android or iOS. Only
 * Android logs an analytics event, and other platforms open nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuaroNor.UI
{
    public class ItemRate : MonoBehaviour
    {
        public void onClickButtonRate()
        {
            SoundManager.playDefaultSoundOnClick();

            if (Application.platform == RuntimePlatform.Android)
            {
                RubyAnalytics.logEventAction("rate_popup", "rate");
                Application.OpenURL(Constant.ANDROIDURL);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Application.OpenURL(Constant.iOSURL);
            }
        }
    }
}
