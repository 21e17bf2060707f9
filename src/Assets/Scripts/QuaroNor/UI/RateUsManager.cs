/*
 * Decides when to ask the player to rate the game, and runs the prompt through one or two dialogs.
 * The shared instance from getInstance keeps an in-memory counter and a time threshold. Callers
 * bump the counter with increCounter, check needShowRateDialog, then call showRate or show, which
 * resets the counter and moves the threshold. Two PlayerPrefs flags last across sessions: one
 * skips the like-us question after a yes, and the other stops all prompts.
 */
using Lean.Localization;
using QuaroNor;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuaroNor.UI
{
    public class RateUsManager : Popup
    {
        /// <summary>
        /// PlayerPrefs key read as 1 when absent; once 0 is stored, needShowRateDialog returns
        /// false for good.
        /// </summary>
        public string NEED_SHOW_RATE_DIALOG = "NEED_SHOW_RATE_DIALOG";

        private float nextTimeShow;

        private int counter;

        private static int COUNTER_LIMIT = 5;

        private static float TIME_TO_SHOW_DEFAUTL = 120f;

        private static RateUsManager instance;

        public string NEED_SHOW_YES_NO_DIALOG = "NEED_SHOW_YES_NO_DIALOG";

        public RateUsManager()
        {
        }

        /// <summary>
        /// Lazily creates the shared instance and starts its threshold at 120 seconds of real time.
        /// </summary>
        public static RateUsManager getInstance()
        {
            if (instance == null)
            {
                instance = new RateUsManager();
                instance.nextTimeShow = TIME_TO_SHOW_DEFAUTL;
            }
            return instance;
        }

        public void showRate(RateUsManager.OnDone onDone)
        {
            int needShowYesNoDialog = PlayerPrefs.GetInt(NEED_SHOW_YES_NO_DIALOG, 1);
            if (needShowYesNoDialog == 1)
            {
                showDialogAsk(onDone);
            }
            else
            {
                showRateDialog(onDone);
            }
            // The threshold grows from its old value, not from now: a prompt shown at 300 s moves
            // it from 120 to 240, already past, so only the counter gates the next one.
            nextTimeShow += TIME_TO_SHOW_DEFAUTL;
            counter = 0;
        }

        public void increCounter()
        {
            counter++;
        }

        public bool needShowRateDialog()
        {
            int needShowRate = PlayerPrefs.GetInt(NEED_SHOW_RATE_DIALOG, 1);
            if (needShowRate == 0)
            {
                return false;
            }
            // Needs five or more increments and real time past the threshold; six increments at
            // 121 s with the default threshold gives true.
            if (counter < COUNTER_LIMIT || Time.realtimeSinceStartup <= nextTimeShow)
            {
                return false;
            }
            return true;
        }

        private void showDialogAsk(RateUsManager.OnDone onDone)
        {
            Debug.Log("showDialogAsk");
            DialogUtil.showDialog2Buttons(LeanLocalization.GetTranslationText("do_you_like_us", null), string.Empty, LeanLocalization.GetTranslationText("no", null), LeanLocalization.GetTranslationText("yes", null)).setOnButton1Click(() => {
				RubyAnalytics.logEventAction("rate_first_ask", "no");
                PlayerPrefs.SetInt(NEED_SHOW_RATE_DIALOG, 0);
                onDone();
            }).setOnButton2Click(() => {
                RubyAnalytics.logEventAction("rate_first_ask", "yes");
                // On yes, onDone is handed to the rate dialog instead of being called here, so it
                // runs once, when that dialog's button is pressed.
                showRateDialog(onDone);
                PlayerPrefs.SetInt(NEED_SHOW_YES_NO_DIALOG, 0);
            });
        }

        private void showRateDialog(RateUsManager.OnDone onDone)
        {
            Debug.Log("showRateDialog");
            DialogUtil.showDialog3Buttons(LeanLocalization.GetTranslationText("rate_us_title", null), LeanLocalization.GetTranslationText("rate_us_des", null), LeanLocalization.GetTranslationText("remind_late", null), LeanLocalization.GetTranslationText("rate_now", null), LeanLocalization.GetTranslationText("no_thanks", null)).setOnButton1Click(() => {
				// Remind later leaves both flags alone, so the prompt can return once counter and
				// threshold allow it.
				RubyAnalytics.logEventAction("rate_popup", "later");
                onDone();
            }).setOnButton2Click(() => {
                // Only Android and iPhone open a store page, and only the Android branch logs the
                // rate action; elsewhere the button just disables further prompts.
                if (UnityEngine.Application.platform == RuntimePlatform.Android)
                {
					RubyAnalytics.logEventAction("rate_popup", "rate");
                    Application.OpenURL(Constant.ANDROIDURL);
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    Application.OpenURL(Constant.iOSURL);
                }
                PlayerPrefs.SetInt(NEED_SHOW_RATE_DIALOG, 0);
                onDone();
            }).setOnButton3Click(() => {
                RubyAnalytics.logEventAction("rate_popup", "no_rate");
                PlayerPrefs.SetInt(NEED_SHOW_RATE_DIALOG, 0);
                onDone();
            });
        }

        /// <summary>
        /// Adapts a UnityAction to OnDone so UI code goes through the same flow as showRate.
        /// </summary>
        public void show(UnityEngine.Events.UnityAction onDismiss)
        {
            this.showRate(() => {
                onDismiss();
            });
        }

        public delegate void OnDone();
    }
}
