/*
 * Drives the song-list screen. Awake fills the vertical list with one holder per song, plus the
 * login, endless, rate and trailing items. Start parks every panel off-screen and slides them back
 * in with DOTween; once the next-song item has zoomed in, it queues ads, daily-reward, new-unlock
 * and rate popups through PopupQueue. isAnimating is a click lock shared by the open handlers and
 * the transitions, and isFocus gates scroll-driven gradient updates and the post-appearance
 * popups. The static lastStars is written in OnDisable so the next Songbook can detect newly
 * unlocked songs.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Lean.Localization;
using QuaroNor.EasterEgg;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuaroNor.UI
{
    public class Songbook : MonoBehaviour, BackPressListener
    {
        /// <summary>
        /// Star total saved when the previous songbook was disabled. getNewUnlockedSongs counts a
        /// song as new when its threshold lies in (lastStars, stars]. For example, with lastStars
        /// 10 and stars 14, a song needing 12 counts and one needing 10 does not.
        /// </summary>
        public static int lastStars;
        public Transform verticleGroup;
        public GameObject menuRoot;
        public GameObject itemLogin;
        public GameObject itemEndlessModeAbove;
        public GameObject itemEndlessModeBelow;
        public GameObject itemRate;
        public GameObject firstItemSong;
        public GameObject prefabItemSong;
        public ItemNextSong itemNextSong;
        public Transform lastItem;
        public Image topGradient;
        public GameObject avatarGroup;
        public GameObject diamondGroup;
        public GameObject eggBasket;
        public GameObject footerGroup;

        /// <summary>
        /// Set while a transition runs. Each open handler returns early while it is true, so a
        /// double tap starts only one transition.
        /// </summary>
        internal bool isAnimating = false;

        /// <summary>
        /// Resting Y of the list content, read in setupAppearanceValues; onScrollListener measures
        /// scroll distance from it.
        /// </summary>
        private float originVerticleGroupPosY;

        private float listviewPosYIn;
        /// <summary>
        /// The hidden position is one matched screen height plus 5 units below the resting Y, so
        /// the list starts fully out of view.
        /// </summary>
        private float listviewPosYOut;

        private float eastereEggGroupPosXIn;

        private float avatarGroupPosXOut;
        private float diamondGroupPosXOut;

        private float footerGroupPosYOut;

        /// <summary>
        /// Static, so the first-time ad logic runs once per app session rather than once per
        /// Songbook instance.
        /// </summary>
        private static bool firstTimeShowSongBook = true;

        /// <summary>
        /// Last alpha derived from scrolling; fadeInTopGradient fades back to it after a
        /// transition.
        /// </summary>
        private float topGradientAlpha;
        /// <summary>
        /// True from the start of an appearance until a disappearance begins. While false, scroll
        /// updates and the post-appearance popups are skipped.
        /// </summary>
        private bool isFocus = false;

        Action downloadCallback;

        void Awake()
        {
            GameSystem.lastScene = "Songbook";
            GameManager.songData = null;
            setupItemLoginNEndless();
            addItemSong();
            // Rate and last items are moved to the end after the song items, because Instantiate
            // appends new children after them.
            itemRate.transform.SetAsLastSibling();
            lastItem.SetAsLastSibling();
            FindObjectOfType<SoundManager>().unloadSoundMp3();
        }

        void Start()
        {
			// Resting positions must be read before setDisappeared moves everything off-screen,
			// since the "in" values come from the current layout.
			setupAppearanceValues();
			startAppearanceEffect(() =>
			{
				onAppearanceEffectCompleted();
			});
			// Runs synchronously in Start, so itemNextSong already has its data when the zoomIn
			// callback later calls previewTheSong.
			setupAvailableSongsToPreview();
        }

		void setupAppearanceValues()
		{
			// The avatar parks half the expanded width to the left and the diamond group half to
			// the right; a width of 1080 gives -540 and +540.
			avatarGroupPosXOut = -0.5f * Device.expandedWidth;
			diamondGroupPosXOut = 0.5f * Device.expandedWidth;

			originVerticleGroupPosY = verticleGroup.localPosition.y;

			listviewPosYIn = verticleGroup.parent.localPosition.y;
			listviewPosYOut = listviewPosYIn - Device.matchedHeightHeight - 5;

			eastereEggGroupPosXIn = eggBasket.transform.localPosition.x;

			// Footer content parks 300 units below its resting Y of 0.
			footerGroupPosYOut = -300;
			footerGroup.transform.GetChild(0).localPosition = Vector3.up * footerGroupPosYOut;

			setDisappeared();
		}

		void setDisappeared()
		{
			// Only the first child is moved; the group object itself is only toggled active.
			diamondGroup.transform.GetChild(0).localPosition = Vector3.right * diamondGroupPosXOut;
			diamondGroup.SetActive(false);
			setDisappearedExceptDiamondGroup();
		}

		void setDisappearedExceptDiamondGroup()
		{
			avatarGroup.transform.GetChild(0).localPosition = Vector3.right * avatarGroupPosXOut;
            avatarGroup.SetActive(false);

			// A zero-duration tween places the egg basket at once, half the expanded width left of
			// its resting X.
			eggBasket.transform.DOLocalMoveX(eastereEggGroupPosXIn - Device.expandedWidth / 2, 0);
			eggBasket.SetActive(false);

			Vector3 listPos = verticleGroup.parent.localPosition;
			listPos.y = listviewPosYOut;
			verticleGroup.parent.localPosition = listPos;

			footerGroup.SetActive(false);

			itemNextSong.setDisappeared();

			// The gradient starts fully transparent until fadeInTopGradient restores the
			// scroll-derived alpha.
			topGradient.color = Utils.setAlpha(Color.white, 0);
		}

		/// <summary>
		/// The avatar, diamond and egg basket slide in while the list rises over 0.35s. Only after
		/// the list lands do the footer, gradient and next-song zoom start. isAnimating is cleared
		/// and the preview begins when zoomIn finishes, and onComplete runs after that.
		/// </summary>
		public void startAppearanceEffect(TweenCallback onComplete = null)
		{
			isFocus = true;

            AchievementNotification.setInvisible();
            DailyRewardNotification.setInvisible();
            // Reset because both disappearance effects fade this CanvasGroup to 0.
            verticleGroup.GetComponent<CanvasGroup>().alpha = 1;

			moveInAvatarNDiamondGroup(null);

			moveInListviewOfSong(() =>
			{
				moveInFooterGroup(() =>
				{
					AchievementNotification.zoomIn();
                    DailyRewardNotification.zoomIn();
				});
				fadeInTopGradient();
				itemNextSong.zoomIn(() =>
				{
                    isAnimating = false;
                    itemNextSong.previewTheSong();
					if (onComplete != null)
					{
						onComplete();
					}
				});
			});
		}

		void moveInAvatarNDiamondGroup(TweenCallback onComplete)
		{
			avatarGroup.SetActive(true);
			diamondGroup.SetActive(true);

			avatarGroup.transform.GetChild(0).DOLocalMoveX(0, 0.3F);
			diamondGroup.transform.GetChild(0).DOLocalMoveX(0, 0.3F).OnComplete(onComplete);

			// The egg basket appears only when the easter egg feature is enabled, and slides in
			// 0.1s after the other groups.
			if (EasterEggDirector.isEnabled)
			{
				eggBasket.SetActive(true);
				eggBasket.transform.DOLocalMoveX(eastereEggGroupPosXIn, 0.3F).SetDelay(0.1F);
			}
		}

		void moveInListviewOfSong(TweenCallback onComplete)
		{
			verticleGroup.parent.DOLocalMoveY(listviewPosYIn, 0.35f).OnComplete(onComplete);
		}

		void moveInFooterGroup(TweenCallback onComplete)
		{
			footerGroup.SetActive(true);
			footerGroup.transform.GetChild(0).DOLocalMoveY(0, 0.3F).OnComplete(onComplete);
		}

		void fadeInTopGradient()
		{
			topGradient.DOFade(topGradientAlpha, 0.3F);
		}

		void onAppearanceEffectCompleted()
		{
			// Returns early when a disappearance began before the appearance finished, so no
			// popups are queued for a screen being left.
			if (!isFocus)
			{
				return;
			}

			// Popups are enqueued in this order: first-time ad, songbook interstitial, daily
			// reward, newly unlocked songs, then the rate dialog.
			showAdsOnfirstTime();

            AdsManager adsManager = FindObjectOfType<AdsManager>();
            if (adsManager.canShowInterstitialOnSongbook())
            {
                PopupQueue.enqueue(adsManager);
            }

			if (DailyRewardScene.hasDailyReward())
			{
				showPopupDailyReward();
			}

			print("lastStars = " + lastStars);
			// Needs both conditions: stars grew since the last visit, and at least one non-ads
			// threshold was crossed.
			if (User.main.stars > lastStars && getNewUnlockedSongs().Count > 0)
			{
				showPopupNewUnlockedSong();
			}

			if (RateUsManager.getInstance().needShowRateDialog())
			{
				//Show rate dialog
				PopupQueue.enqueue(RateUsManager.getInstance());
            }
		}

		/// <summary>
		/// Fades the list and slides out the footer, avatar and diamond groups. Only the 0.2s list
		/// fade is awaited; it lasts as long as the other out-tweens. isAnimating is released when
		/// the fade ends.
		/// </summary>
		public void startDisappearanceEffect(TweenCallback onComplete)
		{
			isAnimating = true;
			isFocus = false;

			moveOutFooterGroup(null);
			fadeOutTopGradient();
			moveOutAvatarGroup(null);
			moveOutDiamondGroup(null);

			verticleGroup.GetComponent<CanvasGroup>().DOFade(0, 0.2f)
				.SetEase(Ease.OutQuad)
				.OnComplete(()=>{
					isAnimating = false;
					if(onComplete!=null){
						onComplete();

					}
                });
		}

		/// <summary>
		/// Same as startDisappearanceEffect, but the diamond group stays on screen and the
		/// next-song item zooms out instead.
		/// </summary>
		public void startDisappearanceEffectExceptDiamondGroup(TweenCallback onComplete)
        {
            isAnimating = true;
            isFocus = false;

            moveOutFooterGroup(null);
            fadeOutTopGradient();
            itemNextSong.zoomOut(() => { });
            moveOutAvatarGroup(null);

            verticleGroup.GetComponent<CanvasGroup>().DOFade(0, 0.2f)
                .SetEase(Ease.OutQuad)
                .OnComplete(() => {
                    isAnimating = false;
                    if (onComplete != null)
                    {
                        onComplete();

                    }
                });
        }

		void moveOutFooterGroup(TweenCallback onComplete)
		{
			// The footer is deactivated only after its slide ends, so it stays visible while
			// moving.
			footerGroup.transform.GetChild(0).DOLocalMoveY(footerGroupPosYOut, 0.2f).OnComplete(() =>
			{
				footerGroup.SetActive(false);
				if (onComplete != null)
				{
					onComplete();
				}
			});
		}

		void fadeOutTopGradient()
		{
			topGradient.DOFade(0, 0.2f);
		}

		void moveOutListviewOfSong(TweenCallback onComplete)
		{
			verticleGroup.parent.DOLocalMoveY(listviewPosYOut, 0.2f).OnComplete(onComplete);
		}

		void moveOutAvatarGroup(TweenCallback onComplete)
		{
			if (EasterEggDirector.isEnabled)
			{
				eggBasket.transform.DOLocalMoveX(eastereEggGroupPosXIn - Device.expandedWidth / 2, 0.2f);
			}
			// The egg basket is deactivated together with the avatar after the avatar slide ends,
			// whether or not it was shown.
			avatarGroup.transform.GetChild(0).DOLocalMoveX(avatarGroupPosXOut, 0.2f).OnComplete(() =>
			{
				avatarGroup.SetActive(false);
				eggBasket.SetActive(false);
				if (onComplete != null)
				{
					onComplete();
				}
			});
		}

		public void moveOutDiamondGroup(TweenCallback onComplete)
		{
			diamondGroup.transform.GetChild(0).DOLocalMoveX(diamondGroupPosXOut, 0.2f).OnComplete(() =>
			{
				diamondGroup.SetActive(false);
				if (onComplete != null)
				{
					onComplete();
				}
			});
		}

		/// <summary>
		/// Stops the preview first. After the fade, onComplete runs, and the scene is unloaded one
		/// second later.
		/// </summary>
		internal void disappearNDestroy(Action onComplete)
		{
            SongPreviewer.instance.stop();
            startDisappearanceEffect(() =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
                DOVirtual.DelayedCall(1, () =>
                {
					SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/Songbook");
                });
            });
		}

		/// <summary>
		/// After the fade, everything except the diamond group snaps back to its parked position,
		/// so a later startAppearanceEffect slides them in from off-screen.
		/// </summary>
		internal void disappearExceptDiamondGroup(Action onComplete)
		{
            SongPreviewer.instance.stop();
            startDisappearanceEffectExceptDiamondGroup(() =>
			{
                setDisappearedExceptDiamondGroup();
				if (onComplete != null)
				{
					onComplete();
				}
			});
		}

		/// <summary>
		/// Prefers an unlocked song with no score yet. Otherwise it picks at random among unlocked
		/// songs: ads songs count when unlocked by watching ads, others when starsToUnlock &lt;=
		/// stars. The endless entry is always skipped.
		/// </summary>
		void setupAvailableSongsToPreview()
		{
			SongData songToPreview = findUnplayedSong();
			if (songToPreview == null)
			{
				List<SongData> available = new List<SongData>();
				for (int i = 0; i < SongData.songList.Count; i++)
				{
					SongData songData = SongData.songList[i];
					if (songData.songId.Equals(SongData.END_LESS))
					{
						continue;
					}

					if (songData.type.Equals("ads") && SongHelper.isUnlockedByWatchingAds(songData.songId))
					{
						available.Add(songData);
                    }
					else if (!songData.type.Equals("ads") && songData.starsToUnlock <= User.main.stars)
					{
						available.Add(songData);
					}
				}

				if (available.Count > 0)
				{
                    songToPreview = Utils.randomOne(available);
				}
				else
				{
					Debug.LogError("Cannot find available song to preview, set the first song in songlist to preview");
					// Falls back to the entry at index 1 so setData never gets null; this needs at
					// least two songs in the list.
					songToPreview = SongData.songList[1];
				}
			}
			print("song to preview = " + songToPreview.file);
			itemNextSong.setData(songToPreview);
		}

		/// <summary>
		/// Returns the first song, in list order, whose star threshold is met, which is not an ads
		/// song still locked, and whose best score is 0. Here ads songs must also meet the star
		/// threshold, unlike in setupAvailableSongsToPreview.
		/// </summary>
		SongData findUnplayedSong()
		{
			for (int i = 0; i < SongData.songList.Count; i++)
			{
				SongData songData = SongData.songList[i];
				if (songData.songId.Equals(SongData.END_LESS))
				{
					continue;
				}

				if (songData.starsToUnlock <= User.main.stars && (!songData.type.Equals("ads") || SongHelper.isUnlockedByWatchingAds(songData.songId)))
				{
					if (Score.loadBestScore(songData.file) == 0)
					{
						return songData;
					}
				}
			}
			return null;
		}

		public void onScrollListener(Vector2 position)
		{
			if (isFocus)
			{
				// Alpha ramps linearly over 300 units of scroll. Content moved 150 up gives 0.5;
				// anything beyond 300 clamps to 1, and anything below the start clamps to 0.
				float alpha = Mathf.Clamp01((verticleGroup.localPosition.y - originVerticleGroupPosY) / 300);
				topGradientAlpha = alpha;
				topGradient.color = Utils.setAlpha(Color.white, alpha);
			}
		}

		/// <summary>
		/// Acts only on the first songbook of the session. If the Chartboost interstitial is due,
		/// it is shown and a handler records when it displays. Otherwise, when this is not the
		/// first play, the IronSource interstitial is queued now if ready, or once its ready event
		/// fires.
		/// </summary>
		void showAdsOnfirstTime()
		{
			if (Utils.needShowChartBoostInterstitial() && firstTimeShowSongBook)
			{
				//Chartboost
				Debug.Log("xxx ShowChartBoostInterstitial 1");
				ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.HomeScreen);
				ChartboostSDK.Chartboost.shouldDisplayInterstitial += (cBLocation) =>
				{
					Debug.Log("xxx ShowChartBoostInterstitial 2");
					// Milliseconds since DateTime.MinValue in local time, stored as a string under
					// KEY_LAST_TIME_SHOW_CHARTBOOST. The handler returns true to allow the
					// display.
					System.TimeSpan t = TimeSpan.FromTicks(DateTime.Now.Ticks);
					long milliseconds = (long)t.TotalMilliseconds;
					PlayerPrefs.SetString(Constant.KEY_LAST_TIME_SHOW_CHARTBOOST, milliseconds.ToString());
					return true;
				};
			}
			else if (!Utils.isPlayInTheFirstTime() && firstTimeShowSongBook)
			{
				//IronSource
				AdsManager adsManager = FindObjectOfType<AdsManager>();
				if (adsManager.canShowInterstitialOnFirstTime())
				{
                    Debug.Log("xxx ShowInterstitialOnFirstTime 1");
                    PopupQueue.enqueue(adsManager);
                }
				else
				{
				    Debug.Log("xxx ShowInterstitialOnFirstTime 2");

				    Action action = () =>
				    {
				        Debug.Log("xxx ShowInterstitialOnFirstTime 3");
				        PopupQueue.enqueue(adsManager);
				    };

				    // action is nulled after its first run, so later ready events do not enqueue
				    // the ad again.
				    IronSourceEvents.onInterstitialAdReadyEvent += () =>
				    {
				        if (action != null) action();
				        action = null;
				    };
				}
			}
			// Cleared in both branches and when neither applies, so later visits never retry.
			firstTimeShowSongBook = false;
		}

        void setupItemLoginNEndless()
        {
            // The login item is visible only while signed out, and addItemSong reads this state.
            if (!User.main.isSignedIn())
            {
                itemLogin.SetActive(true);
            }
            else
            {
                itemLogin.SetActive(false);
            }

            // The endless item gets a fresh SongData whose file is END_LESS.
            SongData endlessSongData = new SongData();
            endlessSongData.file = SongData.END_LESS;
            itemEndlessModeAbove.GetComponentInChildren<SongHolderEndless>().setSongData(endlessSongData);
        }

		void addItemSong()
		{
			for (int i = 0; i < SongData.songList.Count; i++)
			{
				SongData songData = SongData.songList[i];
				if (songData.songId.Equals(SongData.END_LESS))
				{
					continue;
				}

				GameObject item;
                // When signed in, the song at index 0 reuses the prebuilt firstItemSong instead of
                // a new prefab copy. If index 0 is the endless entry, it is skipped and
                // firstItemSong stays unfilled.
                if (!itemLogin.activeSelf && i == 0)
				{
					firstItemSong.SetActive(true);
					item = firstItemSong;
				}
				else
				{
					item = Instantiate(prefabItemSong, verticleGroup);
				}

				item.GetComponent<SongHolder>().setSongData(songData);
			}
		}

		public void showPopupDailyReward()
		{
			// Wrapped in DelegatePopup so PopupQueue controls when it shows. The scene's onDismiss
			// is wired 0.5s after the additive load is requested, giving DailyRewardScene time to
			// exist.
			DelegatePopup popup = new DelegatePopup().delegateShow((onDismiss) =>
			{
				SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DailyReward", LoadSceneMode.Additive);
				DOVirtual.DelayedCall(0.5f, () =>
				{
					FindObjectOfType<DailyRewardScene>().onDismiss = onDismiss;
				});
			});
            
			PopupQueue.enqueue(popup);
		}

		void showPopupNewUnlockedSong()
		{
			DelegatePopup popup = new DelegatePopup().delegateShow((onDismiss) =>
			{
                // Captures the current preview before the unlock scene loads, so it can be
                // replayed once the popup is dismissed.
                PreviewData currentPreviewData = SongPreviewer.instance.previewData;

				SceneManager.LoadScene("TwistTheBall-PlatformJumper/Scene/NewSongUnlocked", LoadSceneMode.Additive);
				DOVirtual.DelayedCall(0.5f, () =>
				{
					FindObjectOfType<UnlockedSongScene>().onDismiss = () =>
					{
                        onDismiss();

                        if (currentPreviewData != null)
                        {
                            SongPreviewer.instance.play(currentPreviewData);
                        }
					};
				});
			});
			PopupQueue.enqueue(popup);
		}

        /// <summary>
        /// Reactivates the list and menu, then animates them into place over 0.3s. slideLeft starts
        /// at x 1200, slideRight at -1200, and fade runs alpha from 0 to 1. Any other effect string
        /// animates nothing and never calls onComplete.
        /// </summary>
        internal void moveIn(string effect, TweenCallback onComplete)
		{
			isFocus = true;
			float duration = 0.3f;
			verticleGroup.parent.gameObject.SetActive(true);
			menuRoot.SetActive(true);
			if ("slideLeft".Equals(effect))
			{
				DOVirtual.Float(1200, 0, duration, (x) =>
				{
					Vector3 p = verticleGroup.parent.localPosition;
					p.x = x;
					verticleGroup.parent.localPosition = p;

					p = menuRoot.transform.localPosition;
					p.x = x;
					menuRoot.transform.localPosition = p;
				}).SetEase(Ease.Linear).OnComplete(onComplete);
			}
			else if ("slideRight".Equals(effect))
			{
				DOVirtual.Float(-1200, 0, duration, (x) =>
				{
					Vector3 p = verticleGroup.parent.localPosition;
					p.x = x;
					verticleGroup.parent.localPosition = p;

					p = menuRoot.transform.localPosition;
					p.x = x;
					menuRoot.transform.localPosition = p;
				}).SetEase(Ease.Linear).OnComplete(onComplete);
			}
			else if ("fade".Equals(effect))
			{
				verticleGroup.parent.GetComponent<CanvasGroup>().DOFade(1, duration).From(0).SetEase(Ease.Linear);
				menuRoot.GetComponent<CanvasGroup>().DOFade(1, duration).From(0).SetEase(Ease.Linear).OnComplete(onComplete);
			}
		}

		/// <summary>
		/// Only slideLeft is animated: the list moves to -1200 and the menu to 1.2 expanded widths
		/// left. isAnimating is released when the menu slide completes.
		/// </summary>
		internal void moveOut(string effect)
		{
			isAnimating = true;
			isFocus = false;
			float duration = 0.3F;
			if ("slideLeft".Equals(effect))
			{
				verticleGroup.parent.DOLocalMoveX(-1200, duration);
				menuRoot.transform.DOLocalMoveX(- Device.expandedWidth * 1.2F, duration).OnComplete(()=>{
					isAnimating = false;
				});
			}
		}

		/// <summary>
		/// Ads songs are excluded, and the half-open window (lastStars, stars] is applied to the
		/// rest.
		/// </summary>
		internal List<SongData> getNewUnlockedSongs()
		{
			List<SongData> list = new List<SongData>();
			for (int i = 0; i < SongData.songList.Count; i++)
			{
				SongData songData = SongData.songList[i];
				if (songData.type.Equals("ads"))
				{
					continue;
				}
				if (songData.starsToUnlock > lastStars && songData.starsToUnlock <= User.main.stars)
				{
					list.Add(songData);
				}
			}
			return list;
		}

		/// <summary>
		/// The lock is set here and released when the fade completes. The achievement scene loads
		/// additively over the still-visible diamond group.
		/// </summary>
		public void openAchievementScene()
		{
			if (isAnimating)
			{
				return;
			}
			isAnimating = true;
            SongPreviewer.instance.stopAndDispatchStopEvent();
            SoundManager.playDefaultSoundOnClick();
            disappearExceptDiamondGroup(() =>
            {
                SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/Achievement", LoadSceneMode.Additive);
            });
		}

		public void openShop()
		{
			if (isAnimating)
			{
				return;
			}
			isAnimating = true;
            // The shop opens only when no ShopScript is already loaded.
            if (FindObjectOfType<ShopScript>() == null)
			{
                SongPreviewer.instance.stopAndDispatchStopEvent();
                RubyAnalytics.logEventCount("shop_open");
				SoundManager.playDefaultSoundOnClick();
				disappearExceptDiamondGroup(() =>
				{
					SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/Shop", LoadSceneMode.Additive);

				});
			}
		}

		public void openLeaderboard()
		{
			if (isAnimating)
			{
				return;
			}
			isAnimating = true;
			// No transition runs here, so the lock is released by a 0.5s timer. The method only
			// logs an event and plays the click sound.
			DOVirtual.DelayedCall(0.5f, () =>
			{
				isAnimating = false;
			});

			RubyAnalytics.logEventCount("leaderboard_open");
			SoundManager.playDefaultSoundOnClick();
		}

		public void openSettingScene()
		{
			if (isAnimating)
			{
				return;
			}
			isAnimating = true;
            SongPreviewer.instance.stopAndDispatchStopEvent();
            RubyAnalytics.logEventCount("settings_open");
			SoundManager.playDefaultSoundOnClick();
            startDisappearanceEffect(() =>
            {
                SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/SettingScene", LoadSceneMode.Additive);
            });
		}

		public void onClickButtonBuyMoreDiamond()
		{
            if (isAnimating)
            {
                return;
            }
            isAnimating = true;
			DOVirtual.DelayedCall(0.5f, () =>
			{
				isAnimating = false;
			});

            // Opens only when no diamond store is loaded, and clears both of its static opening
            // flags for this entry point.
            if (FindObjectOfType<DialogDiamondStoreScript>() == null)
			{
				RubyAnalytics.logEventActionLabel("diamond_shop_open", "location", "Songbook", "item", "diamond");
				SoundManager.playDefaultSoundOnClick();
                SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DiamondStore", LoadSceneMode.Additive);
                DialogDiamondStoreScript.openOnContinue = false;
                DialogDiamondStoreScript.openWhenNotEnought = false;
			}
		}

		public void openDialogEasterEgg()
		{
			if (isAnimating)
			{
				return;
			}
			isAnimating = true;
			DOVirtual.DelayedCall(0.5f, () =>
			{
				isAnimating = false;
			});
			SoundManager.playDefaultSoundOnClick();
			// Loaded additively over the songbook without any disappearance effect.
			SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogEasterEgg", LoadSceneMode.Additive);
		}

		public void openDailyReward()
		{
			if (isAnimating)
			{
				return;
			}
			isAnimating = true;
			DOVirtual.DelayedCall(0.5f, () =>
			{
				isAnimating = false;
			});
			SoundManager.playDefaultSoundOnClick();
			// Loaded directly, bypassing PopupQueue, unlike showPopupDailyReward.
			SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DailyReward", LoadSceneMode.Additive);
		}

		public void openFreeShop()
		{
			if (isAnimating)
			{
				return;
			}
			isAnimating = true;
            SongPreviewer.instance.stopAndDispatchStopEvent();
            RubyAnalytics.logEventCount("free_shop_open");
			SoundManager.playDefaultSoundOnClick();
            // Uses the full disappearance, hiding the diamond group too, before loading the free
            // shop.
            startDisappearanceEffect(() =>
            {
                SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/FreeShop", LoadSceneMode.Additive);
            });
		}

        void OnEnable()
		{
			// Paired with the removals in OnDisable, so a disabled songbook receives no auth
			// events or back presses.
			AuthListener.onLoggedIn += onLoggedIn;
			AuthListener.onSongRecordsUpdated += onSongRecordsUpdated;
			BackPressHandler.addListener(this);
		}

		void onSongRecordsUpdated()
		{
			// Stars are recounted before the holders refresh, so their star displays use the
			// updated records.
			User.main.countStars();
			SongHolder[] songHolders = FindObjectsOfType<SongHolder>();
			foreach (var item in songHolders)
			{
				item.updateUI();
			}
			if (FindObjectOfType<SongHolderEndless>() != null)
			{
				FindObjectOfType<SongHolderEndless>().updateUI();
				print("FindObjectOfType<SongHolderEndless>()" + FindObjectOfType<SongHolderEndless>().gameObject.name);
			}
			StarUIDirector.updateAllObjects();
		}

		void onLoggedIn()
		{
			FindObjectOfType<UserInfoGroupDirector>().updateUI();
			StarUIDirector.updateAllObjects();
			DiamondUIDirector.updateAllObjects();
		}

		void OnDisable()
		{
			// Saves the star total for the next songbook's unlock detection.
			lastStars = User.main.stars;
			AuthListener.onLoggedIn -= onLoggedIn;
			AuthListener.onSongRecordsUpdated -= onSongRecordsUpdated;
			BackPressHandler.removeListener(this);
		}

		public static void reloadSongList()
		{
			// Finds the live songbook, if one exists. It destroys every song holder except
			// firstItemSong, then rebuilds the list and moves the rate and last items back to the
			// end. Unity defers Destroy to the end of the frame, so the child indices stay valid
			// during the loop. Stars are recounted even when no songbook is loaded.
			Songbook songbook = FindObjectOfType<Songbook>();
			if (songbook != null)
			{
				print("reload Songlist");
				songbook.itemLogin.SetActive(false);
				//Destroy all child except first item
				for (var i = 0; i < songbook.verticleGroup.childCount; i++)
				{
					if (songbook.verticleGroup.GetChild(i).GetComponent<SongHolder>() != null && !songbook.verticleGroup.GetChild(i).gameObject.Equals(songbook.firstItemSong))
					{
						Destroy(songbook.verticleGroup.GetChild(i).gameObject);
					}
				}
				songbook.setupItemLoginNEndless();
				songbook.addItemSong();
				songbook.itemRate.transform.SetAsLastSibling();
				songbook.lastItem.SetAsLastSibling();
            } 
            User.main.countStars();
            StarUIDirector.updateAllObjects();
		}

		public bool onBackPress()
		{
            // Shows a quit confirmation; the app quits only when the second, "yes" button is
            // clicked.
            DialogUtil.showDialog2Buttons(Lean.Localization.LeanLocalization.GetTranslationText("quit_game"), Lean.Localization.LeanLocalization.GetTranslationText("quit_game_question"), Lean.Localization.LeanLocalization.GetTranslationText("no"), Lean.Localization.LeanLocalization.GetTranslationText("yes"))
			  .setOnButton2Click(() =>
				{
					Application.Quit();
				});

			return false;
		}
	}
}
