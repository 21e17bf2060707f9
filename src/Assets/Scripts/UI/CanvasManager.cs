/*
 * Drives the gameplay overlay canvas: the menu fade and tap-to-start, the score text, the
 * checkpoint progress bar, the diamond counter, the combo group and the easter-egg shelf. The
 * checkpoint bar, diamond group and combo group slide in and out, and their on-screen positions
 * must first be recorded by setAppearanceValues. Reward feedback is built from seed prefabs that
 * are parked at the player's ball and copied into seedGroup. iTween flies each copy along a
 * two-point path and then calls an onCompleteAnim method on this object, which updates the bar,
 * lights a checkpoint star or credits a diamond. Game-end and continue events from GameManager,
 * and left/right touches from InputTouch, are wired in OnEnable.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuaroNor.UI
{
    public class CanvasManager : MonoBehaviorHelper
    {
        public GameObject menu;
        [SerializeField]
        Text score;
        [SerializeField]
        Text textStart;

        [SerializeField]
        GameObject diamond;
        [SerializeField]
        GameObject checkPointProgress;
        [SerializeField]
        GameObject progressSeedPrefab;
        [SerializeField]
        GameObject starSeedPrefab;
        [SerializeField]
        GameObject diamondSeedPrefab;
        [SerializeField]
        GameObject comboGroup;
        [SerializeField]
        Transform seedGroup;

        public Transform easterEggGroup;

        /// <summary>
        /// Running score shown in the score text; Add1Point and setPoint keep the two in step.
        /// </summary>
        private int m_point;
        /// <summary>
        /// Set by readyToTap and cleared by gettingReady; OnTouch starts a game only while it is
        /// true.
        /// </summary>
        bool isReadyToTap;
        float checkPointProgressWidth;
        Transform progressHandler;
        Vector3 worldSize;
        /// <summary>
        /// Makes the one-time fakeSeed coroutine run only on the first readyToTap.
        /// </summary>
        bool isSeedInitialized;

        /// <summary>
        /// On-screen local X positions recorded by setAppearanceValues and by Start; the slide
        /// tweens return to them.
        /// </summary>
        float songProgressXIn;
        float diamondGroupXIn;
        float comboGroupXIn;
        float easterGroupPosXIn;

        void Awake()
        {
            m_point = 0;
            // The score and start texts are looked up by object name when they are not assigned in
            // the inspector.
            if (score == null)
            {
                score = transform.Find("Score").GetComponent<Text>();
            }
            this.score.text = m_point.ToString();
            if (textStart == null)
            {
                textStart = GameObject.Find("TextStart").GetComponent<Text>();
            }
            // Needs a Camera on this object or a parent; worldSize then scales the random
            // midpoints of the seed flights.
            calculateDeviceSizeInWorldSize();
        }

        /// <summary>
        /// Must run while the three groups are at their on-screen positions and before moveIn or
        /// moveOut, because those read the recorded X values.
        /// </summary>
        public void setAppearanceValues()
        {
            songProgressXIn = checkPointProgress.transform.localPosition.x;
            diamondGroupXIn = diamond.transform.localPosition.x;
            comboGroupXIn = comboGroup.transform.localPosition.x;

            setDisappeared();
        }

        public void setDisappeared()
        {
            checkPointProgress.SetActive(false);
            comboGroup.SetActive(false);
            diamond.SetActive(false);

            // The offsets are added to the current position, so a group at its recorded X ends 0.7
            // expanded widths to the right (progress) or 0.5 to the left (diamond, combo).
            checkPointProgress.transform.localPosition += Vector3.right * 0.7f * Device.expandedWidth;
            diamond.transform.localPosition += Vector3.right * -0.5f * Device.expandedWidth;
            comboGroup.transform.localPosition += Vector3.right * -0.5f * Device.expandedWidth;
        }

        public void moveIn()
        {
            checkPointProgress.SetActive(true);
            diamond.SetActive(true);

            checkPointProgress.transform.DOLocalMoveX(songProgressXIn, 0.3f);
            diamond.transform.DOLocalMoveX(diamondGroupXIn, 0.3f);
            // The combo group starts 0.2 s after the others and is activated only when its tween
            // begins, so it stays hidden during the delay.
            comboGroup.transform.DOLocalMoveX(comboGroupXIn, 0.3f).OnStart(() =>
            {
                comboGroup.SetActive(true);
            }).SetDelay(0.2f);
        }

        /// <summary>
        /// Tweens each group to the same offset positions that setDisappeared uses; the diamond
        /// tween is delayed 0.2 s and hides the groups when it finishes.
        /// </summary>
        public void moveOut()
        {
            checkPointProgress.transform.DOLocalMoveX(songProgressXIn + 0.7f * Device.expandedWidth, 0.3f);
            comboGroup.transform.DOLocalMoveX(comboGroupXIn - 0.5f * Device.expandedWidth, 0.3f);
            diamond.transform.DOLocalMoveX(diamondGroupXIn - 0.5f * Device.expandedWidth, 0.3f)
                .SetDelay(0.2f).OnComplete(() =>
                {
                    setDisappeared();
                });
        }

        /// <summary>
        /// Needs gameManager.mainTrack to hold at least two checkpoints, and each checkpoint index
        /// must have a following note.
        /// </summary>
        internal void initProgressBar()
        {
            checkPointProgressWidth = checkPointProgress.transform.Find("Bg").GetComponent<RectTransform>().sizeDelta.x;
            print("checkPoint width = " + checkPointProgressWidth);

            progressHandler = checkPointProgress.transform.Find("Handler");

            List<int> checkpoints = gameManager.mainTrack.checkPoints;
            var notes = gameManager.mainTrack.notes;
            for (int i = 0; i < 2; i++)
            {
                int checkpoint = checkpoints[i];
                // A marker sits at the midpoint between the checkpoint note and the next note;
                // with notes at 10 and 12 and a last note at 99, startTime is 11 and percent is 11
                // / 100 = 0.11.
                float startTime = (notes[checkpoint].time + notes[checkpoint + 1].time) / 2f;
                // The +1 keeps the divisor above zero; with a bar width of 500 the marker above
                // lands at x = 0.11 × 500 = 55.
                float percent = startTime / (notes[notes.Count - 1].time + 1);
                print("startTime = " + startTime + ", percent + " + percent);
                var point = checkPointProgress.transform.Find("CheckPoint").GetChild(i);
                var position = point.localPosition;
                position.x = percent * checkPointProgressWidth;
                point.localPosition = position;
            }
        }

        private void calculateDeviceSizeInWorldSize()
        {
            // The top-right corner of the screen projected to world space gives the extent of the
            // view, used to spread the seed flights.
            this.worldSize = GetComponentInParent<Camera>().ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
            print("worldSize = " + this.worldSize);
        }

        /// <summary>
        /// Subscriptions are paired with OnDisable so that a disabled canvas gets no touch or game
        /// events.
        /// </summary>
        void OnEnable()
        {
            InputTouch.OnTouchLeft += OnTouch;
            InputTouch.OnTouchRight += OnTouch;
            GameManager.OnGameEnded += OnGameEnded;
            GameManager.OnGameContinue += OnGameContinue;
        }

        void OnDisable()
        {
            InputTouch.OnTouchLeft -= OnTouch;
            InputTouch.OnTouchRight -= OnTouch;
            GameManager.OnGameEnded -= OnGameEnded;
            GameManager.OnGameContinue -= OnGameContinue;
        }

        /// <summary>
        /// Left and right touches both come here; touches during play are ignored.
        /// </summary>
        void OnTouch()
        {
            if (GameManager.isPlaying)
            {
                return;
            }
            if (isReadyToTap)
            {
                // The touch event alone is not enough: a key or mouse press has to be detected in
                // the same frame.
                if (Input.anyKeyDown || Input.GetMouseButton(0))
                {
                    score.gameObject.SetActive(true);
                    fadeOutMenu();
                    this.showComboGroup();
                }
            }
        }
        public void hideScore()
        {
            score.gameObject.SetActive(false);
        }
        public void showScore()
        {
            score.gameObject.SetActive(true);
        }

        public void showComboGroup()
        {
            comboGroup.SetActive(true);

        }

        public void hideComboGroup()
        {
            comboGroup.SetActive(false);
        }

        private void OnGameEnded()
        {
            OnGameOver();
        }

        void Start()
        {
            this.textStart.gameObject.SetActive(true);
            this.score.gameObject.SetActive(false);

            // The easter-egg shelf starts 150 units to the right of its recorded position;
            // runEffectCollectEasterEgg slides it in and back out.
            easterGroupPosXIn = easterEggGroup.localPosition.x;
            this.easterEggGroup.localPosition += Vector3.right * 150f;
        }
        /// <summary>
        /// Starts the game first and only then fades the menu's CanvasGroup out over 0.3 s.
        /// </summary>
        private void fadeOutMenu()
        {
            gameManager.OnGameStart();
            menu.GetComponent<CanvasGroup>().DOFade(0f, 0.3f);
        }

        /// <summary>
        /// Tapping is re-enabled as the fade-in begins, after its 0.1 s delay.
        /// </summary>
        public void startFadeInMenu()
        {
            base.gameObject.SetActive(true);
            menu.GetComponent<CanvasGroup>().DOFade(1f, 0.3f).SetDelay(0.1f)
                .OnStart(() =>
                {
                    canvasManager.readyToTap();
                });
        }

        private void OnGameOver()
        {
            score.gameObject.SetActive(false);
            menu.SetActive(false);
            // Destroy takes effect at the end of the frame, so the children stay in place and the
            // index loop visits every seed.
            for (int i = 0; i < seedGroup.childCount; i++)
            {
                Destroy(seedGroup.GetChild(i).gameObject);
            }
        }
        /// <summary>
        /// Shows the menu again and lights the stars for the checkpoints already reached.
        /// </summary>
        public void OnGameContinue()
        {
            menu.SetActive(true);
            setProgressStar(gameManager.getCheckpoint());
        }
        public void hideOnEndlessMode()
        {
            this.checkPointProgress.SetActive(false);
        }

        public void Add1Point()
        {
            // Each point is worth 1 plus the combo sound index; with comboSoundIndex 2 the player
            // gains 3 and the floating "+3" label shows it.
            int scoreGet = 1 + gameManager.comboSoundIndex;
            FindObjectOfType<ComboDirector>().fadeInScoreGain(scoreGet);
            m_point += scoreGet;
            this.score.text = m_point.ToString();
        }

        public int getPoint()
        {
            return m_point;
        }
        public void setPoint(int point)
        {
            m_point = point;
            this.score.text = m_point.ToString();
        }

        public void onComboChange(int combo)
        {
            FindObjectOfType<ComboDirector>().fadeInComboGreeting("Great");
        }

        /// <summary>
        /// The prefabs are parked at the ball position and scaled down so that each copy made from
        /// them starts at the ball.
        /// </summary>
        internal void readyToTap()
        {
            this.progressSeedPrefab.transform.localPosition = player.relativeBallPosition;
            this.progressSeedPrefab.transform.localScale = Vector3.one * 0.2f;
            if (!isSeedInitialized)
            {
                isSeedInitialized = true;
                StartCoroutine(this.canvasManager.fakeSeed());
            }

            this.starSeedPrefab.transform.localPosition = player.relativeBallPosition;
            this.starSeedPrefab.transform.localScale = Vector3.one * 0.2f;

            this.diamondSeedPrefab.transform.localPosition = player.relativeBallPosition;
            this.diamondSeedPrefab.transform.localScale = Vector3.one * 0.1f;

            this.isReadyToTap = true;
        }
        /// <summary>
        /// Runs once, 0.1 s after the first readyToTap: it spawns an invisible seed with no trail,
        /// moves it along a short path and destroys it after 1.1 s.
        /// </summary>
        IEnumerator fakeSeed()
        {
            yield return new WaitForSeconds(0.1f);

            GameObject progressSeed = Instantiate(progressSeedPrefab, seedGroup, false);
            progressSeed.GetComponent<Image>().DOFade(0f, 0f);
            Vector3[] path = { Vector3.zero, Vector3.left * 10, Vector3.down * 10 };
            iTween.MoveTo(progressSeed, iTween.Hash("path", path, "time", 1f, "easeType", iTween.EaseType.easeOutSine));

            Destroy(progressSeed, 1.1f);
            progressSeed.GetComponent<Image>().DOFade(0f, 0f);
            progressSeed.GetComponent<TrailRenderer>().enabled = false;
        }
        internal void createProgressSeed(float percent)
        {
            // An exact 0 is replaced because setValueToProgressBar snaps to 0 without animating;
            // 0.01 takes the animated branch.
            if (percent == 0)
            {
                percent = 0.01f;
            }
            GameObject progressSeed = Instantiate(progressSeedPrefab, seedGroup, false);
            var progressSeedTransform = progressSeed.transform;
            progressSeed.GetComponent<Image>().DOFade(0.8f, 0.1f);
            var time = Random.Range(.8f, 1.2f);

            // Random midpoint above the start: X within ±0.44 of worldSize.x, Y between 0.2 and
            // 0.4 of worldSize.y higher, Z within ±0.5.
            var pathPosition = new Vector3(Random.Range(-0.22f, 0.22f) * 2 * worldSize.x + progressSeedTransform.position.x,
                Random.Range(.2f, .4f) * (worldSize.y) + progressSeedTransform.position.y,
                (Random.Range(-0.5f, 0.5f)) + progressSeedTransform.position.z);
            Vector3[] path = { pathPosition,
                progressHandler.position };

            progressSeedTransform.DOScale(1f, 0.5f);
            // After a random 0.8–1.2 s flight to the bar handle, iTween calls
            // onCompleteAnimProgressSeed on this object with the percent and the seed.
            iTween.MoveTo(progressSeed, iTween.Hash(
                "path", path, "time", time, "easeType", iTween.EaseType.easeOutSine,
                "oncompletetarget", gameObject, "onComplete", "onCompleteAnimProgressSeed", "oncompleteparams", new AnimData(percent, progressSeed)
                )
            );
        }
        /// <summary>
        /// Same flight as a progress seed, but the target is the object named "CheckPoint " plus
        /// the number, and that number travels in AnimData.percent.
        /// </summary>
        internal void createCheckPointSeed(int checkpoint)
        {
            GameObject progressSeed = Instantiate(starSeedPrefab, seedGroup, false);
            var progressSeedTransform = progressSeed.transform;
            progressSeed.GetComponent<Image>().DOFade(1f, 0.2f);
            var time = Random.Range(.8f, 1.2f);

            var pathPosition = new Vector3(Random.Range(-0.22f, 0.22f) * 2 * worldSize.x + progressSeedTransform.position.x,
                Random.Range(.2f, .4f) * (worldSize.y) + progressSeedTransform.position.y,
                (Random.Range(-0.5f, 0.5f)) + progressSeedTransform.position.z);
            GameObject checkPointSeed = GameObject.Find("CheckPoint " + checkpoint);
            Vector3[] path = { pathPosition,
                checkPointSeed.transform.position };

            progressSeedTransform.DOScale(1f, 0.5f);
            iTween.MoveTo(progressSeed, iTween.Hash(
                "path", path, "time", time, "easeType", iTween.EaseType.easeOutSine,
                "oncompletetarget", gameObject, "onComplete", "onCompleteAnimStarSeed", "oncompleteparams", new AnimData(checkpoint, progressSeed)
                )
            );
        }

        /// <summary>
        /// The target is the diamond group's "Icon"; the seed object itself is passed as the
        /// completion parameter.
        /// </summary>
        internal void createDiamondSeed()
        {
            GameObject diamondSeed = Instantiate(diamondSeedPrefab, seedGroup, false);
            var diamondSeedTransform = diamondSeed.transform;
            diamondSeed.GetComponent<Image>().DOFade(1f, 0.2f);
            var time = Random.Range(.8f, 1.2f);

            var pathPosition = new Vector3(Random.Range(-0.22f, 0.22f) * 2 * worldSize.x + diamondSeedTransform.position.x,
                Random.Range(.2f, .4f) * (worldSize.y) + diamondSeedTransform.position.y,
                (Random.Range(-0.5f, 0.5f)) + diamondSeedTransform.position.z);
            GameObject diamondObject = diamond.transform.Find("Icon").gameObject;
            Vector3[] path = { pathPosition,
                diamondObject.transform.position };

            diamondSeedTransform.DOScale(0.8f, 0.5f);
            iTween.MoveTo(diamondSeed, iTween.Hash(
                "path", path, "time", time, "easeType", iTween.EaseType.easeOutSine,
                "oncompletetarget", gameObject, "onComplete", "onCompleteAnimDiamondSeed", "oncompleteparams", diamondSeed
                )
            );
        }

        internal void gettingReady()
        {
            this.isReadyToTap = false;
        }

        /// <summary>
        /// Moves the bar first; the seed is removed 0.3 s later.
        /// </summary>
        void onCompleteAnimProgressSeed(AnimData data)
        {
            Destroy(data.gameObject, 0.3f);
            setValueToProgressBar(data.percent);
        }

        void onCompleteAnimStarSeed(AnimData data)
        {
            // The checkpoint number stored as a float in percent is cast back to find the same
            // named marker.
            GameObject checkPointObject = GameObject.Find("CheckPoint " + (int)data.percent);
            Image checkPointImage = checkPointObject.GetComponent<Image>();
            checkPointImage.color = Color.white;
            data.gameObject.transform.DOScale(0.1f, 0.5f).OnComplete(() =>
            {
                Destroy(data.gameObject);
            });
        }

        /// <summary>
        /// used for coin collector
        /// </summary>
        /// <param name="seedObject"></param>
        void onCompleteAnimDiamondSeed(GameObject seedObject)
        {
            // The diamond is credited only after the 0.5 s fade-out ends, and the counter then
            // shows the stored total rather than a local increment.
            seedObject.transform.DOScale(.6f, 0.3f);
            seedObject.GetComponent<Image>().DOFade(0f, 0.5f).OnComplete(() =>
            {
                Destroy(seedObject);
                Diamond.updateUserDiamond(1);
                this.setDiamondText(User.main.diamonds);
            });
        }

        public void setValueToProgressBar(float percent)
        {
            var coverProgress = checkPointProgress.transform.Find("Cover").GetComponent<Image>();
            var pos = percent * checkPointProgressWidth;
            var fillPercent = 0f;
            // Exactly 0 or 1 snaps the handle and fill; any other value animates the handle over
            // 0.4 s and pulses its scale from 2 down to 1.
            if (percent == 0 || percent == 1)
            {
                fillPercent = percent;
                progressHandler.localPosition = new Vector3(percent * checkPointProgressWidth, 0, 0);
            }
            else
            {
                // The fill is computed as if the cover were 26 units wider than the bar, 13 on
                // each side; with width 500 and percent 0.1, pos is 50 and the fill is 63 / 526 ≈
                // 0.12, while 0.5 still gives 263 / 526 = 0.5.
                fillPercent = (pos + 13) / (checkPointProgressWidth + 26);
                progressHandler.DOLocalMoveX(percent * checkPointProgressWidth, 0.4f);

                progressHandler.localScale = Vector3.one * 2;
                progressHandler.DOScale(1f, 1f);
            }

            coverProgress.fillAmount = fillPercent;
        }

        /// <summary>
        /// Whitens the first checkpoint markers in child order; the count must not exceed the
        /// number of children.
        /// </summary>
        public void setProgressStar(int checkpoint)
        {
            for (int i = 0; i < checkpoint; i++)
            {
                Image checkPointImage = checkPointProgress.transform.Find("CheckPoint").GetChild(i).GetComponent<Image>();
                checkPointImage.color = Color.white;
            }
        }
        /// <summary>
        /// Puts the first three markers back to the dark grey unlit color.
        /// </summary>
        public void resetProgressStar()
        {
            for (int i = 0; i < 3; i++)
            {
                Image checkPointImage = checkPointProgress.transform.Find("CheckPoint").GetChild(i).GetComponent<Image>();
                checkPointImage.color = new Color32(66, 59, 59, 255);
            }
        }

        /// <param name="x"></param>
        public void setDiamondText(int x)
        {
            // The count is the diamond group's child at index 1; rebuilding the layout at once
            // resizes the group to the new text.
            this.diamond.transform.GetChild(1).GetComponent<Text>().text = x.ToString();
            LayoutRebuilder.ForceRebuildLayoutImmediate(diamond.GetComponent<RectTransform>());
        }

        /// <summary>
        /// /called when player swipe into the ball
        /// setup effect and collect its data
        /// </summary>
        /// <param name="eggData"></param>
        internal void runEffectCollectEasterEgg(EasterEgg.EasterEgg eggData)
        {
            // The slot index chooses both the target child on the shelf and the egg that is marked
            // collected.
            int index = EasterEgg.EasterEggDirector.getAvailableEasterEggIndex(eggData);
            Transform targetEgg = this.easterEggGroup.GetChild(index);
            Vector3 targetPosition = Vector3.zero;
            // The clone is parented to this canvas and starts at the ball position, so it flies in
            // canvas space rather than inside the shelf.
            GameObject clone = Instantiate(targetEgg.gameObject, transform, true);
            clone.transform.localPosition = player.relativeBallPosition;
            // The target is read only after the shelf has slid in (0.3 s); the clone's flight
            // toward it starts after 0.8 s, so the value is ready by then.
            this.easterEggGroup.DOLocalMoveX(this.easterGroupPosXIn, 0.3f).OnComplete(() =>
              {
                  targetPosition = transform.InverseTransformPoint(targetEgg.position);
              });

            clone.GetComponent<CanvasGroup>().alpha = 0;
            clone.GetComponentInChildren<Text>().color = Color.white;
            clone.GetComponent<CanvasGroup>().DOFade(1, 0.1f);

            var time = 0.4f;
            clone.transform.DOScale(3f, time);
            // First stage: fade in over 0.1 s, grow to 3× and rise to local Y 200 in 0.4 s.
            clone.transform.DOLocalMoveY(200f, time).OnComplete(() =>
            {
                time = 0.4f;
                var delay = 0.4f;
                // Second stage after a 0.4 s pause: linear X with InQuad Y gives a curved drop
                // onto the slot while shrinking back to 1×.
                clone.transform.DOScale(1f, time).SetDelay(delay);
                clone.transform.DOLocalMoveX(targetPosition.x, time).SetEase(Ease.Linear).SetDelay(delay);
                clone.transform.DOLocalMoveY(targetPosition.y, time).SetEase(Ease.InQuad).SetDelay(delay).OnComplete(() =>
                {
                    // On arrival an explosion is spawned under the slot, the egg is recorded and
                    // its slot refreshed, and the shelf slides out again 2 s later.
                    var explosion = Instantiate(Resources.Load("Explosion Small") as GameObject, targetEgg);
                    explosion.GetComponent<ParticleSystem>().Play();
                    EasterEgg.EasterEggDirector.setEggCollected(index);
                    targetEgg.GetComponent<EasterEgg.ItemEasterEgg>().updateUI();
                    Destroy(clone);
                    this.easterEggGroup.DOLocalMoveX(this.easterGroupPosXIn + 150f, 0.3f).SetDelay(2f);
                });
            });

        }

        /// <summary>
        /// Carries a seed and one number through iTween's single oncompleteparams value: a bar
        /// percent for progress seeds or a checkpoint number for star seeds.
        /// </summary>
        private class AnimData
        {
            internal float percent;
            internal GameObject gameObject;

            internal AnimData(float percent, GameObject gameObject)
            {
                this.percent = percent;
                this.gameObject = gameObject;
            }
        }
    }
}
