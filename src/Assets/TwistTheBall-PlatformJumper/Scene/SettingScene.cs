/*
 * Drives a settings screen loaded as its own scene. The screen slides and fades its widgets in,
 * lets the player switch language and toggle sound effects, and swaps between a settings panel and
 * a credits panel. setupAppearanceValues records each widget's resting position and then pushes
 * the widget off-screen, so every later move-in or move-out tween targets or offsets from those
 * recorded values. sceneState gates the back action: it stays Pending while animations run and
 * becomes Settings or Credit only inside tween completion callbacks. Leaving unloads this scene
 * and calls startAppearanceEffect on a Songbook object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using Lean.Localization;
using DG.Tweening;

namespace QuaroNor.UI {
	public class SettingScene : MonoBehaviorHelper, BackPressListener {
		
		/// <summary>
		/// Pending makes onClickButtonBack ignore input; Settings and Credit are only assigned when
		/// the matching slide-in tween completes.
		/// </summary>
		private enum SceneState {
			Settings,
			Credit,
			Pending
		}

		public GameObject languageItemPrefab;
		public Transform languageSettingHorizView;
		public GameObject buttonSoundFxOn;
		public GameObject buttonSoundFxOff;
		public RectTransform bottomBg;
		public RectTransform bottomLine;
		public Transform buttonBack;
		public Transform subtitleLanguage;
		public Transform subtitleSoundfx;
		public Transform buttonGroup;
		public CanvasGroup backgroundGroup;
		public List<CanvasGroup> fadingObjects;
		public Transform creditGroup;
		public CanvasGroup iconGroup;
		public Text sceneTitle;

		private LanguageItem currentLanguageItem;
		/// <summary>
		/// An entry whose languageCode equals LeanLocalization.CurrentLanguage starts selected and
		/// becomes currentLanguageItem.
		/// </summary>
		private List<LanguageItemData> languageItemData = new List<LanguageItemData>() {
			new LanguageItemData("VI").setName("Tiếng Việt").setFlag("flag_vietnam").setCulture("vi-VN"),
			new LanguageItemData("EN").setName("English").setFlag("flag_english").setCulture("en"),
		};
		/// <summary>
		/// Starts Pending, so back presses are ignored until the first moveInSettings finishes.
		/// </summary>
		private SceneState sceneState = SceneState.Pending;

		/// <summary>
		/// Created lazily by restorePurchase and kept after success, so a second call only shows
		/// the "already restored" message; it is set back to null on failure so the player can
		/// retry.
		/// </summary>
		private IAPDiaMondManager iap;

		/// <summary>
		/// Resting X positions captured before the widgets are moved off-screen; move-in tweens
		/// return to them and move-out tweens offset from them.
		/// </summary>
		private float horizViewPosXIn;
		/// <summary>
		/// Full height of the bottom background, restored by expandBackground and hideCredit after
		/// it has been collapsed to the line height.
		/// </summary>
		private float bgHeight;
		private float buttonBackPosXIn;
		private float subtitleLanguagePosXIn;
		private float subtitleSoundfxPosXIn;
		private float soundfxButtonPosXIn;

		private void Start () {
			buttonBack.GetComponent<Button>().onClick.AddListener(delegate() {
				onClickButtonBack ();
			});

			// A missing "sound_fx" key defaults to 1, so sound effects start on.
			if (PlayerPrefs.GetInt ("sound_fx", 1) == 1) {
				buttonSoundFxOn.SetActive (true);
				buttonSoundFxOff.SetActive (false);

			} else {
				buttonSoundFxOn.SetActive (false);
				buttonSoundFxOff.SetActive (true);
			}
			setupListLanguageItem ();

			setupAppearanceValues ();
			startAppearanceEffect ();
		}

		/// <summary>
		/// Worked offsets: buttonGroup children move 1080 right, both subtitles 648 left (1080 ×
		/// 0.6), the sound button's parent 540 right, and the back button 300 left. The background
		/// is shrunk to bottomLine's height, so only a line shows until expandBackground runs.
		/// </summary>
		void setupAppearanceValues() {
			for (int i = 0; i < buttonGroup.childCount; i++) {
				buttonGroup.GetChild (i).localPosition += Vector3.right * 1080;
			}
			foreach (CanvasGroup cvGroup in fadingObjects) {
				cvGroup.alpha = 0;
			}
			horizViewPosXIn = languageSettingHorizView.localPosition.x;
			languageSettingHorizView.localPosition += Vector3.right * 1080;
			bgHeight = bottomBg.sizeDelta.y;
			bottomBg.sizeDelta = new Vector2 (bottomBg.sizeDelta.x, bottomLine.sizeDelta.y);
			buttonBackPosXIn = buttonBack.localPosition.x;
			buttonBack.localPosition += Vector3.left * 300;
			subtitleLanguagePosXIn = subtitleLanguage.localPosition.x;
			subtitleLanguage.localPosition += Vector3.left * 1080 * 0.6f;
			subtitleSoundfxPosXIn = subtitleSoundfx.localPosition.x;
			subtitleSoundfx.localPosition += Vector3.left * 1080 * 0.6f;
			soundfxButtonPosXIn = buttonSoundFxOn.transform.parent.localPosition.x;
			buttonSoundFxOn.transform.parent.localPosition += Vector3.right * 1080 / 2;
			backgroundGroup.alpha = 0;
		}

		/// <summary>
		/// When the background is already fully opaque, fades and slides start together. Otherwise
		/// the steps run in a chain: objects fade in, then the background grows to bgHeight, then
		/// the settings slide in. In both cases the back button and background fade start
		/// immediately.
		/// </summary>
		public void startAppearanceEffect() {
			if (backgroundGroup.alpha == 1) {
				fadeInObjects ();
				moveInSettings ();
				buttonBack.DOLocalMoveX (buttonBackPosXIn, 0.3f);
			} else {
				fadeInObjects (delegate() {
					expandBackground(delegate() {
						moveInSettings();
					});
				});
				buttonBack.DOLocalMoveX (buttonBackPosXIn, 0.3f);
				backgroundGroup.DOFade (1f, 0.2f);
			}
		}

		/// <summary>
		/// Only the last tween carries onComplete; all tweens start together with the same 0.3 s
		/// duration, so it fires once every object is faded in. With an empty list the callback
		/// never runs.
		/// </summary>
		void fadeInObjects(TweenCallback onComplete = null) {
			for (int i = 0; i < fadingObjects.Count; i++) {
				Tweener tween = fadingObjects[i].DOFade (1, 0.3f);
				if (i == fadingObjects.Count - 1) {
					tween.OnComplete(onComplete);
				}
			}
		}

		void expandBackground(TweenCallback onComplete) {
			bottomBg.DOSizeDelta (new Vector2 (bottomBg.sizeDelta.x, bgHeight), 0.3f)
				.OnComplete (onComplete);
		}

		/// <summary>
		/// sceneState becomes Settings when the language view arrives, which re-enables the back
		/// action.
		/// </summary>
		void moveInSettings() {
			subtitleLanguage.DOLocalMoveX (subtitleLanguagePosXIn, 0.3f);
			subtitleSoundfx.DOLocalMoveX (subtitleSoundfxPosXIn, 0.3f);
			buttonSoundFxOn.transform.parent.DOLocalMoveX (soundfxButtonPosXIn, 0.3f);
			languageSettingHorizView.DOLocalMoveX (horizViewPosXIn, 0.3f)
				.OnComplete (delegate {
					sceneState = SceneState.Settings;
				});

			for (int i = 0; i < buttonGroup.childCount; i++) {
				// Children return to X 0 with a delay of (i-1) × 0.1 s, which gives -0.1, 0 and
				// 0.1 s for the first three.
				buttonGroup.GetChild (i).DOLocalMoveX (0, 0.3f)
					.SetDelay ((i-1) * 0.1f);
			}
		}


		/// <summary>
		/// The slide-out and the collapse start together, but the collapse waits 0.25 s, so it ends
		/// at 0.55 s. The background and objects then fade out, and onComplete runs when the last
		/// fading object finishes.
		/// </summary>
		public void startDisappearanceEffect(TweenCallback onComplete = null) {
			moveOutSettings (null);
			collapseBackground (delegate() {
				backgroundGroup.DOFade (0f, 0.2f).SetEase(Ease.InQuad);
				fadeOutObjects (onComplete);
			});
		}

		void fadeOutObjects(TweenCallback onComplete) {
			for (int i = 0; i < fadingObjects.Count; i++) {
				Tweener tween = fadingObjects[i].DOFade (0, 0.3f).SetEase(Ease.InQuad);
				if (i == fadingObjects.Count - 1) {
					tween.OnComplete(onComplete);
				}
			}
		}

		void collapseBackground(TweenCallback onComplete) {
			bottomBg.DOSizeDelta (new Vector2 (bottomBg.sizeDelta.x, bottomLine.sizeDelta.y), 0.3f)
				.SetDelay(0.25f)
				.SetEase(Ease.InQuad)
				.OnComplete (onComplete);
		}

		/// <summary>
		/// onComplete rides on the last buttonGroup child, which has the largest delay. With three
		/// children that tween ends at 0.4 s, after the 0.3 s subtitle moves. If buttonGroup has no
		/// children, it never fires.
		/// </summary>
		void moveOutSettings(TweenCallback onComplete = null) {
			subtitleLanguage.DOLocalMoveX (subtitleLanguagePosXIn - 1080 * 0.6f, 0.3f).SetEase(Ease.InQuad);
			subtitleSoundfx.DOLocalMoveX (subtitleSoundfxPosXIn - 1080 * 0.6f, 0.3f).SetEase(Ease.InQuad);
			// +540 mirrors the 1080 / 2 offset used in setupAppearanceValues.
			buttonSoundFxOn.transform.parent.DOLocalMoveX (soundfxButtonPosXIn +540, 0.3f).SetEase(Ease.InQuad);
			languageSettingHorizView.DOLocalMoveX (horizViewPosXIn - 1080, 0.3f).SetEase(Ease.InQuad);

			for (int i = 0; i < buttonGroup.childCount; i++) {
				Tweener tween = buttonGroup.GetChild (i).DOLocalMoveX (-1080, 0.3f)
					.SetDelay ((i-1) * 0.1f).SetEase(Ease.InQuad);

				if (i == buttonGroup.childCount - 1) {
					tween.OnComplete(onComplete);
				}
			}
		}

		void setupListLanguageItem() {
			foreach (LanguageItemData lgItemData in languageItemData) {
				GameObject languageItemObject = Instantiate (languageItemPrefab);
				languageItemObject.transform.SetParent (languageSettingHorizView);
				// Scale is reset after parenting so the item keeps its prefab size inside the
				// horizontal view.
				languageItemObject.transform.localScale = Vector3.one;

				LanguageItem languageItem = languageItemObject.GetComponent<LanguageItem> ();
				languageItem.setData (lgItemData);
				// languageItem is declared inside the loop, so each listener captures its own
				// item.
				languageItemObject.GetComponentInChildren<Button> ().onClick.AddListener (delegate() {
					onClickLanguageItem (languageItem);
				});

				if (lgItemData.languageCode.Equals (LeanLocalization.CurrentLanguage)) {
					languageItem.setSelected (true);
					currentLanguageItem = languageItem;
				} else {
					languageItem.setSelected (false);
				}
			}
		}

		/// <summary>
		/// Clicking the already-selected item does nothing. Otherwise the highlight moves, and the
		/// localization source is loaded before the current language is switched, followed by the
		/// culture.
		/// </summary>
		public void onClickLanguageItem(LanguageItem item) {
			if (!item.Equals (currentLanguageItem)) {
				RubyAnalytics.logEventAction ("change_language", "language", item.data.languageCode);
				currentLanguageItem.setSelected (false);
				item.setSelected (true);
				currentLanguageItem = item;

				LeanLocalizationLoader localizationLoader = FindObjectOfType<LeanLocalizationLoader> ();
				localizationLoader.LoadFromSource (item.data.languageCode);

				LeanLocalization localization = FindObjectOfType<LeanLocalization> ();
				localization.SetCurrentLanguage (item.data.languageCode);

				LeanLocalization.SetCurrentCulture(item.data.cultureName);
			}
		}

		public void resetTutorial() {
			TutorialController.setLaunchedTutorial (false);
			DialogUtil.showDialogConfirm ("Information", "The tutorial has been reset", "Got it");
		}

		/// <summary>
		/// On Android a successful init counts as the restore. On iOS, init must succeed first,
		/// then restorePurchasesIOS reports the outcome. Any other platform only gets a message.
		/// </summary>
		public void restorePurchase() {
			if (Application.platform == RuntimePlatform.Android) {
				if(iap == null) {
					iap = new IAPDiaMondManager ();
					iap.init (delegate {
						DialogUtil.showDialogConfirm("Information", "Your purchases are restored", "OK");
					}, delegate {
						DialogUtil.showDialogConfirm("Error", "The restoration process failed, please try again later", "OK");
						iap = null;
					});
				} else {
					DialogUtil.showDialogConfirm("Information", "Your purchases have already restored", "OK");
				}
			} else if(Application.platform == RuntimePlatform.IPhonePlayer) {
				if(iap == null) {
					iap = new IAPDiaMondManager ();
					iap.init (delegate {
						iap.restorePurchasesIOS (delegate(bool isSuccess) {
							if(isSuccess) {
								DialogUtil.showDialogConfirm("Information", "Your purchases are restored", "OK");
							} else {
								DialogUtil.showDialogConfirm("Error", "The restoration process failed, please try again later", "OK");
								iap = null;
							}
						});
					}, delegate {
						DialogUtil.showDialogConfirm("Error", "The IAP initialization failed, please try again later", "OK");	
						iap = null;
					});
				} else {
					DialogUtil.showDialogConfirm("Information", "Your purchases have already restored", "OK");
				}
			} else {
				DialogUtil.showDialogConfirm("Information", "Does not support IAP on this platform", "OK");
			}
		}

		/// <summary>
		/// Does nothing beyond the analytics event on platforms other than Android and iOS.
		/// </summary>
		public void rateGame() {
			RubyAnalytics.logEventCount ("rate_button_open");
			if (Application.platform == RuntimePlatform.Android) {
				MNAndroidNative.RedirectStoreRatingPage("market://details?id=" + Constant.ANDROID_APP_ID);
			} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
				MNIOSNative.RedirectToAppStoreRatingPage(string.Empty);
			}
		}

		public void sendFeedback() {
			string email = "feedback@quaronor.example";
			string subject = MyEscapeURL("Elvorio QuaroNor Feedback");
			string body = MyEscapeURL("");
			Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
		}

		string MyEscapeURL (string url)
		{
			return WWW.EscapeURL(url).Replace("+","%20");
		}

		/// <summary>
		/// The title text is swapped between fade-out and fade-in. After the settings slide out,
		/// sceneState becomes Credit, the background grows by 200 relative to its current size, and
		/// the credit children slide in from 1080 right with delays of 0.2 + i × 0.1 s (0.2, 0.3,
		/// 0.4 s).
		/// </summary>
		public void showCredit() {
			sceneState = SceneState.Pending;
			fadeOutObjects (delegate {
				sceneTitle.text = LeanLocalization.GetTranslationText("credit");
				fadeInObjects();
			});
			moveOutSettings (delegate {
				sceneState = SceneState.Credit;
				bottomBg.DOSizeDelta (new Vector2 (0, 200), 0.3f).SetRelative ().SetEase (Ease.OutQuad);
				for (int i = 0; i < creditGroup.childCount; i++) {
					Transform t = creditGroup.GetChild (i);
					// The layout is rebuilt before offsetting, so each child's localPosition is
					// final when 1080 is added.
					LayoutRebuilder.ForceRebuildLayoutImmediate (t.GetComponent<RectTransform>());
					t.localPosition += Vector3.right * 1080;
					t.DOLocalMoveX (0, 0.2f).SetDelay (0.2f + i * 0.1f);
				}
				// From() makes the icons fade from 0 up to their current alpha.
				iconGroup.DOFade (0, 0.3f).From().SetDelay (0.3f);
				creditGroup.gameObject.SetActive (true);
				creditGroup.GetComponent<CanvasGroup> ().alpha = 1;
			});
			// Runs immediately, before any of the callbacks above, so the credit layout is sized
			// before the animation starts.
			LayoutRebuilder.ForceRebuildLayoutImmediate (creditGroup.GetComponent<RectTransform>());
		}

		/// <summary>
		/// The background grows back to bgHeight while the credits fade out. The credits are
		/// deactivated only when that fade completes, and moveInSettings then sets sceneState back
		/// to Settings.
		/// </summary>
		public void hideCredit() {
			sceneState = SceneState.Pending;
			fadeOutObjects (delegate {
				sceneTitle.text = LeanLocalization.GetTranslationText("settings");
				fadeInObjects();
			});
			bottomBg.DOSizeDelta (new Vector2 (bottomBg.sizeDelta.x, bgHeight), 0.3f).SetEase(Ease.OutQuad);
			creditGroup.GetComponent<CanvasGroup> ().DOFade (0, 0.3f).OnComplete (delegate {
				creditGroup.gameObject.SetActive (false);
				moveInSettings ();
			});
		}

		/// <summary>
		/// Flips the stored flag and the visible button, then saves at once so the choice survives
		/// a restart.
		/// </summary>
		public void toggleSoundFx() {
			if (PlayerPrefs.GetInt ("sound_fx", 1) == 1) {
				buttonSoundFxOn.SetActive (false);
				buttonSoundFxOff.SetActive (true);
				PlayerPrefs.SetInt ("sound_fx", 0);
				RubyAnalytics.logEventAction ("settings_sfx", "state", "off");
			} else {
				buttonSoundFxOn.SetActive (true);
				buttonSoundFxOff.SetActive (false);
				PlayerPrefs.SetInt ("sound_fx", 1);
				RubyAnalytics.logEventAction ("settings_sfx", "state", "on");
			}
			PlayerPrefs.Save ();
		}

		public bool onBackPress ()
		{
			return onClickButtonBack ();
		}

		/// <summary>
		/// Returns true only when the settings screen starts closing. In Credit it returns to
		/// settings and reports false, and while Pending it ignores the press.
		/// </summary>
		public bool onClickButtonBack() {
			Debug.Log ("Settings scene:onClickButtonBack");
			if (sceneState == SceneState.Settings) {
				sceneState = SceneState.Pending;
				soundManager.playBtnDefaultSound();
				buttonBack.DOLocalMoveX (buttonBackPosXIn - 300, 0.3f).SetEase(Ease.InQuad);
				startDisappearanceEffect (delegate {
					// The scene is unloaded by its path name only after every fade has finished,
					// and Songbook is then animated back in.
					SceneManager.UnloadSceneAsync ("TwistTheBall-PlatformJumper/Scene/SettingScene");
					FindObjectOfType<Songbook>().startAppearanceEffect();
				});
				return true;
			} else if (sceneState == SceneState.Credit) {
				hideCredit ();
				return false;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Registered only while enabled, so hardware back presses reach this screen just while it
		/// is active.
		/// </summary>
		void OnEnable() {
			BackPressHandler.addListener (this);
		}

		void OnDisable() {
			BackPressHandler.removeListener (this);
		}
   
   }
}
