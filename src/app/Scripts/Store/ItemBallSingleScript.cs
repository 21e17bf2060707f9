/*
 * Drives one ball tile in the shop grid. setData stores a BallData, and updateUI chooses which of
 * the Select, Get Free, Buy and Try buttons show, along with the price, preview icon and the
 * highlight on the current ball. The click handlers grant the ball through a rewarded video or
 * diamonds, make it current, or send the player into a trial run. Selecting one ball changes the
 * label and light of the previously current tile, so selection refreshes every tile through the
 * static updateAllObjects.
 */
using DG.Tweening;
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using QuaroNor.EasterEgg;
using Evvezo.Utils;

namespace QuaroNor.UI
{
    public class ItemBallSingleScript : MonoBehaviour
    {
        public Text ballName;

        public GameObject btnTry;
        public GameObject btnBuy;
        public GameObject btnSelect;
        public GameObject btnGetFree;
        public Image icon;

        /// <summary>
        /// Set by setData; updateUI and every click handler read it, so setData must be called
        /// first.
        /// </summary>
        private BallData ballData;

        public void setData(BallData data)
        {
            this.ballData = data;
            updateUI();
        }

        private void updateUI()
        {
            ballName.text = ballData.ballName;
            // Example: an active ball shows only Select; an inactive one costing 0 shows only Get
            // Free; an inactive one costing 50 shows Buy and Try, with "50" on the Buy label.
            if (ballData.isActive)
            {
                btnSelect.SetActive(true);
                btnGetFree.SetActive(false);
                btnBuy.SetActive(false);
                btnTry.SetActive(false);
            }
            else
            {
                btnSelect.SetActive(false);
                btnGetFree.SetActive(ballData.diamondSpent == 0);
                if (ballData.diamondSpent == 0)
                {
                    btnBuy.SetActive(false);
                    btnTry.SetActive(false);
                }
                else
                {
                    btnBuy.SetActive(true);
                    btnTry.SetActive(true);
                }
            }

            btnBuy.GetComponentInChildren<Text>().text = ballData.diamondSpent.ToString();
            // The icon sprite is loaded by iconName from the balls/preview path in Resources.
            icon.sprite = Resources.Load<Sprite>("balls/preview/" + ballData.iconName);

            // The current ball's Select button shows the localized "current" text and is disabled,
            // and only this tile carries the light effect.
            if (ballData.id == BallHelper.getCurrentBallId())
            {
                btnSelect.GetComponentInChildren<Text>().text = LeanLocalization.GetTranslationText("current");
                btnSelect.GetComponent<Button>().interactable = false;
                decorateLightEffect();
            }
            else
            {
                btnSelect.GetComponentInChildren<Text>().text = LeanLocalization.GetTranslationText("select");
                btnSelect.GetComponent<Button>().interactable = true;
                removeLightEffect();
            }
        }

        private void decorateLightEffect()
        {
            // The effect lives under the tile's first child under the name "LightRotate"; looking
            // it up by name keeps repeated updateUI calls from stacking copies.
            var effectEmit = transform.GetChild(0).Find("LightRotate");
            if (effectEmit == null)
            {
                effectEmit = Instantiate<GameObject>(Resources.Load("LightEmit") as GameObject).transform;
                effectEmit.name = "LightRotate";
                effectEmit.SetParent(transform.GetChild(0));
                // Sibling index 1 draws it after the first sibling and under any later ones; the
                // full anchors and zero offsets stretch it over the parent.
                effectEmit.SetSiblingIndex(1);
                effectEmit.localScale = Vector3.one;
                RectTransform rect = effectEmit.GetComponent<RectTransform>();
                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.one;
                rect.offsetMin = Vector2.zero;
                rect.offsetMax = Vector2.zero;
            }
        }

        internal void removeLightEffect()
        {
            var effectEmit = transform.GetChild(0).Find("LightRotate");
            if (effectEmit != null)
            {
                Destroy(effectEmit.gameObject);
            }
        }

        public void onClickButtonGetFree()
        {
            SoundManager.playDefaultSoundOnClick();
            // In the Windows editor the ball is granted directly, without an ad.
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                BallHelper.setActive(ballData);
                updateUI();
            }
            else
            {
                if (FindObjectOfType<AdsManager>() != null)
                {
                    // The ball is granted only in the completion callback of the rewarded video,
                    // which then refreshes this tile.
                    if (AdsManager.checkRewardVideoIncludeErrorDialog())
                    {
                        FindObjectOfType<AdsManager>().ShowRewardedVideo((t) =>
                        {
                            FindObjectOfType<SoundManager>().playPurchaseSuccessSound();
                            BallHelper.setActive(ballData);
                            updateUI();
                        });
                    }
                }
            }
        }

