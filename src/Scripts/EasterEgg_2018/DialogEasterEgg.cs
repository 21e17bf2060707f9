/*
 * Dialog that shows the event's eggs and pays a one-time reward of 100 diamonds. Start fills two
 * grids with one item per egg. It treats the reward as claimable only when the claimed flag in
 * PlayerPrefs is still 0 and every egg is collected. The single action button either claims the
 * reward or closes the dialog. Claiming saves the flag, adds the diamonds and animates a diamond
 * icon flying to the diamond counter.
 */
using Lean.Localization;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuaroNor.EasterEgg {
    public class DialogEasterEgg : Dialog {
        public GameObject prefabItemEgg;
        public Transform gridviewEaster;
        public Transform gridviewEgg;
        public Text textReward;
        public GameObject iconDiamond;
        public Text description;

        public Text buttonLabel;

        bool isClaimable;
        int diamondReward = 100;

        protected override void Start() {
            base.Start();

            // Starts true only when the reward has not been claimed; the loop clears it at the
            // first uncollected egg.
            isClaimable = PlayerPrefs.GetInt("claimed_easter_egg_2018", 0) == 0;

            for (int i = 0; i < EasterEggDirector.listEgg.Count; i++) {
                // Positions 0 to 5 go to gridviewEaster and the rest to gridviewEgg, so the ten
                // listed eggs split 6 and 4.
                Transform parent = i < 6 ? gridviewEaster : gridviewEgg;
                var item = Instantiate(prefabItemEgg, parent);
                item.SetActive(true);
                item.GetComponent<ItemDialogEgg>().setData(EasterEggDirector.listEgg[i]);
                if (isClaimable && !EasterEggDirector.isEggCollected(EasterEggDirector.listEgg[i].index)) {
                    isClaimable = false;
                }
            }
            textReward.text = LeanLocalization.GetTranslationText("reward") + " + " + diamondReward;
            // Forces the label's parent to resize to the new text at once.
            LayoutRebuilder.ForceRebuildLayoutImmediate(textReward.transform.parent.GetComponent<RectTransform>());

            // When the reward is not claimable, the button keeps the label it already has.
            if (isClaimable) {
                buttonLabel.text = LeanLocalization.GetTranslationText("claim");
            }

            if(PlayerPrefs.GetInt("claimed_easter_egg_2018") == 1) {
                description.text = "You have completed event Easter Egg, next event will coming soon";
            }
        }

        public void onClickButton() {
            if (isClaimable) {
                SoundManager.playDefaultSoundOnClick();
                // Cleared before paying so that a second click takes the close branch instead of
                // paying again.
                isClaimable = false;
                PlayerPrefs.SetInt("claimed_easter_egg_2018", 1);
                PlayerPrefs.Save();
                Diamond.updateUserDiamond(diamondReward);
                buttonLabel.text = LeanLocalization.GetTranslationText("close");
                description.text = "You have completed event Easter Egg, next event will coming soon";

                runEffectCollectingDiamond();

            }
            else {
                onClickButtonClose();
            }
        }

        void runEffectCollectingDiamond() {
            // With no diamond counter present there is no target, so the sound and the flight are
            // skipped; the diamonds were already added.
            if (FindObjectOfType<UI.DiamondUIDirector>() == null) {
                return;
            }
            FindObjectOfType<SoundManager>().playClaimRewardSound();
            var originTarget = FindObjectOfType<UI.DiamondUIDirector>().gameObject;
            // A copy of the counter is made under the dialog, keeping its world position, and
            // shows the original's text while the original is hidden.
            var targetTransform = Instantiate(originTarget, transform, true).transform;

            targetTransform.GetComponentInChildren<Text>().text = originTarget.GetComponentInChildren<Text>().text;
            LayoutRebuilder.ForceRebuildLayoutImmediate(targetTransform.GetComponent<RectTransform>());
            originTarget.SetActive(false);
            var clone = Instantiate(iconDiamond, transform, true).transform;
            // The flight target is the copy's Icon child, converted into the dialog's local space.
            var localPos = transform.InverseTransformPoint(targetTransform.Find("Icon").position);
            var animTime = .4f;
            clone.DOScale(2, animTime);
            // Stage one grows the icon to 2x while moving it to the dialog centre in 0.4 s. Stage
            // two waits 0.5 s, then shrinks it to 0.4 while moving it to the target, X with a
            // linear ease.
            clone.DOLocalMove(Vector3.zero, animTime).OnComplete(() => {
                var delayTime = .5f;
                clone.DOScale(.4F, animTime).SetDelay(delayTime).SetEase(Ease.InExpo);
                clone.DOLocalMoveX(localPos.x, animTime).SetDelay(delayTime).SetEase(Ease.Linear);
                // On arrival, counters refresh and the original is shown again. The copy is
                // destroyed, and the clone is destroyed after its 0.2 s fade.
                clone.DOLocalMoveY(localPos.y, animTime).SetDelay(delayTime).OnComplete(() => {
                    FindObjectOfType<SoundManager>().playGemsSound();
                    UI.DiamondUIDirector.updateAllObjects();
                    originTarget.SetActive(true);

                    Destroy(targetTransform.gameObject);
                    clone.GetComponent<Image>().DOFade(0, .2f);
                    Destroy(clone.gameObject, .5f);
                });
            });
        }

        protected override void removeSelf() {
            SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogEasterEgg");
        }
    }
}
