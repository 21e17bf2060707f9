/*
 * Shows a purchase confirmation for the ball held in the static ballData, then either spends
 * diamonds and activates that ball or opens the diamond store scene. ballData must be set before
 * this dialog's scene starts, because Start reads it to fill in the image, name and price.
 */
using UnityEngine;
using UnityEngine.UI;
using QuaroNor.UI;
using Lean.Localization;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace QuaroNor.UI {
public class DialogConfirmBuy : Dialog {

	public Image ballImage;
	public Text ballName;
	public Text numberDiamond;
	public static BallData ballData;

	protected override void Start() {
		base.Start ();
		ballImage.sprite = Resources.Load<Sprite> ("balls/preview/" + ballData.iconName);
		ballName.text = ballData.ballName;
		numberDiamond.GetComponentInChildren<Text> ().text = ballData.diamondSpent.ToString();
	}

	public void onClickButtonBuy() {
		// Uses >=, so an exact balance is enough: 50 diamonds buys a 50-diamond ball and leaves 0.
		if (User.main.diamonds >= ballData.diamondSpent) {
			FindObjectOfType<SoundManager> ().playPurchaseSuccessSound ();
			// The price is passed negated, so this call subtracts it.
			Diamond.updateUserDiamond (- ballData.diamondSpent);
			BallHelper.setActive (ballData);
			FindObjectOfType<DiamondUIDirector> ().updateUI ();
			ItemBallSingleScript.updateAllObjects ();
            closeDialog();
		} else if (FindObjectOfType<DialogDiamondStoreScript>() == null) {
			RubyAnalytics.logEventActionLabel ("diamond_shop_open", "location", "Shop", "item", "ball");
			SoundManager.playDefaultSoundOnClick ();
			SceneManager.LoadSceneAsync ("TwistTheBall-PlatformJumper/Scene/DiamondStore", LoadSceneMode.Additive);
            DialogDiamondStoreScript.openOnContinue = false;
			DialogDiamondStoreScript.openWhenNotEnought = true;
		}
	}

	void fadeIn() {
		TransformEffect.zoomAndFadeIn (transform);
	}

	/// <summary>
	/// The dialog lives in its own additively loaded scene, so closing it unloads that scene.
	/// </summary>
	protected override void removeSelf ()
	{
		SceneManager.UnloadSceneAsync ("TwistTheBall-PlatformJumper/Scene/DialogConfirmBuyBall");
	}
   
}

}
