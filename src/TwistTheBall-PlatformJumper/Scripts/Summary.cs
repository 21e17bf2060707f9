/*
 * Runs the result screen shown after a song ends, in one of two states: a timed offer to continue
 * from a checkpoint (paid with diamonds or a rewarded video), or the results view with score,
 * stars and diamond rewards. Start measures the bottom background and decides the state; the
 * background expansion tween then shows that state when it finishes. Declining or letting the
 * countdown run out switches to the results state, which runs doGameOverJob and then an animation
 * chain specific to normal or endless mode. The flags locked, currentState, isNewScore, isNewStar,
 * bonusDiamonds and currentRewardDiamond link these steps. Every exit goes through onGoOut, which
 * animates the panels away before running the continue, restart or home callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evvezo.Utils;
using DG.Tweening;
using Firebase.Analytics;
using Lean.Localization;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuaroNor.TwistTheBall
{
    /// <summary>
    /// Unity component for the result screen; it registers itself with BackPressHandler while
    /// enabled, and its onBackPress answer is false.
    /// </summary>
    public class Summary : MonoBehaviorHelper, BackPressListener 
    {
        public Transform root;
        public Text songTitle;
        public Text encourageText;
        public Transform starGroup;
        public Text score;
        public Text textCompletion;
        public Text continueGuide;
        public GameObject encourageTextRef;
        public GameObject suggestionText;
        public Image completionProgress;
        public Image continueProgress;
        public Transform btnContinue;
        public Transform buttonHome;
        public Text labelContinue;
        public GameObject bannerNewScore;
        public GameObject bannerNewStar;
        public GameObject nomalModeUi;
        public EndlessModeUi endlessModeUi;

        public Transform transformTotalStars;
        public Transform transformTotalDiamonds;
        public Transform transformDiamondReward;

        public GameObject prefabIconDiamond;
        public GameObject prefabIconRestart;
        public GameObject prefabIconStar;

        public GameObject uiState1;
        public GameObject uiState2;
        public GameObject btnContinueAds;
        public GameObject btnContinueDiamond;
        public GameObject btnNoThanks;

        public GameObject circleProgressBar;
        public GameObject bottomBackgrounds;
        public GameObject bottomLineRef;
        public GameObject bottomLine;
        public GameObject scoreGroup;
        public GameObject avatarGroup;
        public GameObject diamondGroup;

        private bool canShowRewardVideo;
        public int TIME_FREE_CONTINUE = 2;
        private bool canContinue = true;
        private bool stopContinueAnim=false;
        /// <summary>
        /// Running total shown as "+N" on the diamond reward label; only rewardDiamonds adds to it,
        /// and setupBestScoreNomalMode checks it is above zero before starting the flying-diamond
        /// effect.
        /// </summary>
        private int currentRewardDiamond;
        /// <summary>
        /// Set in doGameOverJob, so it is still false during the continue offer and during the
        /// first calculateBonus call in setupSecondSate.
        /// </summary>
        private bool isNewScore;
        /// <summary>
        /// Set by calculateBonus when this run's star count beats the saved best for the song; it
        /// stays true after applyBonus saves the new best.
        /// </summary>
        private bool isNewStar;
        private int collectedStars;

        private SongData songData;
        private bool didEnterScene;
        /// <summary>
        /// Blocks a second restart tap in onContinueClick and stops runEffectDiamondFlying once a
        /// restart has begun; onContinueCountDownFinished clears it.
        /// </summary>
        private bool hitContinueButton = false;
        /// <summary>
        /// Off-screen X positions for the first child of the avatar and diamond groups, filled in
        /// by setupAppearanceValues before any slide tween reads them.
        /// </summary>
        private float avatarGroupPosXOut;
        private float diamondGroupPosXOut;

        void Awake() 
        {
            // Records this scene name in the shared GameSystem field.
            GameSystem.lastScene = "Summary";

            // These are format strings: getEncourageString puts a percent or a score gap into the
            // {0} slot of three of them, and uses the more-star text as it is.
            encourageTextNewRecord = LeanLocalization.GetTranslationText("encourageTextNewRecord");
            encourageTextNewCheckPoint = LeanLocalization.GetTranslationText("encourageTextNewCheckPoint");
            encourageTextComplete = LeanLocalization.GetTranslationText("encourageTextComplete");
            encourageTextMoreStar = LeanLocalization.GetTranslationText("encourageTextMoreStar");
        }
        
        void Log(object message)
        {
            Debug.Log("Result Scene:" + message);
        }

        void Start() 
        {
            // Cached because doGameOverJob, the bonus code and the analytics calls all need the
            // song's file and title.
            songData = GameManager.songData;
            score.gameObject.SetActive(false);
            songTitle.text = GameManager.songData.title;
            songTitle.gameObject.SetActive(false);

            // Starts the background invisible so the fade in expandBottomBackgrounds is what
            // reveals it.
            bottomBackgrounds.GetComponent<CanvasGroup>().alpha = 0;
            locked = false;
            // The full background height runs from the top edge of bottomLineRef down to the
            // bottom edge of bottomLine, each edge being local Y plus the rect bound. For example,
            // a reference at y 300 with yMax 5 and a line at y -400 with yMin -5 give 305 - (-405)
            // = 710.
            float heightHigh = bottomLineRef.transform.localPosition.y + bottomLineRef.GetComponent<RectTransform>().rect.yMax;
            float heightLow = bottomLine.transform.localPosition.y + bottomLine.GetComponent<RectTransform>().rect.yMin;
            orginalBgSize = heightHigh - heightLow;

            // encourage
            if (gameManager.getCheckpoint() == 3)
            {
                // A checkpoint count of 3 is the top value checked anywhere in this class, and at
                // that count there is no encouragement message to show.
                encourageText.gameObject.SetActive(false);
            }

            // needShowFirstState also sets showFirstStatePending, which the background tween
            // callback reads later to pick which state to show.
            if (needShowFirstState())
            {
                setupFirstState();
            }
            else
            {
                setupSecondSate();
            }

            // Must come before startAppearanceEffect, because it computes the off-screen positions
            // that the slide-in starts from and hides the groups.
            setupAppearanceValues();
            startAppearanceEffect();

            GradientController.instance.setColorOutGame(1);
        }

        void setupAppearanceValues()
        {
            // The avatar group waits one full expanded width to the left and the diamond group
            // half a width to the right, so both are out of view before sliding to x = 0.
            avatarGroupPosXOut = -Device.expandedWidth;
            diamondGroupPosXOut = Device.expandedWidth * 0.5f;
            setDisappeared();
        }

        void setDisappeared()
        {
            // The first child is moved, not the group itself, so the group keeps its layout
            // position and the child slides back to local x = 0.
            diamondGroup.transform.GetChild(0).localPosition = Vector3.right * diamondGroupPosXOut;
            diamondGroup.SetActive(false);
            avatarGroup.transform.GetChild(0).localPosition = Vector3.right * avatarGroupPosXOut;
            avatarGroup.SetActive(false);
        }
        
        /// <summary>
        /// Marks the scene as entered and starts two things in parallel: the background expansion,
        /// whose completion shows a state, and the side groups sliding in.
        /// </summary>
        void startAppearanceEffect(TweenCallback onComplete = null)
        {
            didEnterScene = true;

            expandBottomBackgrounds();

            moveInAvatarNDiamondGroup();
        }

        void moveInAvatarNDiamondGroup(TweenCallback onComplete = null)
        {
            avatarGroup.SetActive(true);
            diamondGroup.SetActive(true);
            // Both children slide for 0.3 s. Only the diamond tween carries the callback, and
            // because the durations match, it fires when both have arrived.
            avatarGroup.transform.GetChild(0).DOLocalMoveX(0, 0.3f);
            diamondGroup.transform.GetChild(0).DOLocalMoveX(0, 0.3f).OnComplete(onComplete);
        }

        void moveOutAvatarNDiamondGroup(TweenCallback onComplete = null)
        {
            // The reverse of moveInAvatarNDiamondGroup. Both groups are deactivated only after the
            // diamond tween ends, and then the optional callback runs.
            avatarGroup.transform.GetChild(0).DOLocalMoveX(avatarGroupPosXOut, 0.3f);
            diamondGroup.transform.GetChild(0).DOLocalMoveX(diamondGroupPosXOut, 0.3f).OnComplete(()=>{
                avatarGroup.SetActive(false);
                diamondGroup.SetActive(false);

                if(onComplete != null)
                {
                    onComplete();
                }
            });
        }

        /// <summary>
        /// The continue offer is shown only in normal mode, with one or two checkpoints reached,
        /// and while continues used are below the remote maximum. The pending flag is cleared first
        /// so that every false return leaves it false.
        /// </summary>
        bool needShowFirstState()
        {
            showFirstStatePending = false;

            if (GameManager.getGameMode() == GameManager.MODE_ENDLESS)
            {
                return false;
            }

            if (gameManager.getCheckpoint() == 0
                || gameManager.getCheckpoint() == 3)
            {
                return false;
            }

            // timeContinue is incremented in continuePlay. With a remote maximum of 2, a third
            // failure (timeContinue 2) goes straight to results.
            if (gameManager.timeContinue >= RemoteConfig.getInstance().getMaxTimeContinue())
            {
                return false;
            }

            showFirstStatePending = true;
            return true;
        }

        void setupFirstState()
        {
            // The continue state shows uiState1 and hides the results panel uiState2.
            uiState1.SetActive(true);
            uiState2.SetActive(false);
            currentState = UIState.STATE1;

            // The second assignment leaves the flag false, so the ad button is hidden and the
            // layout branch below runs.
            videoAdsAvailable = AdsManager.isRewardedVideoAvailable();
            videoAdsAvailable = false;
            btnContinueAds.SetActive(videoAdsAvailable);

            if (!videoAdsAvailable)
            {
                // The first entry of continueButtons is the one dropped, so the ad button has to
                // be first in that list. Dropping it keeps the slide tweens from moving a hidden
                // button.
                continueButtons.RemoveAt(0);

                // Vertical to center that contains a button continue by diamond and a button No Thanks
                // Vertical to center a diamond
                float buttonHeight = btnContinueDiamond.GetComponent<RectTransform>().sizeDelta.y;
                // The diamond button sits above the background's mid-height and No Thanks sits
                // below it, each 20 units plus half a button height away. With a height of 700 and
                // buttons 120 tall, they land at y 430 and 270.
                btnContinueDiamond.transform.localPosition = new Vector3(0, orginalBgSize / 2 + buttonHeight / 2 + 20);

                btnNoThanks.transform.localPosition = new Vector3(0, orginalBgSize / 2 - buttonHeight / 2 - 20);
            }

            // The remaining continue buttons stay hidden until moveInContinueButtons slides them
            // in from showFirstState.
            foreach (var button in continueButtons)
            {
                button.SetActive(false);
            }

            circleProgressBar.SetActive(false);
            // The second child of the diamond button holds the cost label, shown as a minus amount
            // such as "-5".
            Text diamondText = btnContinueDiamond.transform.GetChild(1).GetComponentInChildren<Text>();
            diamondText.text = "-" + Diamond.diamondNeedToContinue;
            encourageText.text = getEncourageString(); // Go ahead! Keep playing. You're close!

            // Any exception from a missing Text while setting the translated labels is ignored, so
            // setup carries on.
            try
            {
                // Setup translation
                btnContinueAds.GetComponentInChildren<Text>().text = LeanLocalization.GetTranslationText("continue").ToUpper();
                btnContinueDiamond.GetComponentInChildren<Text>().text = LeanLocalization.GetTranslationText("continue").ToUpper();
            }
            catch { }
        }

        /// <summary>
        /// Reached either directly from Start or from hideFirstState after the continue offer ends.
        /// It prepares the results panel hidden, so showSecondState can animate each part in.
        /// </summary>
        void setupSecondSate()
        {
            Log("setupSecondSate");

            uiState1.SetActive(false);
            uiState2.SetActive(true);
            // Releases the lock that hideFirstState set, so the results buttons respond once this
            // state is built.
            locked = false;
            currentState = UIState.STATE2;
            // isNewScore is still false at this point, so this first pass counts only stars and a
            // new-star bonus. doGameOverJob recalculates once isNewScore is known.
            calculateBonus();

            scoreGroup.SetActive(false);
            starGroup.gameObject.SetActive(false);
            btnDoubleBonus.SetActive(false);
            transformDiamondReward.gameObject.SetActive(false);

            for (int i = 0; i < resultButtons.Count; i++)
            {
                GameObject button = resultButtons[i];
                button.SetActive(false);
            }

            // In the results state this button restarts: onContinueClick leads to restartGame.
            btnContinue.GetComponent<Button>().onClick.AddListener(onContinueClick);

            if (GameManager.getGameMode() == GameManager.MODE_ENDLESS)
            {
                setUpEndlessModeUI();
            }
        }

        void setUpEndlessModeUI()
        {
            Log("setUpEndlessModeUI");

            // Endless mode reuses the title text as a larger "Game Over" heading raised 80 units,
            // and puts the current score in the endless panel.
            songTitle.transform.localPosition = new Vector3(songTitle.transform.localPosition.x, songTitle.transform.localPosition.y + 80);
            songTitle.GetComponent<Text>().fontSize = 100;
            songTitle.GetComponent<Text>().text = "Game Over";
            songTitle.gameObject.SetActive(true);
            int currentPoint = canvasManager.getPoint();
            endlessModeUi.score.transform.GetChild(0).GetComponent<Text>().text = currentPoint.ToString();
            
            Log("Endless mode score=" + currentPoint);

            // Each score milestone unlocks only while its local level is 0. A score of 2100
            // unlocks all three in the same call.
            if (currentPoint >= 500 && CloudOnce.Achievements.Get_500_score_in_endless.getLocalLevel() == 0)
            {
                AchievementHelper.unlockAchievement("get_score_500");
            }
            
            if (currentPoint >= 1000 && CloudOnce.Achievements.Get_1000_score_in_endless.getLocalLevel() == 0)
            {
                AchievementHelper.unlockAchievement("get_score_1000");
            }
            
            if (currentPoint >= 2000 && CloudOnce.Achievements.Get_2000_score_in_endless.getLocalLevel() == 0)
            {
                AchievementHelper.unlockAchievement("get_score_2000");
            }
        }

        /// <summary>
        /// The fade takes 0.1 s. After a 0.1 s delay the background image grows to the height
        /// measured in Start over 0.2 s, so the chosen state appears about 0.3 s after entry.
        /// </summary>
        void expandBottomBackgrounds() 
        {
            RectTransform line = btnBg.GetComponent<RectTransform>();
            bottomBackgrounds.GetComponent<CanvasGroup>().DOFade(1, 0.1f);
            line.DOSizeDelta(new Vector2(line.sizeDelta.x, orginalBgSize), 0.2f)
            .SetEase(Ease.OutQuad).SetDelay(0.1f).OnComplete(() =>
            {
                // The flag comes from needShowFirstState in Start. When it is false, the results
                // state is set up already and only needs showing.
                if (showFirstStatePending)
                {
                    showFirstState();
                }
                else
                {
                    if (GameManager.getGameMode() == GameManager.MODE_NOMAL)
                    {
                        // In normal mode the title is raised 100 units and pops in from 0.01
                        // scale, because From() animates from the given value to the current one.
                        // The encouragement text pops in 0.2 s later.
                        songTitle.transform.localPosition = new Vector3(songTitle.transform.localPosition.x, songTitle.transform.localPosition.y + 100, songTitle.transform.localPosition.z);
                        songTitle.gameObject.SetActive(true);
                        songTitle.transform.DOScale(0.01f, 0.3f).From();
                        encourageText.transform.DOScale(0.01f, 0.3f).From().SetDelay(0.2f);
                    }

                    // Aligns the encouragement text vertically with its reference object before
                    // the results animate in.
                    encourageText.transform.localPosition = new Vector3(encourageText.transform.localPosition.x, encourageTextRef.transform.localPosition.y, encourageText.transform.localPosition.z);
                    showSecondState();
                }
            });
        }

        void collapseBottomBackgrounds(TweenCallback callback = null) 
        {
            // The background shrinks back to the bottom line's own height. The fade-out starts 0.1
            // s in, and the callback runs when the 0.2 s resize ends.
            float heightLow = bottomLine.GetComponent<RectTransform>().sizeDelta.y;
            RectTransform line = btnBg.GetComponent<RectTransform>();
            bottomBackgrounds.GetComponent<CanvasGroup>().DOFade(0, 0.1f).SetDelay(0.1f);
            
            line.DOSizeDelta(new Vector2(line.sizeDelta.x, heightLow), 0.2f)
            .SetEase(Ease.InQuad)
            .OnComplete(callback);
        }

        /// <summary>
        /// The menu camera is switched off and the countdown ring pops in. The countdown coroutine
        /// starts only after the pop finishes, and its handle is kept so onClickBtnNoThanks can
        /// stop it.
        /// </summary>
        void showFirstState()
        {
            moveInContinueButtons();
            gameManager.cameraMenu.GetComponent<Camera>().enabled = false;
            circleProgressBar.transform.DOScale(0.01f, 0.5f).SetEase(Ease.OutQuad).From().OnStart(() =>
            {
                circleProgressBar.SetActive(true);
            }).OnComplete(() =>
            {
                coroutineCountDown = StartCoroutine(countDownContinue());
            });
        }

        /// <summary>
        /// Closes the continue offer: the title moves up 100 units relative to where it is, the
        /// encouragement text moves to its reference height, and the ring shrinks away.
        /// </summary>
        void hideFirstState()
        {
            songTitle.gameObject.SetActive(true);
            songTitle.transform.DOLocalMoveY(100, 0.3f).SetEase(Ease.OutQuad).SetRelative(true);
            encourageText.transform.DOLocalMoveY(encourageTextRef.transform.localPosition.y, 0.3f).SetEase(Ease.OutQuad);
            suggestionText.gameObject.SetActive(false);

            circleProgressBar.transform.DOScale(0.01f, 0.5f).SetEase(Ease.InQuad).OnComplete(() =>
            {
                circleProgressBar.SetActive(false);
            });

            // Blocks the continue and No Thanks handlers while the buttons leave. setupSecondSate
            // clears the lock again.
            locked = true;

            // The results state is built and shown only after the continue buttons have left.
            moveOutContinueButtons(() =>
            {
                setupSecondSate();
                showSecondState();
            });
        }

        /// <summary>
        /// Pops in the score group and starts its outline spin, slides in the result buttons, pops
        /// in the double bonus button when there is a bonus, pops in the stars, and then runs
        /// doGameOverJob.
        /// </summary>
        void showSecondState()
        {
            scoreGroup.transform.DOScale(0.01f, 0.5f).From().SetEase(Ease.OutQuad).OnStart(() =>
            {
                scoreGroup.SetActive(true);
                StartCoroutine(rotateScoreOutline());

            });

            moveInResultButtons();

            // bonusDiamonds here comes from the calculateBonus call in setupSecondSate, so any
            // collected star makes it positive.
            if (bonusDiamonds > 0)
            {
                btnDoubleBonus.transform.DOScale(0.01f, 0.3f).From().OnStart(() =>
                {
                    btnDoubleBonus.SetActive(true);
                });

            }
            else
            {
                // Vertical to center that contains Double Bonus button and Result buttons.
                float posY = (btnPosition.localPosition.y + btnDoubleBonus.transform.localPosition.y) / 2;

                for (int i = 0; i < resultButtons.Count; i++)
                {
                    Transform button = resultButtons[i].transform;
                    button.localPosition = new Vector3(button.localPosition.x, posY, button.localPosition.z);
                }
            }

            starGroup.transform.DOScale(0.01f, 0.3f).From().OnStart(() =>
            {
                starGroup.gameObject.SetActive(true);
            });

            doGameOverJob();
        }

        /// <summary>
        /// Turns the "bg" child 1 degree clockwise every 0.03 s, about 33 degrees a second, without
        /// end. Unity stops the coroutine when this object is deactivated or destroyed. If there is
        /// no such child, nothing happens.
        /// </summary>
        IEnumerator rotateScoreOutline()
        {
            Transform outlineTranform = scoreGroup.transform.Find("bg");
            if (outlineTranform != null)
            {
                while (true)
                {
                    outlineTranform.eulerAngles = new Vector3(outlineTranform.eulerAngles.x, outlineTranform.eulerAngles.y, outlineTranform.eulerAngles.z - 1);
                    yield return new WaitForSeconds(0.03f);
                }
            }
        }

        /// <summary>
        /// Runs once the results are on screen: it logs the score, works out whether this is a new
        /// best, recomputes the bonus, may show an interstitial, updates the rate-us counter and
        /// leaderboard, and hands off to the mode-specific sequence.
        /// </summary>
        void doGameOverJob()
        {
            RubyAnalytics.logEventValue("song_score_" + songData.title, "score", canvasManager.getPoint());

            // A score counts as new only if it beats the saved best for this song file and at
            // least one checkpoint was reached. A zero-star run never sets isNewScore.
            isNewScore = canvasManager.getPoint() > Score.loadBestScore(songData.file)
                && gameManager.getCheckpoint() > 0;
            // Recomputed now that isNewScore is known, so a new best adds its extra diamond.
            calculateBonus();

            showInterstitialIfNeed();

            gameManager.cameraMenu.GetComponent<Camera>().enabled = false;

            if (gameManager.getCheckpoint() > 0)
            {
                RateUsManager.getInstance().increCounter();
            }

            // The leaderboard check uses the Score.loadBestScore overload without a song file. The
            // per-song best is saved later, in onStartNomalMode or onStartEndlessMode, so at this
            // point it still holds the previous value.
            if (canvasManager.getPoint() > 0
                && canvasManager.getPoint() >= Score.loadBestScore()
                && songData.leaderboard != null)
            {
                try
                {
                    // Any exception from the submission is ignored, so the result flow carries on.
                    songData.leaderboard.SubmitScore(canvasManager.getPoint(), null);
                }
                catch { }
            }

            if (GameManager.getGameMode() == GameManager.MODE_ENDLESS)
            {
                RubyAnalytics.logEventValue("endless_result", "score", canvasManager.getPoint());
            }
            else
            {
                RubyAnalytics.logEventActionValue("all_song_star_result", "star_count", gameManager.getCheckpoint().ToString(), "star_number", gameManager.getCheckpoint());
                RubyAnalytics.logEventActionValue("song_result_" + songData.title, "star_count", gameManager.getCheckpoint().ToString(), "star_number", gameManager.getCheckpoint());
            }

            // Only the normal and endless modes start a follow-up sequence; any other mode value
            // stops here.
            if (GameManager.getGameMode() == GameManager.MODE_NOMAL)
            {
                onStartNomalMode();
            }
            else if (GameManager.getGameMode() == GameManager.MODE_ENDLESS)
            {
                onStartEndlessMode();
            }
        }

        void moveInContinueButtons()
        {
            // The continue and result buttons share TweenUtils.moveObjects. Entering uses an
            // offset of 1080 with an ease-out, and leaving uses -1080 with an ease-in. Only the
            // leaving calls pass a callback that matters, which is used to chain the next step.
            TweenUtils.moveObjects(continueButtons, 1080, Ease.OutQuad, true, () => { });
        }

        void moveOutContinueButtons(TweenCallback callback)
        {
            TweenUtils.moveObjects(continueButtons, -1080, Ease.InQuad, false, callback);
        }

        void moveInResultButtons()
        {
            TweenUtils.moveObjects(resultButtons, 1080, Ease.OutQuad, true, () => { });
        }

        void moveOutResultButtons(TweenCallback callback = null)
        {
            TweenUtils.moveObjects(resultButtons, -1080, Ease.InQuad, false, callback);
        }

        /*********************** UI Wrong State Handle ***********************/

        IEnumerator countDownContinue()
        {
            // Shows 10 down to 1 on the ring, one step per second, and plays the tick sound after
            // every step except the last, nine times in all. At zero it switches to results, but
            // only if the state is still the continue offer.
            int count = 10;

            while (true)
            {
                // While paused (an ad or the store is open), it checks twice a second without
                // counting down, so the remaining time is kept.
                if (isContinueCountDownPaused)
                {
                    yield return new WaitForSeconds(0.5f);
                }
                else
                {
                    circleProgressBar.GetComponent<CircleProgressBar>().setProgress(count);
                    count--;

                    yield return new WaitForSeconds(1.0f);

                    if (count == 0)
                    {
                        if (currentState == UIState.STATE1)
                        {
                            changeUIState();
                        }

                        yield break;
                    }

                    soundManager.playSound(soundManager.soundCountSingle);
                }
            }
        }

        /// <summary>
        /// Ignored while locked. The countdown pauses before the rewarded video opens, and the
        /// reward callback continues the game whatever value it receives.
        /// </summary>
        public void onClickBtnContinueAds()
        {
            if (locked)
            {
                return;
            }

            isContinueCountDownPaused = true;
            soundManager.playBtnDefaultSound();
            adsManager.ShowRewardedVideo(t =>
            {
                Debug.Log("onClickBtnContinueAds TypeReward xxx");
                continuePlay();
            });
        }

        /// <summary>
        /// With enough diamonds, the handler locks the screen, logs the continue, spends the
        /// diamonds and plays the paying effect, which continues the game. Otherwise it opens the
        /// diamond store on top of this scene with the countdown still paused.
        /// </summary>
        public void onClickBtnContinueDiamond()
        {
            if (locked)
            {
                return;
            }

            isContinueCountDownPaused = true;
            soundManager.playBtnDefaultSound();

            if (Diamond.canContinueWithDiamond())
            {
                locked = true;
                logEventContinueGame("diamond", Diamond.diamondNeedToContinue);
                logEventEndgameAction("continue");

                // Both the log and the deduction read diamondNeedToContinue before
                // updateDiamondNeedContinue is called.
                Diamond.updateUserDiamond(-Diamond.diamondNeedToContinue);
                Diamond.updateDiamondNeedContinue();

                runEffectDiamondFlyingForPaying();
            }
            else
            {
                RubyAnalytics.logEventAction("diamond_shop_open", "location", "summary");
                SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DiamondStore", LoadSceneMode.Additive);
                // These flags tell the store it was opened from the continue offer for lack of
                // diamonds. onDialogDiamondStoreClose then either continues or resumes the
                // countdown.
                DialogDiamondStoreScript.openOnContinue = true;
                DialogDiamondStoreScript.openWhenNotEnought = true;
            }
        }

        void changeUIState()
        {
            // The state switches before hideFirstState, so the countdown's own state check and
            // onGoOut both see the results state from here on.
            currentState = UIState.STATE2;
            hideFirstState();
        }

        public void onClickBtnNoThanks()
        {
            if (locked)
            {
                return;
            }

            soundManager.playBtnDefaultSound();
            // The countdown is stopped before switching, so it cannot also call changeUIState when
            // it reaches zero.
            StopCoroutine(coroutineCountDown);
            changeUIState();
        }

        /*********************** UI Result Handle ***********************/

        internal void moveIn()
        {

        }

        /// <summary>
        /// Shows an interstitial when the ad manager allows one, after 0.3 s. stopContinueAnim is
        /// set after the coroutine starts and cleared by the ad's callback. The interstitial
        /// counter goes up on every call, shown or not.
        /// </summary>
        void showInterstitialIfNeed()
        {
            if (adsManager.canShowInterstitial())
            {
                StartCoroutine(adsManager.showInterstitial(0.3f, () =>
                {
                    stopContinueAnim = false;
                }));
                stopContinueAnim = true;
            }
            adsManager.increCounterInterstitial();
        }

        /// <summary>
        /// One diamond per star this run, plus one for beating the saved star count, plus one for a
        /// new best score with stars. For example, 2 stars against a saved best of 1 with a new
        /// score gives 2 + 1 + 1 = 4. A zero-star run against a saved best of 0 gives 0.
        /// </summary>
        void calculateBonus()
        {
            int currentStars = gameManager.getCheckpoint();
            int lastStars = Score.loadBestStars(songData.file);

            isNewStar = currentStars > lastStars;
            collectedStars = currentStars;

            bonusDiamonds = 0;
            bonusDiamonds += collectedStars;

            if (isNewScore && currentStars > 0)
            {
                bonusDiamonds++;
            }

            if (isNewStar)
            {
                bonusDiamonds++;
            }
        }

        /// <summary>
        /// Credits the whole bonus to the balance at once; rewardDiamonds only changes the
        /// on-screen counter. The song's best stars is read before it is overwritten, because the
        /// total-star update needs the old value.
        /// </summary>
        void applyBonus()
        {
            int lastStars = User.main.stars;
            int currentStars = gameManager.getCheckpoint();
            int bestStars = Score.loadBestStars(songData.file);

            if (currentStars > 0)
            {
                transformDiamondReward.gameObject.SetActive(true);
            }

            if (bonusDiamonds > 0)
            {
                Diamond.updateUserDiamond(bonusDiamonds);
            }

            if (isNewStar)
            {
                // Only the improvement is added to the total. A total of 10, an old song best of 1
                // and 3 stars now give 10 + 3 - 1 = 12.
                User.main.stars = lastStars + currentStars - bestStars;
                RubyAnalytics.setUserProperty("total_stars", User.main.stars.ToString());
                Score.saveBestStars(songData.file, currentStars);
                processAchievements(lastStars);
            }

            if (isNewStar || isNewScore)
            {
                // The record is uploaded when either the star count or the score improved.
                ParseClient.updateNewSongRecord(songData.file, canvasManager.getPoint(), currentStars);
            }
        }

        /// <summary>
        /// Sends the new total-star count as progress to each star achievement whose local level is
        /// still below its target. Totals above 103 skip the update entirely.
        /// </summary>
        static void processAchievements(int lastStars)
        {
            int totalStars = User.main.stars;

            if (totalStars > 103)
            {
                return;
            }

            Dictionary<string, int> keyValuePairs = new Dictionary<string, int>();

            if (CloudOnce.Achievements.get_3_stars.getLocalLevel() < 3)
                keyValuePairs.Add("get_star_3", totalStars);

            if (CloudOnce.Achievements.get_30_stars.getLocalLevel() < 30)
                keyValuePairs.Add("get_star_30", totalStars);

            if (CloudOnce.Achievements.get_100_stars.getLocalLevel() < 100)
                keyValuePairs.Add("get_star_100", totalStars);

            AchievementHelper.increaseAchievementProgress(keyValuePairs);
        }

        /// <summary>
        /// Logs whether a score submission succeeded.
        /// </summary>
        void HighScoreCheck(bool result)
        {
            if (result)
            {
                Debug.Log("score submission successful");
            }
            else
            {
                Debug.Log("score submission failed");
            }
        }
        /// <summary>
        /// Shows the endless panel. If the saved best is not beaten, it just displays that best.
        /// Otherwise it plays the new-record badge, saves the score and uploads it with 0 stars.
        /// </summary>
        void onStartEndlessMode()
        {
            nomalModeUi.gameObject.SetActive(false);
            endlessModeUi.gameObject.SetActive(true);
            int bestScore = Score.loadBestScore(songData.file);

            if (bestScore >= canvasManager.getPoint())
            {
                endlessModeUi.newRecord.SetActive(false);
                endlessModeUi.bestScore.SetActive(true);
                endlessModeUi.bestScore.transform.GetChild(0).GetComponent<Text>().text = bestScore.ToString();
            }
            else
            {
                endlessModeUi.newRecord.SetActive(true);
                // The 0.3 s scale tween serves as the timing for the record sound, played when it
                // completes.
                endlessModeUi.bestScore.transform.DOScaleZ(1, 0.3f).onComplete += () =>
                {
                    soundManager.playSoundNewRecord();
                };

                endlessModeUi.newRecord.transform.DOScale(0.0f, 0.5f).From().SetDelay(0.3f).SetEase(Ease.OutQuad);
                endlessModeUi.bestScore.SetActive(false);

                Score.checkToSaveScore(songData.file, canvasManager.getPoint());
                ParseClient.updateNewSongRecord(songData.file, canvasManager.getPoint(), 0);
            }
        }

        /// <summary>
        /// applyBonus runs first, so diamonds and stars are credited before any animation. The
        /// score is then saved, and the animations run as a chain: stars, then completion fill,
        /// then the new-star banner, then the best-score banner.
        /// </summary>
        void onStartNomalMode()
        {
            Log("onStartNomalMode");
            applyBonus();
            nomalModeUi.SetActive(true);
            endlessModeUi.gameObject.SetActive(false);
            Score.checkToSaveScore(songData.file, canvasManager.getPoint());

            // Passing 0 as lastStars makes every collected star animate, starting from the first
            // slot.
            StartCoroutine(runEffectGainStar(0, collectedStars, () =>
            {
                int currentPercent = gameManager.getCompleteNotePercent();

                StartCoroutine(runEffectFillCompletionProgress(currentPercent, () =>
                {
                    checkNewStar(() =>
                    {
                        setupBestScoreNomalMode();
                    });
                }));
            }));

            // Reaching all three checkpoints unlocks the first-song achievement if it is not
            // unlocked yet.
            if (gameManager.getCheckpoint() == 3)
            {
                if(CloudOnce.Achievements.complete_1st_song.getLocalLevel() == 0)
                {
                    AchievementHelper.unlockAchievement("first_song");
                }
            }
        }

        /// <summary>
        /// Swaps the home and continue buttons' positions, making home the large 182-unit button
        /// with a 1.3 icon scale and continue the small 144-unit one with a 0.7 icon scale.
        /// </summary>
        void exchangeButtonHomeAndRestart()
        {
            Vector3 tempPosition = buttonHome.localPosition;
            buttonHome.GetComponent<RectTransform>().sizeDelta = new Vector2(182, 182);
            buttonHome.GetChild(0).localScale = Vector3.one * 1.3f;
            buttonHome.localPosition = btnContinue.localPosition;

            btnContinue.localPosition = tempPosition;
            btnContinue.GetComponent<RectTransform>().sizeDelta = new Vector2(144, 144);
            btnContinue.GetChild(0).localScale = Vector3.one * 0.7f;
        }

        /// <summary>
        /// Shows the first lastStars slots at once, then after a 1 s pause animates each collected
        /// star. Each star gets a particle burst, a sound and +1 on the reward counter, then a 0.1
        /// s wait, the star itself, and a 0.4 s wait. Three stars take 1 + 3 × 0.5 = 2.5 s.
        /// </summary>
        IEnumerator runEffectGainStar(int lastStars, int collectedStars, UnityEngine.Events.UnityAction onComplete)
        {
            if (lastStars > 0)
            {
                for (int i = 0; i < lastStars; i++)
                {
                    starGroup.GetChild(i).GetChild(0).gameObject.SetActive(true);
                }
            }

            // With no stars collected, the chain continues at once, with no pause and no
            // particles.
            if (collectedStars == 0)
            {
                onComplete();
                yield break;
            }

            yield return new WaitForSeconds(1);

            UnityEngine.Object lightEmitterPrefab = Resources.Load("Light Emitter");

            for (int i = lastStars; i < lastStars + collectedStars; i++)
            {
                GameObject particleObject = Instantiate(lightEmitterPrefab) as GameObject;
                // The particle object is parented to that star slot and zeroed, so it plays
                // centered on the slot at the slot's scale.
                particleObject.transform.SetParent(starGroup.GetChild(i));
                particleObject.transform.localPosition = Vector3.zero;
                particleObject.transform.localScale = Vector3.one;

                particleObject.GetComponent<ParticleSystem>().Play();
                soundManager.playSoundStar();

                rewardDiamonds(1);

                yield return new WaitForSeconds(0.1f);

                starGroup.GetChild(i).GetChild(0).gameObject.SetActive(true);

                yield return new WaitForSeconds(0.4f);
            }

            onComplete();
        }

        /// <summary>
        /// Any running pulse on the label is killed first so rapid calls do not stack scale tweens.
        /// The total is increased and shown as "+N", and the label pulses to 1.6 and back over 0.16
        /// s. The player's balance is not changed here.
        /// </summary>
        void rewardDiamonds(int amount) 
        {
            DOTween.Kill(transformDiamondReward.Find("Text"), false);
            transformDiamondReward.GetComponentInChildren<Text>().text = "+" + (currentRewardDiamond += amount);
            transformDiamondReward.Find("Text").DOScale(1.6f, 0.08f).SetLoops(2, LoopType.Yoyo);
        }

        /// <summary>
        /// Flies a copy of the reward icon along a curve to the total-diamond icon. It draws above
        /// the UI through its own canvas with sorting order 11, and leaves a white trail.
        /// </summary>
        void runEffectDiamondFlying()
        {
            if (hitContinueButton)
            {
                return;
            }

            float speed = 1;

            GameObject masterObject = transformDiamondReward.Find("Icon").gameObject;
            Transform seed = Instantiate(masterObject, transformDiamondReward, false).transform;

            Canvas canvas = seed.gameObject.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 11;

            GameObject masterTrail = Resources.Load("Trail") as GameObject;
            GameObject trail = Instantiate(masterTrail, seed, false);

            // A zero-length tween sets the trail's local Z to 100 at once.
            trail.transform.DOLocalMoveZ(100, 0);
            trail.GetComponent<TrailRenderer>().widthMultiplier = 0.35f;
            trail.GetComponent<TrailRenderer>().startColor = new Color(1, 1, 1, 0.8f);
            trail.GetComponent<TrailRenderer>().endColor = new Color(1, 1, 1, 0.05f);

            // The path bends through a point 2.5 right and 3 up from the start before ending at
            // the total icon.
            Vector3[] path =
            {
                seed.position + Vector3.right * 2.5f + Vector3.up *3,
                transformTotalDiamonds.Find("Icon").position
            };

            // iTween calls back by method name on this object, so the "onCompleteAnimDiamondSeed"
            // string must match that method's name.
            iTween.MoveTo(seed.gameObject, iTween.Hash("path", path, "time", speed, "easeType", "easeOutQuad", "oncompletetarget", this.gameObject, "onComplete",
                "onCompleteAnimDiamondSeed", "oncompleteparams", seed));
        }

        /// <summary>
        /// The flown copy is removed 0.6 s after landing. Refreshing the diamond displays shows the
        /// balance already credited by applyBonus or the double bonus.
        /// </summary>
        void onCompleteAnimDiamondSeed(Transform diamond)
        {
            Destroy(diamond.gameObject, 0.6f);
            DiamondUIDirector.updateAllObjects();
            soundManager.playGemsSound();
        }

        /// <summary>
        /// On a new star, this adds the matching +1 to the counter, pops in the banner from scale 2
        /// while it fades in, and continues the chain when the 0.5 s fade ends. The flying star
        /// runs alongside.
        /// </summary>
        void checkNewStar(UnityEngine.Events.UnityAction onComplete)
        {
            Log("checkNewStar");

            if (isNewStar)
            {
                soundManager.playSoundNewRecord();

                rewardDiamonds(1);
                bannerNewStar.SetActive(true);
                bannerNewStar.transform.DOScale(2, 0.5f).From();
                bannerNewStar.GetComponent<CanvasGroup>().DOFade(0, 0.5f).From().OnComplete(() =>
                {
                    onComplete();
                });

                runEffectStarFlying();
            }
            else
            {
                onComplete();
            }
        }

        /// <summary>
        /// Clones the star in the slot for the last checkpoint reached, which needs at least one
        /// checkpoint. A new star with a non-negative saved best ensures that. The clone shrinks to
        /// 0.3 scale, turns upright and flies to the total-star icon over 1 s.
        /// </summary>
        void runEffectStarFlying()
        {
            Debug.Log("runEffectStarFlying");

            float speed = 1f;

            GameObject masterObject = starGroup.GetChild(gameManager.getCheckpoint() - 1).gameObject;
            Transform star = Instantiate(masterObject, starGroup, false).transform;

            Canvas canvas = star.gameObject.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 11;

            GameObject masterTrail = Resources.Load("Trail") as GameObject;
            GameObject trail = Instantiate(masterTrail, star, false);

            // Narrows the trail from 1 to 0.3 over the flight. Any exception from the trail inside
            // the update is ignored.
            DOVirtual.Float(1, 0.3f, speed, x => {
                try
                {
                    trail.GetComponent<TrailRenderer>().widthMultiplier = x;
                }
                catch { }
            });

            trail.GetComponent<TrailRenderer>().startColor = new Color(1, 0.7411765f, 0.1843137f, 0.8f);
            trail.GetComponent<TrailRenderer>().endColor = new Color(1, 0.7411765f, 0.1843137f, 0.05f);

            star.DOScale(300 / 1000f, speed);
            star.DOLocalRotate(Vector3.zero, speed);

            // The curve bends through a point 1 left and 1.5 down from the star before ending at
            // the total-star icon.
            Vector3[] path =
            {
                star.position + Vector3.left + Vector3.down *1.5f,
                transformTotalStars.Find("Icon").position
            };

            iTween.MoveTo(star.gameObject, iTween.Hash("path", path, "time", speed, "easeType", "easeOutQuad", "oncompletetarget", this.gameObject, "onComplete",
                "onCompleteAnimStarSeed", "oncompleteparams", star));
        }

        /// <summary>
        /// Removes the flown star 0.6 s after landing and refreshes every star display.
        /// </summary>
        void onCompleteAnimStarSeed(Transform star)
        {
            Destroy(star.gameObject, 0.6f);
            StarUIDirector.updateAllObjects();
            soundManager.playNewStarSound();
        }

        /// <summary>
        /// Last step of the normal-mode chain. Without a new best, diamonds fly only if the counter
        /// shows something. With a new best, the banner pops in first and the diamonds fly when its
        /// fade ends. Either way, the double bonus button appears only if a rewarded video is
        /// available.
        /// </summary>
        void setupBestScoreNomalMode()
        {
            Log("setupBestScoreNomalMode");

            if (!isNewScore)
            {
                bannerNewScore.SetActive(false);

                if (currentRewardDiamond > 0)
                {
                    runEffectDiamondFlying();

                    if (AdsManager.isRewardedVideoAvailable())
                    {
                        btnDoubleBonus.SetActive(true);
                    }
                }
            }
            else
            {
                bannerNewScore.SetActive(true);

                soundManager.playSoundNewRecord();
                bannerNewScore.transform.DOScale(2, 0.5f).From();
                bannerNewScore.GetComponent<CanvasGroup>().DOFade(0, 0.5f).From().OnComplete(() =>
                {
                    runEffectDiamondFlying();

                    if (AdsManager.isRewardedVideoAvailable())
                    {
                        btnDoubleBonus.SetActive(true);
                    }
                });

                // This +1 matches the new-score diamond in calculateBonus, which also needs a
                // star. With the per-star and new-star increments, the counter ends equal to
                // bonusDiamonds.
                if (gameManager.getCheckpoint() > 0)
                {
                    rewardDiamonds(1);
                }
            }

            setUpEncourage();
        }

        private string encourageTextNewRecord;
        private string encourageTextNewCheckPoint;
        private string encourageTextComplete;
        private string encourageTextMoreStar;

        /// <summary>
        /// The message is shown only below three checkpoints; at three, Start has already hidden
        /// it.
        /// </summary>
        void setUpEncourage()
        {
            if (gameManager.getCheckpoint() < 3)
            {
                encourageText.gameObject.SetActive(true);
                encourageText.text = getEncourageString();
            }
        }

        /// <summary>
        /// When the next checkpoint is less than 10% away, the message names that gap: the
        /// completion text at two checkpoints, the checkpoint text otherwise. For example, 7% at
        /// two checkpoints uses the completion text with 7.
        /// </summary>
        string getEncourageString()
        {
            string encourageString = string.Empty;
            int percent = gameManager.getPercentToNextCheckPoint();

            if (percent < 10 && percent > 0)
            {
                if (gameManager.getCheckpoint() == 2)
                {
                    encourageString = string.Format(encourageTextComplete, percent);
                }
                else
                {
                    encourageString = string.Format(encourageTextNewCheckPoint, percent);
                }
            }
            else
            {
                // During the continue offer isNewScore is still false, so this branch runs there.
                // A best of 1200 against 1000 points gives a gap of 200 for the record text. If no
                // gap or case applies, the string stays empty.
                if (!isNewScore)
                {
                    int difference = Score.loadBestScore(songData.file) - canvasManager.getPoint();

                    if (difference > 0)
                    {
                        encourageString = string.Format(encourageTextNewRecord, difference);
                    }
                    else if (gameManager.getCheckpoint() < 3)
                    {
                        percent = gameManager.getPercentToNextCheckPoint();
                        encourageString = string.Format(encourageTextNewCheckPoint, percent);
                    }
                }
                else if (gameManager.getCheckpoint () < 3)
                {
                    encourageString = encourageTextMoreStar;
                }
            }

            return encourageString;
        }

        void setupBtnContinue()
        {
            onContinueCountDownFinished();
        }

        /// <summary>
        /// For one or two checkpoints, the first continue is free and the second uses a video if
        /// one is available. Otherwise, including from the third continue on, the button falls back
        /// to diamonds. For zero or three checkpoints canContinue stays false.
        /// </summary>
        void setupBtn()
        {
            canContinue = false;

            if (gameManager.getCheckpoint() > 0 && gameManager.getCheckpoint() < 3)
            {
                if (gameManager.timeContinue == 0)
                {
                    setupBtnContinueFree();
                    canContinue = true;
                }
                else if (gameManager.timeContinue == 1)
                {
                    if (AdsManager.isRewardedVideoAvailable())
                    {
                        setupBtnContinueWithVideo();
                        canContinue = true;
                    }
                    else
                    {
                        canContinue = false;
                    }
                }

                if (!canContinue)
                {
                    setBtncontinueWithDiamond();
                    canContinue = true;
                }
            }
        }

        void setupBtnContinueWithVideo()
        {
            continueGuide.text = LeanLocalization.GetTranslationText("continue_from_checkpoint");
        }

        void setupBtnContinueFree()
        {
            // The first child is always the icon: the old one is destroyed and the new prefab is
            // moved to first sibling, so the next swap finds it at index 0 again.
            Destroy(btnContinue.GetChild(0).gameObject);
            GameObject icon = Instantiate(prefabIconStar, btnContinue, false);
            icon.transform.SetAsFirstSibling();
            continueGuide.text = LeanLocalization.GetTranslationText("continue_from_checkpoint");
            labelContinue.text = LeanLocalization.GetTranslationText("continue");
        }

        void setBtncontinueWithDiamond()
        {
            Destroy(btnContinue.GetChild(0).gameObject);
            GameObject icon = Instantiate(prefabIconDiamond, btnContinue, false);
            icon.transform.SetAsFirstSibling();
            // The guide text puts the current diamond cost into its {0} slot, and the icon shows
            // the same cost with a minus sign.
            continueGuide.text = string.Format(LeanLocalization.GetTranslationText("user_diamond_to_continue"), Diamond.diamondNeedToContinue);
            labelContinue.text = LeanLocalization.GetTranslationText("continue");
            icon.GetComponentInChildren<Text>().text = "-" + Diamond.diamondNeedToContinue;
        }

        /// <summary>
        /// Turns the continue button into a restart button: hides the progress and outline, puts in
        /// the restart icon and label, and clears the guard so a restart can be tapped.
        /// </summary>
        void onContinueCountDownFinished()
        {
            continueProgress.gameObject.SetActive(false);
            btnContinue.Find("Outline").gameObject.SetActive(false);

            labelContinue.text = LeanLocalization.GetTranslationText("restart");
            continueGuide.text = string.Empty;
            canContinue = false;

            Destroy(btnContinue.GetChild(0).gameObject);
            GameObject icon = Instantiate(prefabIconRestart, btnContinue, false);
            icon.transform.SetAsFirstSibling();

            hitContinueButton = false;
        }

        /// <summary>
        /// The first tap logs the action and restarts; later taps are ignored until
        /// hitContinueButton is cleared.
        /// </summary>
        void onContinueClick()
        {
            if (hitContinueButton)
            {
                return;
            }

            hitContinueButton = true;
            logEventEndgameAction("restart");
            restartGame();
        }

        /// <summary>
        /// Called when the store closes. If the player now has enough diamonds, they are spent and
        /// the game continues without the flying effect. Otherwise the paused countdown resumes.
        /// </summary>
        public void onDialogDiamondStoreClose()
        {
            if (Diamond.canContinueWithDiamond())
            {
                Diamond.updateUserDiamond(-Diamond.diamondNeedToContinue);
                Diamond.updateDiamondNeedContinue();
                DiamondUIDirector.updateAllObjects();
                continuePlay();
            }
            else
            {
                isContinueCountDownPaused = false;
            }
        }

        /// <summary>
        /// Flies the first child of the total-diamond icon, with a white trail, to the cost icon on
        /// the diamond continue button over 0.6 s. The callback then continues the game.
        /// </summary>
        void runEffectDiamondFlyingForPaying()
        {
            float animTime = 0.6f;
            Transform icon = transformTotalDiamonds.Find("Icon").GetChild(0);
            icon.gameObject.SetActive(true);

            GameObject masterTrail = Resources.Load("Trail") as GameObject;
            GameObject trail = Instantiate(masterTrail, icon, false);

            trail.transform.DOLocalMoveZ(100, 0);
            trail.GetComponent<TrailRenderer>().widthMultiplier = 0.35f;
            trail.GetComponent<TrailRenderer>().startColor = new Color(1, 1, 1, 0.8f);
            trail.GetComponent<TrailRenderer>().endColor = new Color(1, 1, 1, 0.05f);

            Vector3 destination = btnContinueDiamond.transform.GetChild(1).Find("Icon").position;
            // The curve starts 2 right and 4 up from the cost icon and ends on it.
            Vector3[] path =
            {
                destination + Vector3.right * 2 + Vector3.up *4,
                destination
            };

            iTween.MoveTo(icon.gameObject, iTween.Hash("path", path, "time", animTime, "easeType", "easeOutQuad", "oncompletetarget", this.gameObject, "onComplete",
                "onCompleteAnimDiamondSeedForPaying", "oncompleteparams", icon));
        }

        /// <summary>
        /// The flown icon is removed 0.5 s later and the displays refresh. The game continues after
        /// another 0.5 s, so the landing can be seen first.
        /// </summary>
        void onCompleteAnimDiamondSeedForPaying(Transform diamond)
        {
            Destroy(diamond.gameObject, 0.5f);
            soundManager.playGemsSound();
            DiamondUIDirector.updateAllObjects();

            DOVirtual.DelayedCall(0.5f, () =>
            {
                continuePlay();
            });
        }
        /// <summary>
        /// Each continue is logged twice, once to a shared event and once to a per-song event named
        /// after the title.
        /// </summary>
        void logEventContinueGame(string continueBy, int diamond)
        {
            RubyAnalytics.logEventActionValue("all_song_countinue_count", "continue_by", continueBy, "diamond_amount", diamond);
            RubyAnalytics.logEventActionValue("song_continue_" + songData.title, "continue_by", continueBy, "diamond_amount", diamond);
        }

        /// <summary>
        /// As with continues, every end-of-game action goes to a shared event and to one named
        /// after the song title.
        /// </summary>
        void logEventEndgameAction(string action)
        {
            RubyAnalytics.logEventAction("all_song_endgame_action", action);
            RubyAnalytics.logEventAction("end_game_action_" + songData.title, action);
        }

        /// <summary>
        /// Animates every panel out and runs the callback only when the bottom background has
        /// finished collapsing. The avatar and diamond groups slide out at the same time.
        /// </summary>
        void onGoOut(System.Action callback)
        {
            // Fade texts
            songTitle.DOFade(0, 0.3f);
            encourageText.DOFade(0, 0.3f);

            // Move button out
            if (currentState == UIState.STATE1)
            {
                moveOutContinueButtons(() =>
                {
                    collapseBottomBackgrounds(() =>
                    {
                        callback();
                    });

                    suggestionText.GetComponent<Text>().DOFade(0, 0.3f);
                    circleProgressBar.transform.DOScale(0.01f, 0.3f).SetEase(Ease.InQuad);
                });
            }
            else
            {
                if (GameManager.getGameMode() == GameManager.MODE_ENDLESS)
                {
                    endlessModeUi.gameObject.GetComponent<CanvasGroup>().DOFade(0, 0.3f);
                }

                if (videoAdsAvailable)
                {
                    btnDoubleBonus.transform.DOScale(0.01f, 0.3f).OnComplete(() =>
                    {
                        btnDoubleBonus.SetActive(false);
                    });
                }

                transformDiamondReward.GetComponent<CanvasGroup>().DOFade(0, 0.3f);
                bannerNewScore.GetComponent<CanvasGroup>().DOFade(0, 0.3f);
                bannerNewStar.GetComponent<CanvasGroup>().DOFade(0, 0.3f);

                scoreGroup.transform.DOScale(0.01f, 0.3f).SetEase(Ease.InQuad);
                starGroup.transform.DOScale(0.01f, 0.3f).SetEase(Ease.InQuad);
                transformDiamondReward.DOScale(0.01f, 0.3f).SetEase(Ease.InQuad);

                btnDoubleBonus.transform.DOScale(0.01f, 0.3f).OnComplete(() =>
                {
                    btnDoubleBonus.SetActive(false);
                });

                // On the results, the scores, stars, banners and bonus button shrink or fade while
                // the result buttons leave, and then the background collapses.
                moveOutResultButtons(() =>
                {
                    collapseBottomBackgrounds(() =>
                    {
                        callback();
                    });
                });
            }

            moveOutAvatarNDiamondGroup();
        }

        /// <summary>
        /// Once the panels have gone, this counts the continue (needShowFirstState reads the count
        /// next time), restarts the player with false, and unloads this additive scene. It then
        /// adds one to a stored continue count.
        /// </summary>
        void continuePlay()
        {
            onGoOut(() =>
            {
                gameManager.timeContinue++;
                player.RestartPlayerFromContinue(false);
                gameManager.startAppearanceEffect();

                SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/Summary");
                // With 4 continues saved this gives 5, and each retry achievement below its target
                // receives 5. After 100 continues no progress is sent.
                int currNumContinue = PlayerPrefs.GetInt("num_continue", 0) + 1;
                PlayerPrefs.SetInt("num_continue", currNumContinue);

                if (currNumContinue > 100)
                {
                    return;
                }

                Dictionary<string, int> keyValuePairs = new Dictionary<string, int>();

                if (CloudOnce.Achievements.retry_5_times.getLocalLevel() < 5)
                    keyValuePairs.Add("retry_5", currNumContinue);

                if (CloudOnce.Achievements.retry_20_times.getLocalLevel() < 20)
                    keyValuePairs.Add("retry_20", currNumContinue);

                if (CloudOnce.Achievements.retry_100_times.getLocalLevel() < 100)
                    keyValuePairs.Add("retry_100", currNumContinue);

                AchievementHelper.increaseAchievementProgress(keyValuePairs);
            });
        }

        /// <summary>
        /// Once the panels have gone, this resets the diamond continue cost, restarts the player
        /// with true, and unloads this additive scene.
        /// </summary>
        void restartGame()
        {
            onGoOut(() =>
            {
                // do not continue with 1 diamond again
                Diamond.resetDiamondNeedContinue();
                player.RestartPlayerFromContinue(true);
                gameManager.startAppearanceEffect();
                SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/Summary");
            });
        }

        /// <summary>
        /// Counts the score and completion ring up together. The animation takes 1.4 s scaled by
        /// the percent, with a floor of 0.6 s: 80% takes 1.12 s, and 30% is raised from 0.42 s to
        /// 0.6 s.
        /// </summary>
        IEnumerator runEffectFillCompletionProgress(int percent, UnityEngine.Events.UnityAction onComplete)
        {
            Log("runEffectFillCompletionProgress");
            score.gameObject.SetActive(true);

            // The displayed score is the larger of this run's points and gameManager.lastScore.
            int newScore = Mathf.Max(canvasManager.getPoint(), gameManager.lastScore);

            if (percent > 0)
            {
                soundManager.playScoreCountingSound();

                float timer = 0;
                float animTime = 1.4f * percent / 100;

                if (animTime < 0.6f)
                {
                    animTime = 0.6f;
                }

                float percentTemp = 0;

                // Lerp clamps its fraction at 1, so percentTemp reaches percent exactly and the
                // loop ends. WaitForSeconds(0) steps once per frame.
                while (percentTemp < percent)
                {
                    timer += Time.deltaTime;
                    percentTemp = Mathf.Lerp(0, percent, timer / animTime);
                    int scoreTemp = (int)Mathf.Lerp(0, newScore, timer / animTime);

                    score.text = scoreTemp.ToString();
                    textCompletion.text = (int)percentTemp + "%";
                    completionProgress.fillAmount = percentTemp / 100;
                    yield return new WaitForSeconds(0);
                }

                textCompletion.text = (int)percentTemp + "%";
                completionProgress.fillAmount = percentTemp / 100;

                soundManager.stopSoundEffect();
            }

            // Runs for every percent, including 0, where the ring is never animated; the final
            // text shows the exact values.
            textCompletion.text = percent + "%";
            score.text = newScore.ToString();

            if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// Unloads the gameplay scene if it is loaded, then animates out, fades this screen and
        /// loads the song list as the only scene.
        /// </summary>
        public void onClickButtonHome()
        {
            logEventEndgameAction("home");
            soundManager.playBtnDefaultSound();

            if (SceneManager.GetSceneByName("TwistTheBall-PlatformJumper/Scene/PlatformJumper").isLoaded)
            {
                SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/PlatformJumper");
            }

            onGoOut(() =>
            {
                GetComponent<CanvasGroup>().DOFade(0, 0.3f).OnComplete(() =>
                {
                    StartCoroutine(loadSongbookScene());
                });
            });
        }

        IEnumerator loadSongbookScene()
        {
            yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/Songbook");
        }


        public void onClickButtonContiune()
        {
            soundManager.playBtnDefaultSound();
        }

        public void onClickButtonShare()
        {
            soundManager.playBtnDefaultSound();
            RubyAnalytics.logEventCount("all_song_share");
            RubyAnalytics.logEventCount("song_share_" + songData.title);

            string shareTxt = LeanLocalization.GetTranslationText("share_des");
            // The share text's format slots take the score and the song title, and the share link
            // is appended on a new line.
            shareTxt = string.Format(shareTxt, canvasManager.getPoint(), GameManager.songData.title);
            Debug.Log(shareTxt + "\n" + Constant.LINK_SHARE);
            ShareScreenshotWithText(shareTxt + "\n" + Constant.LINK_SHARE);
        }

        /// <summary>
        /// The old file is deleted first so the poll in delayedShare waits for the new capture
        /// rather than finding a stale one.
        /// </summary>
        public void ShareScreenshotWithText(string text)
        {
            string screenShotName = "screenshot.png";
            string screenShotPath = Application.persistentDataPath + '/' + screenShotName;

            if (System.IO.File.Exists(screenShotPath))
            {
                System.IO.File.Delete(screenShotPath);
            }

            ScreenCapture.CaptureScreenshot(screenShotName);
            StartCoroutine(delayedShare(screenShotPath, text));
        }

        IEnumerator delayedShare(string screenShotPath, string text)
        {
            // The capture is written later than this call returns, so the share waits, checking
            // every 0.05 s until the file exists.
            while (!System.IO.File.Exists(screenShotPath))
            {
                yield return new WaitForSeconds(0.05f);
            }

            NativeShare.Share(text, screenShotPath, string.Empty, string.Empty, "image/png", true, string.Empty);
        }

        public void onClickButtonLeaderboard()
        {
            soundManager.playBtnDefaultSound();
            RubyAnalytics.logEventCount("leaderboard_open");
        }
        /// <summary>
        /// After the rewarded video, this credits bonusDiamonds a second time on top of applyBonus,
        /// hides the button and flies diamonds to the total.
        /// </summary>
        public void onClickButtonDoubleBonus()
        {
            soundManager.playBtnDefaultSound();

            adsManager.ShowRewardedVideo(t =>
            {
                btnDoubleBonus.SetActive(false);

                Diamond.updateUserDiamond(bonusDiamonds);
                runEffectDiamondFlying();
            });
        }

        /// <summary>
        /// Opens the store only if none is open yet. The false flags tell it this is a plain
        /// purchase, not the continue offer.
        /// </summary>
        public void onClickBuyMoreDiamond()
        {
            if (FindObjectOfType<DialogDiamondStoreScript>() == null)
            {
                RubyAnalytics.logEventActionLabel("diamond_shop_open", "location", "Summary", "item", "diamond");
                soundManager.playBtnDefaultSound();
                SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DiamondStore", LoadSceneMode.Additive);
                DialogDiamondStoreScript.openOnContinue = false;
                DialogDiamondStoreScript.openWhenNotEnought = false;
            }
        }


        /// <summary>
        /// Registers for back presses only while enabled and unregisters on disable, so a closed
        /// screen gets no calls.
        /// </summary>
        private void OnEnable()
        {
            BackPressHandler.addListener(this);
        }

        private void OnDisable()
        {
            BackPressHandler.removeListener(this);
        }

        public bool onBackPress()
        {
            return false;
        }
        #region Model
        /// <summary>
        /// STATE1 is the continue offer with its countdown, and STATE2 is the results view.
        /// </summary>
        private enum UIState
        {
            STATE1,
            STATE2
        }

        /// <summary>
        /// Serializable so its references can be set in the Inspector.
        /// </summary>
        [Serializable]
        public class EndlessModeUi
        {
            public GameObject gameObject;
            public GameObject score;
            public GameObject bestScore;
            public GameObject newRecord;
        }
        #endregion
        
        /// <summary>
        /// Written by needShowFirstState in Start and read when the background finishes expanding.
        /// </summary>
        private bool showFirstStatePending;
        public Transform btnPosition;
        
        /// <summary>
        /// Shown in the continue offer. The ad button has to be the first entry, because
        /// setupFirstState removes index 0 when ads are off.
        /// </summary>
        public List<GameObject> continueButtons;
        public List<GameObject> resultButtons;

        public GameObject btnDoubleBonus;
        private int bonusDiamonds;
        private UIState currentState = UIState.STATE1;
        /// <summary>
        /// True from the moment a diamond continue is paid for, or the offer starts closing, until
        /// setupSecondSate clears it; the continue offer's buttons ignore taps while it is set.
        /// </summary>
        private bool locked;
        private float orginalBgSize = 0;
        public Image btnBg;

        private bool videoAdsAvailable = false;

        /// <summary>
        /// Stopped by onClickBtnNoThanks. The pause flag below makes the countdown wait while an ad
        /// or the store is open.
        /// </summary>
        private Coroutine coroutineCountDown;
        private bool isContinueCountDownPaused;
	}
}
