/*
 * Grants a fixed reward of 5 diamonds for watching a rewarded video, then plays the collect effect
 * on whichever screen is open, preferring the diamond store dialog over the free shop. In the
 * Windows editor the reward is given at once, without an ad.
 */
using Evvezo.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace QuaroNor.UI
{
    public class ItemGetDiamondFree : MonoBehaviour
    {
        public Text value;
        private int diamondReward = 5;

        // Use this for initialization
        void Start()
        {
            // With the default reward the label reads "X5".
            value.text = "X" + diamondReward;
        }
        
        public void onClickButtonGetDiamondFree()
        {
            SoundManager.playDefaultSoundOnClick();
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                //for test in editor 
                Diamond.updateUserDiamond(diamondReward);
                // The dialog takes precedence when both screens are loaded.
                if (FindObjectOfType<DialogDiamondStoreScript>() != null)
                {
                    FindObjectOfType<DialogDiamondStoreScript>().runEffectCollectingDiamond(0);
                }
                else if (FindObjectOfType<FreeShop>() != null)
                {
                    FindObjectOfType<FreeShop>().runEffectCollectingDiamond();
                }
            }
            else
            {
                RubyAnalytics.logEventCount("diamond_get_free");
                // Diamonds are added only in the video's completion callback, while the event is
                // logged on every click, even when no video is shown.
                if (AdsManager.checkRewardVideoIncludeErrorDialog())
                {
                    FindObjectOfType<AdsManager>().ShowRewardedVideo((t) =>
                    {
                        Diamond.updateUserDiamond(diamondReward);
                        if (FindObjectOfType<DialogDiamondStoreScript>() != null)
                        {
                            FindObjectOfType<DialogDiamondStoreScript>().runEffectCollectingDiamond(
                                0);
                        }
                        else if (FindObjectOfType<FreeShop>() != null)
                        {
                            FindObjectOfType<FreeShop>().runEffectCollectingDiamond();
                        }
                    });
                }
            }
        }
    }
}
