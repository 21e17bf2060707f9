/*
 * Builds and animates the achievement list screen, which is loaded over the song list and unloaded
 * on exit. Start instantiates one row per entry in AchievementHelper.achievementItemData, measures
 * row height and the list's resting position, then plays the entry animation. Scrolling effects
 * and the top-item index are computed from that stored position. Signing in to the cloud service
 * unlocks on the service any achievement whose local level has already reached its maximum.
 * Leaving, by button or back press, runs the exit animation, and only its callback wakes the
 * Songbook and unloads this scene.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace QuaroNor.UI
{
    public class AchievementScene : MonoBehaviour, BackPressListener
    {
        public GameObject itemPrefab;
        public GameObject itemConnectGpgs;
        public Transform verticleGroup;
        public Transform buttonBack;
        public Transform transformTotalDiamonds;
        public CanvasGroup fadingGroup;
        public Image touchBlocker;
        public Image topGradient;
        /// <summary>
        /// Resting local y of the list, captured in Start; scroll offsets are measured from it.
        /// </summary>
        float zeroRef;
        /// <summary>
        /// Height of one row plus the layout spacing, e.g. 100 + 10 = 110, the step used to turn a
        /// scroll offset into a row index.
        /// </summary>
        float itemHeightNPadding;
        int numItemsPerScreen;
        /// <summary>
        /// Rows must exist before the measurements and the entry animation below, because the
        /// animation walks verticleGroup's children.
        /// </summary>
        void Start()
        {
            setupListAchievement();
            if (CloudOnce.Cloud.IsSignedIn)
            {
                hideConnectItem();
            }
            originVerticleGroupPosY = verticleGroup.localPosition.y;
            verticleGroup.GetComponent<CanvasGroup>().alpha = 1;
            zeroRef = verticleGroup.localPosition.y;
            itemHeightNPadding = itemPrefab.GetComponent<RectTransform>().sizeDelta.y + verticleGroup.GetComponent<VerticalLayoutGroup>().spacing;
            // GetComponentInParent checks the object itself first, so this is the group's own rect
            // height; 1000 / 110 truncates to 9, plus 2 for partly visible rows, gives 11.
            numItemsPerScreen = (int)(verticleGroup.GetComponentInParent<RectTransform>().rect.size.y / itemHeightNPadding) + 2;
            startAppearanceEffect();
        }

        void startAppearanceEffect()
        {
            // From(true) treats -300 as an offset: the button starts 300 units left of where it
            // sits and slides back, and the fade likewise runs from 0 up to the group's current
            // alpha.
            buttonBack.DOLocalMoveX(-300, 0.3f).From(true);
            fadingGroup.DOFade(0, 0.3f).From();
            for (int i = 0; i < verticleGroup.childCount; i++)
            {
                RectTransform cell = verticleGroup.GetChild(i).GetComponent<RectTransform>();
                // Each row grows from zero width to its laid-out width, starting 0.1 s after the
                // row before it.
                cell.DOSizeDelta(new Vector2(0, cell.sizeDelta.y), 0.5f).SetDelay((i - 1) * 0.1f).From().SetEase(Ease.OutQuad);
            }
        }

        void startDisappearanceEffect(TweenCallback onComplete = null)
        {
            // Blocks taps and stops scroll inertia, so nothing can be pressed or moved while the
            // screen leaves.
            touchBlocker.raycastTarget = true;
            verticleGroup.parent.GetComponent<ScrollRect>().StopMovement();
            buttonBack.DOLocalMoveX(-300, 0.3f).SetRelative(true);
            transformTotalDiamonds.DOLocalMoveX(300, 0.3f).SetRelative();
            fadingGroup.DOFade(0, 0.3f);
            topGradient.DOFade(0, 0.3f);
            // Only the 0.2 s list fade drives the callback, so onComplete fires while the 0.3 s
            // button, counter and gradient tweens are still running.
            verticleGroup.GetComponent<CanvasGroup>().DOFade(0, 0.2f).SetEase(Ease.OutQuad)
                .OnComplete(() =>
                {
                    if (onComplete != null) onComplete();
                });
        }
        /// <summary>
        /// Truncates the scroll offset to whole rows: an offset of 250 with a 110 step gives 2, and
        /// offsets below zero return 0.
        /// </summary>
        public int calculateTopItemIndex()
        {
            float position = verticleGroup.localPosition.y - zeroRef;
            int index = (int)(position / (itemHeightNPadding));
            return Mathf.Max(0, index);
        }

        float originVerticleGroupPosY;
        public void onScrollListener(Vector2 position)
        {
            // The scroll vector is ignored; the top gradient fades in with the list offset: 0 at
            // rest, 0.5 at 125 units, fully opaque from 250.
            float alpha = Mathf.Clamp01((verticleGroup.localPosition.y - originVerticleGroupPosY) / 250);
            topGradient.color = QuaroNor.Utils.setAlpha(Color.white, alpha);
        }

        /// <summary>
        /// True only when not signed in and the stored flag is 1; a missing key counts as 1.
        /// </summary>
        bool needShowConfirmSignGameService()
        {
            if (CloudOnce.Cloud.IsSignedIn)
                return false;
            int value = PlayerPrefs.GetInt(Constant.KEY_CONFIRM_SIGN_IN_GAME_SERVICE, 1);
            return value == 1;
        }

        public void signInGameService()
        {
            SoundManager.playDefaultSoundOnClick();
            Debug.Log("xxx signInGameService");
            // A failed sign-in changes nothing, so the connect row stays visible.
            CloudOnce.Cloud.SignIn(true, success =>
            {
                Debug.Log("xxx signInGameService 2");
                if (success)
                {
                    Debug.Log("xxx signInGameService 3");
                    foreach (AchievementItemData itemData in AchievementHelper.achievementItemData)
                    {
                        // Achievements earned offline are pushed here: any entry not yet unlocked
                        // on the service whose local level has reached maxLevel is unlocked now.
                        if (!itemData.achievement.IsUnlocked)
                        {
                        int localLevel = itemData.achievement.getLocalLevel();

                            if (localLevel >= itemData.maxLevel)
                            {
                                itemData.achievement.Unlock();
                            }

                        }
                    }

                    hideConnectItem();
                }
            });
        }

        /// <summary>
        /// Flies a copy of the row's diamond icon to the total-diamond counter in about 1 s: 0.2 s
        /// growing to scale 5 while moving to this object's first child, a 0.2 s pause, 0.4 s to
        /// the counter while settling to scale 1.5, then 0.2 s shrinking and fading.
        /// </summary>
        public void runEffectCollectingDiamond(AchievementItem achievementItem)
        {
            FindObjectOfType<SoundManager>().playClaimRewardSound();
            Transform rewardIconTransform = achievementItem.iconDiamondReward.transform;
            Transform totalTransform = FindObjectOfType<DiamondUIDirector>().transform.Find("Icon");
            // The counter's position is converted into the icon's parent space so the clone,
            // parented there, can use local moves.
            Vector3 localPos = rewardIconTransform.parent.InverseTransformPoint(totalTransform.position);
            GameObject diamondClone = Instantiate(rewardIconTransform.gameObject, rewardIconTransform.parent, true);
            // A nested canvas with its own sorting order lets the clone draw above neighbouring
            // rows and panels.
            Canvas iconCanvas = diamondClone.AddComponent<Canvas>();
            iconCanvas.overrideSorting = true;
            iconCanvas.sortingOrder = 5;
            Vector3 middlePos = rewardIconTransform.parent.InverseTransformPoint(transform.GetChild(0).position);
            diamondClone.transform.DOScale(5, 0.2f);
            diamondClone.transform.DOLocalMove(middlePos, 0.2f).OnComplete(
                () =>
                {
                    // X moves linearly while Y uses the default ease, which bends the flight into
                    // a curve.
                    diamondClone.transform.DOLocalMoveX(localPos.x, 0.4f).SetDelay(0.2f).SetEase(Ease.Linear);
                    diamondClone.transform.DOLocalMoveY(localPos.y, 0.4f).SetDelay(0.2f);
                    diamondClone.transform.DOScale(1.5f, 0.4f).SetDelay(0.2f).OnComplete(
                        () =>
                        {
                            diamondClone.transform.DOScale(0.3f, 0.2f);
                            FindObjectOfType<SoundManager>().playGemsSound();
                            diamondClone.transform.GetComponent<Image>().DOFade(0, 0.2f).OnComplete(
                                () =>
                                {
                                    // The row and the diamond displays refresh only after the
                                    // clone has landed, so the total changes when the icon
                                    // arrives.
                                    achievementItem.updateUI();
                                    DiamondUIDirector.updateAllObjects();
                                    Destroy(diamondClone);
                                });
                        });
                });
        }

        void hideConnectItem()
        {
            itemConnectGpgs.SetActive(false);
        }

        void setupListAchievement()
        {
            foreach (AchievementItemData data in AchievementHelper.achievementItemData)
            {
                // SetParent keeps world scale by default, so local scale is reset to 1 afterwards;
                // rows follow the order of achievementItemData.
                Transform item = Instantiate(itemPrefab).transform;
                item.SetParent(verticleGroup);
                item.localScale = Vector3.one;
                item.GetComponent<AchievementItem>().setData(data);
            }
        }

        public void goback()
        {
            SoundManager.playDefaultSoundOnClick();
            // The scene is unloaded only after the exit animation, so its tweens finish on live
            // objects.
            startDisappearanceEffect(() =>
            {
                FindObjectOfType<Songbook>().startAppearanceEffect(null);
                SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/Achievement");
            });
        }
        public bool onBackPress()
        {
            goback();
            return true;
        }

        /// <summary>
        /// Registers on every enable; removal happens only when the object is destroyed.
        /// </summary>
        void OnEnable()
        {
            BackPressHandler.addListener(this);
        }
        void OnDestroy()
        {
            BackPressHandler.removeListener(this);
        }
    }
}
