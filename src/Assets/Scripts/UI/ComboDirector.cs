/*
 * Shows combo and score feedback over the game view: a combo fill bar with 2x, 3x and 4x bonus
 * labels, a timed greeting text, and short-lived "+N" labels. Each label is copied from a prefab
 * into this object, rises into place, fades and destroys itself, and takes its color from the game
 * manager's combo palette when the combo level is above zero.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QuaroNor.UI
{
    public class ComboDirector : MonoBehaviorHelper
    {
        public GameObject comboGainPrefab;
        public GameObject scoreGainPrefab;
        public Text comboGreeting;
        public Image comboProgress;
        public Transform label2x;
        public Transform label3x;
        public Transform label4x;

        private float progressHeight;
        private Transform lastLabel;

        void Start()
        {
            progressHeight = this.comboProgress.GetComponentInParent<RectTransform>().sizeDelta.y;
        }

        internal void fillProgress(int numberCombo)
        {
            // A full bar equals 15 combos; with 7 combos the target is 7 / 15 ≈ 0.47.
            var percent = Mathf.Clamp01(numberCombo / 15f);
            // Being speed-based, 1.2 is a rate in fill units per second rather than a duration.
            comboProgress.DOFillAmount(percent, 1.2f).SetSpeedBased();
            Transform bonusLabel = null;
            if (numberCombo == 15)
            {
                bonusLabel = label4x;
            }
            else if (numberCombo == 10)
            {
                bonusLabel = label3x;
            }
            else if (numberCombo == 5)
            {
                bonusLabel = label2x;
            }
            // Labels change only at exactly 5, 10 and 15, where the new one grows to 2× and the
            // previous one returns to 1×; a combo of 0 resets the enlarged one, and other values
            // leave the labels alone.
            if (bonusLabel != null)
            {
                if (lastLabel != null)
                {
                    lastLabel.DOScale(1f, 0.3f);
                }
                bonusLabel.DOScale(2f, 0.3f);
                lastLabel = bonusLabel;
            }
            else if (numberCombo == 0 && lastLabel != null)
            {
                lastLabel.DOScale(1f, 0.3f);
                lastLabel = null;
            }

        }

        internal void fadeInComboGreeting(string message)
        {
            comboGreeting.text = message;
            comboGreeting.gameObject.SetActive(true);
            // Killing tweens on the CanvasGroup restarts the sequence, so a new greeting does not
            // get hidden by an earlier fade-out.
            DOTween.Kill(comboGreeting.GetComponent<CanvasGroup>());
            comboGreeting.GetComponent<CanvasGroup>().alpha = 0;
            comboGreeting.GetComponent<CanvasGroup>().DOFade(1, 0.3f).OnComplete(() =>
            {
                comboGreeting.GetComponent<CanvasGroup>().DOFade(0, 0.3f).SetDelay(1.5f).OnComplete(() =>
               {
                   comboGreeting.gameObject.SetActive(false);
               });
            });
        }
        internal void fadeInComboGain(int combo)
        {
            GameObject comboGain = Instantiate(comboGainPrefab, transform, false);
            comboGain.GetComponent<Text>().text = "Perfect +" + combo;
            if (gameManager.comboLevel > 0)
            {
                // The palette is indexed from combo level 1, and 1 is added to the alpha so that
                // the label stays visible.
                comboGain.GetComponent<Text>().color = gameManager.colorsCombo[gameManager.comboLevel - 1] + new Color(0, 0, 0, 1);
            }
            // From() makes the label rise from 250 units below to its spawn position in 0.2 s,
            // while the fade brings it in from 0; 0.3 s later it fades out over 0.2 s and is
            // destroyed.
            comboGain.transform.DOLocalMoveY(comboGain.transform.localPosition.y - 250, 0.2f).From();
            comboGain.GetComponent<CanvasGroup>().DOFade(0, 0.1f).From().OnComplete(() =>
            {
                comboGain.GetComponent<CanvasGroup>().DOFade(0, 0.2f).SetDelay(0.3f).OnComplete(() =>
                {
                    Destroy(comboGain);
                });
            });
        }
        internal void fadeInScoreGain(int score)
        {
            GameObject scoreGain = Instantiate(scoreGainPrefab, transform, false);
            scoreGain.GetComponent<Text>().text = "+" + score;
            if (gameManager.comboLevel > 0)
            {
                scoreGain.GetComponent<Text>().color = gameManager.colorsCombo[gameManager.comboLevel - 1] + new Color(0, 0, 0, 1);
            }
            scoreGain.transform.DOLocalMoveY(scoreGain.transform.localPosition.y - 250, 0.2f).From();
            scoreGain.GetComponent<CanvasGroup>().DOFade(0, 0.1f).From().OnComplete(() =>
            {
                scoreGain.GetComponent<CanvasGroup>().DOFade(0, 0.2f).SetDelay(0.3f).OnComplete(() =>
                {
                    Destroy(scoreGain);
                });
            });
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