        public void onClickButtonBuy()
        {
            // Diamonds are taken only when the balance covers the price; otherwise the diamond
            // store opens.
            if (User.main.diamonds >= ballData.diamondSpent)
            {
                FindObjectOfType<SoundManager>().playPurchaseSuccessSound();
                Diamond.updateUserDiamond(-ballData.diamondSpent);
                BallHelper.setActive(ballData);
                FindObjectOfType<QuaroNor.UI.DiamondUIDirector>().updateUI();
                updateUI();
                RubyAnalytics.logEventAction("ball_purchase", "ball_name", ballData.ballName);
                // The purchase counter feeds achievement progress only up to 10, the largest
                // target.
                int numBallPurchased = PlayerPrefs.GetInt("num_ball_purchased", 0) + 1;
                PlayerPrefs.SetInt("num_ball_purchased", numBallPurchased);
                if (numBallPurchased <= 10)
                {
                    System.Collections.Generic.Dictionary<string, int> dic =
                        new System.Collections.Generic.Dictionary<string, int>();
                    // Only achievements still below their target are sent, each with the running
                    // total. Example: on the fourth purchase, with the two-ball achievement
                    // already at level 2, the dictionary gets unlock_ball_5 and unlock_ball_10,
                    // both set to 4.
                    if (CloudOnce.Achievements.unlock_2_balls_in_total.getLocalLevel() < 2)
                    {
                        dic.Add("unlock_ball_2", numBallPurchased);
                    }

                    if (CloudOnce.Achievements.unlock_5_balls_in_total.getLocalLevel() < 5)
                    {
                        dic.Add("unlock_ball_5", numBallPurchased);
                    }

                    if (CloudOnce.Achievements.unlock_10_balls_in_total.getLocalLevel() < 10)
                    {
                        dic.Add("unlock_ball_10", numBallPurchased);
                    }

                    AchievementHelper.increaseAchievementProgress(dic);
                }
            }
            else
            {
                // Opens the diamond store additively unless one is already loaded, flagging that
                // it opened for lack of diamonds.
                if (FindObjectOfType<DialogDiamondStoreScript>() == null)
                {
                    RubyAnalytics.logEventActionLabel("diamond_shop_open", "location", "shop", "item", "ball");
                    SoundManager.playDefaultSoundOnClick();
                    SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DiamondStore", LoadSceneMode.Additive);
                    DialogDiamondStoreScript.openOnContinue = false;
                    DialogDiamondStoreScript.openWhenNotEnought = true;
                }
            }
        }

        public void onClickButtonSelect()
        {
            FindObjectOfType<SoundManager>().playSoundEquip();
            btnSelect.GetComponentInChildren<Text>().text = LeanLocalization.GetTranslationText("current");
            BallHelper.setCurrentBallId(ballData.id);
            // Refreshes all tiles so the previously current ball loses its "current" label and
            // light.
            updateAllObjects();
            RubyAnalytics.logEventAction("ball_select", "ball_name", ballData.ballName);
        }

        public void onClickButtonTry()
        {
            // Trial runs start only from outside a game, when no GameManager exists; the static
            // fields tell the game which ball to test and hand the ball to DialogConfirmBuy.
            if (FindObjectOfType<GameManager>() == null)
            {
                SoundManager.playDefaultSoundOnClick();
                GameManager.testBall = true;
                GameManager.testBallID = ballData.id;
                DialogConfirmBuy.ballData = ballData;
                // Whichever shop is present plays its exit effect first, and the game scene loads
                // only when that effect finishes.
                if (FindObjectOfType<ShopScript>() != null)
                {
                    FindObjectOfType<ShopScript>().startDisappearanceEffect(() =>
                    {
                        SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/PlatformJumper",
                            LoadSceneMode.Additive);
                    });
                }
                else if(FindObjectOfType<FreeShop>() != null)
                {
                    FindObjectOfType<FreeShop>().startDisappearanceEffect(() =>
                    {
                        SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/PlatformJumper",
                            LoadSceneMode.Additive);
                        FindObjectOfType<FreeShop>().setDisappeared();
                    });
                }
            }
        }

        //update UI for all scrollview items
        public static void updateAllObjects()
        {
            // Finds active tiles in every loaded scene, so the ball and egg grids both refresh.
            foreach (ItemBallSingleScript item in FindObjectsOfType<ItemBallSingleScript>())
            {
                item.updateUI();
            }
        }
    }
}
