/*
 * Settings screen for ball expansion, jump speed, timing offset and ball size, loaded as its own
 * scene. On start it plays a zoom-and-fade-in, then copies stored PlayerPrefs values onto the
 * sliders and time-mode toggles. Each slider or toggle handler pushes its value into the shared
 * gameManager, player or static song data when they exist, saves it to PlayerPrefs and refreshes
 * its label. Closing fades the panel out, unloads the scene, has gameManager refresh platforms and
 * flushes PlayerPrefs to disk.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class ExpansionSettings : QuaroNor.UI.MonoBehaviorHelper {
   /// <summary>
   /// Only this transform is animated by the fade-in on start and the fade-out on close.
   /// </summary>
   public Transform root;
   public Text textHeadLength, textTailLength;
   public Text textDecrementPerPlatformHead, textDecrementPerSecondHead;
   public Text textDecrementPerPlatformTail, textDecrementPerSecondTail;
   public Text textBasicLength;
   public Text textSpeedOnJump;
   public Text textDeltaTime;
   public Text textBallSize;
   /// <summary>
   /// Each of these objects is switched on over the decrement mode that is not in use for head or
   /// tail, and off over the active one.
   /// </summary>
   public GameObject disablingDecrementByPlatformHead, disablingDecrementByTimeHead;
   public GameObject disablingDecrementByPlatformTail, disablingDecrementByTimeTail;
   public Slider sliderHeadLength, sliderTailLength;
   public Slider sliderDerementPerPlatformHead, sliderDecrementPerSecondHead;
   public Slider sliderDerementPerPlatformTail, sliderDecrementPerSecondTail;
   public Slider sliderBasicLength;
   public Slider sliderSpeedOnJump;
   public Slider sliderDeltaTime;
   public Slider sliderBallSize;
   public Toggle toggleDecrementByPlatformHead, toggleDecrementByTimeHead;
   public Toggle toggleDecrementByPlatformTail, toggleDecrementByTimeTail;

   void Start() {
      fadeIn();
      setupInitialValue();
   }

   /// <summary>
   /// Reads each stored setting, falling back to the given default when the key is absent. Ball
   /// size is read as an int with default 0 and ends at the explicit onBallSizeChanged call, which
   /// also writes it back and applies the scale.
   /// </summary>
   void setupInitialValue() {
      float headLength = PlayerPrefs.GetFloat("headLength", 1f);
      float tailLength = PlayerPrefs.GetFloat("tailLength", 1f);
      float decrementPerPlatformHead = PlayerPrefs.GetFloat("decrementPerPlatformHead", 0.01f);
      float decrementPerSecondHead = PlayerPrefs.GetFloat("decrementPerSecondHead", 0.01f);
      float decrementPerPlatformTail = PlayerPrefs.GetFloat("decrementPerPlatformTail", 0.01f);
      float decrementPerSecondTail = PlayerPrefs.GetFloat("decrementPerSecondTail", 0.01f);
      float basicLength = PlayerPrefs.GetFloat("basicLength", 0);
      float speedOnJump = PlayerPrefs.GetFloat("speedOnJump", 0f);
      float deltaTime = PlayerPrefs.GetFloat("deltaTime", 0f);
      float ballSize = PlayerPrefs.GetInt("ballSize");
      // The stored flag is inverted: 0, also the default, means decrease by platform and 1 means
      // by time, matching what onToggleExpansionDecrement writes.
      bool headExDecreaseByPlatform = PlayerPrefs.GetInt("headExpansionDecreaseByPlatform", 0) == 0;
      bool tailExDecreaseByPlatform = PlayerPrefs.GetInt("tailExpansionDecreaseByPlatform", 0) == 0;
      sliderHeadLength.value = headLength;
      sliderTailLength.value = tailLength;
      sliderDerementPerPlatformHead.value = decrementPerPlatformHead;
      sliderDecrementPerSecondHead.value = decrementPerSecondHead;
      sliderDerementPerPlatformTail.value = decrementPerPlatformTail;
      sliderDecrementPerSecondTail.value = decrementPerSecondTail;
      sliderBasicLength.value = basicLength;
      sliderSpeedOnJump.value = speedOnJump;
      sliderDeltaTime.value = deltaTime;
      sliderBallSize.value = ballSize;
      // Only the time toggles are set here; a stored 1 turns the time toggle on.
      toggleDecrementByTimeHead.isOn = !headExDecreaseByPlatform;
      toggleDecrementByTimeTail.isOn = !tailExDecreaseByPlatform;
      onBallSizeChanged(sliderBallSize);
   }

   /// <summary>
   /// Runs the current value of each listed slider through its handler, then the toggle handler, so
   /// game objects, PlayerPrefs and labels all match the controls.
   /// </summary>
   void applyInitValue() {
      onHeadLengthChanged(sliderHeadLength);
      onTailLengthChanged(sliderTailLength);
      onDecrementPerPlatformHeadChanged(sliderDerementPerPlatformHead);
      onDecrementPerSecondHeadChanged(sliderDecrementPerSecondHead);
      onDecrementPerPlatformTailChanged(sliderDerementPerPlatformTail);
      onDecrementPerSecondTailChanged(sliderDecrementPerSecondTail);
      onJumpSpeedChanged(sliderSpeedOnJump);
      onDeltaTimeChanged(sliderDeltaTime);
      onBallSizeChanged(sliderBallSize);
      onToggleExpansionDecrement();
   }

   private void fadeIn() {
      TransformEffect.zoomAndFadeIn(new Transform[] { root });
   }

   /// <summary>
   /// Sets both the base and current head length, so the new value takes effect at once as well as
   /// being kept as the base; shown to one decimal, e.g. 1.26 becomes "1.3".
   /// </summary>
   public void onHeadLengthChanged(Slider slider) {
      if (gameManager != null) {
         gameManager.headLength = slider.value;
         gameManager.currentHeadLength = slider.value;
      }
      PlayerPrefs.SetFloat("headLength", slider.value);
      textHeadLength.text = slider.value.ToString("0.0");
   }

   public void onTailLengthChanged(Slider slider) {
      if (gameManager != null) {
         gameManager.tailLength = slider.value;
         gameManager.currentTailLength = slider.value;
      }
      PlayerPrefs.SetFloat("tailLength", slider.value);
      textTailLength.text = slider.value.ToString("0.0");
   }

   /// <summary>
   /// Three decimals keep small steps visible, e.g. 0.01 shows as "0.010"; the per-second and tail
   /// handlers below follow the same pattern.
   /// </summary>
   public void onDecrementPerPlatformHeadChanged(Slider slider) {
      if (gameManager != null) {
         gameManager.decrementPerPlatformHead = slider.value;
      }
      PlayerPrefs.SetFloat("decrementPerPlatformHead", slider.value);
      textDecrementPerPlatformHead.text = slider.value.ToString("0.000");
   }
    
   public void onDecrementPerSecondHeadChanged(Slider slider) {
      if (gameManager != null) {
         gameManager.decrementPerSecondHead = slider.value;
      }
      PlayerPrefs.SetFloat("decrementPerSecondHead", slider.value);
      textDecrementPerSecondHead.text = slider.value.ToString("0.000");
   }

   public void onDecrementPerPlatformTailChanged(Slider slider) {
      if (gameManager != null) {
         gameManager.decrementPerPlatformTail = slider.value;
      }
      PlayerPrefs.SetFloat("decrementPerPlatformTail", slider.value);
      textDecrementPerPlatformTail.text = slider.value.ToString("0.000");
   }

   public void onDecrementPerSecondTailChanged(Slider slider) {
      if (gameManager != null) {
         gameManager.decrementPerSecondTail = slider.value;
      }
      PlayerPrefs.SetFloat("decrementPerSecondTail", slider.value);
      textDecrementPerSecondTail.text = slider.value.ToString("0.000");
   }

   /// <summary>
   /// The label uses the raw value, so 15 shows as "15%".
   /// </summary>
   public void onJumpSpeedChanged(Slider slider) {
      if (player != null) {
         player.setAdditionalSpeedOnJump(slider.value);
      }
      PlayerPrefs.SetFloat("speedOnJump", slider.value);
      textSpeedOnJump.text = slider.value.ToString() + "%";
   }

   /// <summary>
   /// Head and tail are handled separately but in the same way, and each reads the platform toggle.
   /// The toggle that is on is made non-interactable and the other one interactable.
   /// </summary>
   public void onToggleExpansionDecrement() {
      print("toggleDecrementByPlatformHead.isOn = " + toggleDecrementByPlatformHead.isOn);
      if (toggleDecrementByPlatformHead.isOn) {
         toggleDecrementByPlatformHead.interactable = false;
         toggleDecrementByTimeHead.interactable = true;

         disablingDecrementByPlatformHead.SetActive(false);
         disablingDecrementByTimeHead.SetActive(true);

         if (gameManager != null) {
            gameManager.headExpansionDecreaseByPlatform = true;
         }
         // 0 stores the by-platform mode; setupInitialValue reads it back the same way.
         PlayerPrefs.SetInt("headExpansionDecreaseByPlatform", 0);
      }
      else {
         toggleDecrementByPlatformHead.interactable = true;
         toggleDecrementByTimeHead.interactable = false;

         disablingDecrementByPlatformHead.SetActive(true);
         disablingDecrementByTimeHead.SetActive(false);

         if (gameManager != null) {
            gameManager.headExpansionDecreaseByPlatform = false;
         }
         // 1 stores the by-time mode.
         PlayerPrefs.SetInt("headExpansionDecreaseByPlatform", 1);
      }

      print("toggleDecrementByPlatformTail.isOn = " + toggleDecrementByPlatformTail.isOn);
       if (toggleDecrementByPlatformTail.isOn) {
         toggleDecrementByPlatformTail.interactable = false;
         toggleDecrementByTimeTail.interactable = true;

         disablingDecrementByPlatformTail.SetActive(false);
         disablingDecrementByTimeTail.SetActive(true);

         if (gameManager != null) {
            gameManager.tailExpansionDecreaseByPlatform = true;
         }
         PlayerPrefs.SetInt("tailExpansionDecreaseByPlatform", 0);
      }
      else {
         toggleDecrementByPlatformTail.interactable = true;
         toggleDecrementByTimeTail.interactable = false;

         disablingDecrementByPlatformTail.SetActive(true);
         disablingDecrementByTimeTail.SetActive(false);

         if (gameManager != null) {
            gameManager.tailExpansionDecreaseByPlatform = false;
         }
         PlayerPrefs.SetInt("tailExpansionDecreaseByPlatform", 1);
      }
   }

   /// <summary>
   /// Stored inverted like the decrement modes: on saves 0 and off saves 1.
   /// </summary>
   public void onToggleTestMode(Toggle toggleTestMode) {
      if (toggleTestMode.isOn) {
         PlayerPrefs.SetInt("testMode", 0);
      }
      else {
         PlayerPrefs.SetInt("testMode", 1);
      }
   }

   public void onBasicLengthChanged(Slider slider) {
      if (gameManager != null) {
         gameManager.basicLength = slider.value;
      }
      PlayerPrefs.SetFloat("basicLength", slider.value);
      textBasicLength.text = slider.value.ToString("0.00");
   }

   /// <summary>
   /// Writes to static song data, so it applies only when a song is loaded; the value is still
   /// saved for later.
   /// </summary>
   public void onDeltaTimeChanged(Slider slider) {
      if (QuaroNor.UI.GameManager.songData != null) {
         QuaroNor.UI.GameManager.songData.offsetTime = slider.value;
      }
      PlayerPrefs.SetFloat("deltaTime", slider.value);
      textDeltaTime.text = slider.value.ToString("0.00");
   }

   /// <summary>
   /// The slider is a percentage added to a scale of 1, e.g. 25 gives changeBallSize(1.25).
   /// </summary>
   public void onBallSizeChanged(Slider slider) {
      if (player != null) {
         player.changeBallSize(1f + slider.value / 100);
      }
      // Stored as an int, so a fractional slider value is truncated, e.g. 12.7 is saved as 12.
      PlayerPrefs.SetInt("ballSize", (int)slider.value);
      textBallSize.text = slider.value.ToString() + "%";    
   }

   public void onClickButtonClose() {
      // Unloading, platform refresh and saving wait until the fade-out tween completes, so the
      // panel animates out before its scene is removed.
      TransformEffect.zoomAndFadeOut(new Transform[] { root }).OnComplete(() => {
         SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/ExpansionSettings");
         if (gameManager != null) {
            // The platform Y position is updated before rendering restarts, so platforms start
            // from the position the new settings give.
            gameManager.updatePlatformPosY();
            gameManager.startRenderPlatforms();
         }
         // Forces the values set by the handlers to be written to disk now.
         PlayerPrefs.Save();
      });
   }
}
