/*
 * Builds and animates the shop screen. Start shows the remove-ads row when it has not been bought,
 * adds a tile for each ball and, if the easter egg is on, for each egg, then records rest
 * positions and plays the entry animation. Every row to animate is pushed one screen height down
 * and collected in translateObjects, whose rows then slide up in turn. The exit effect fades the
 * screen out before a callback unloads it or starts a trial run. Scrolling drives a top gradient
 * whose alpha is kept for re-entry from a game.
 */
using System.Collections.Generic;
using DG.Tweening;
using Lean.Localization;
using QuaroNor.EasterEgg;
using QuaroNor.Parse;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace QuaroNor.UI
{
    public class ShopScript : ShopGeneral
    {
        public Transform gridViewItemBalls;
        public Transform gridViewItemEggs;
        public GameObject itemRemoveAds;
        public GameObject prefabItemBall;
        public CanvasGroup topBar;
        public Transform buttonBack;
        public Transform listview;
        public Image topGradient;
        public Transform verticleGroup;
        public GameObject itemCategoryEgg;
        public Transform itemCategoryBall;

        private float buttonBackPosXIn;
        private float buttonBackPosXOut;
        private float listviewPosYIn;
        /// <summary>
        /// Rows of transforms that slide in together; row i starts after i * 0.1 s. The order is
        /// the remove-ads row, the ball header, ball pairs, then the egg header and egg pairs.
        /// </summary>
        private List<List<Transform>> translateObjects = new List<List<Transform>>();
        /// <summary>
        /// Rest y of the list's first child, the zero point for the scroll-driven gradient.
        /// </summary>
        private float originVerticleGroupPosY;

        /// <summary>
        /// Last gradient alpha set by scrolling, restored by fadeInTopGradient.
        /// </summary>
        private float topGradientAlpha;

        // Use this for initialization
        void Start()
        {
            GameSystem.lastScene = "Shop";
            //itemRemoveAds
            if (!IAPNoAds.noAdsIsActive())
            {
                itemRemoveAds.SetActive(true);
                translateObjects.Add(
                    new List<Transform>() {itemRemoveAds.transform.GetChild(0)});
                // Moved down so the entry animation can slide it up to y 0.
                itemRemoveAds.transform.GetChild(0).localPosition += Vector3.down * Device.matchedHeightHeight;
            }

            addItemBalls();
            if (EasterEggDirector.isEnabled)
            {
                addItemEggs();
            }


            //setup values
            setupAppearanceValues();

            //run animation
            startAppearanceEffect();
        }

        protected override void setupAppearanceValues()
        {
            buttonBackPosXIn = buttonBack.localPosition.x;
            // Off-screen x, three quarters of the expanded width to the left.
            buttonBackPosXOut = -0.75f * Device.expandedWidth;

            listviewPosYIn = listview.localPosition.y;

            topBar.alpha = 0;

            buttonBack.localPosition = Vector3.right * buttonBackPosXOut;
            originVerticleGroupPosY = listview.GetChild(0).localPosition.y;
        }


        //start effect
        public override void startAppearanceEffect(TweenCallback onComplete = null)
        {
            verticleGroup.GetComponent<CanvasGroup>().alpha = 1;
            fadeInTopBar();
            moveInListview(onComplete);
        }

        void fadeInTopGradient()
        {
            topGradient.DOFade(topGradientAlpha, 0.3f);
        }

        //start effect
        void fadeInTopBar(TweenCallback onComplete = null)
        {
            // The back button slides in only after the bar finishes fading, 0.6 s in total.
            topBar.DOFade(1, 0.3f).OnComplete(() =>
            {
                buttonBack.DOLocalMoveX(buttonBackPosXIn, 0.3f).OnComplete(onComplete);
            });
        }

        void moveInListview(TweenCallback onComplete)
        {
            for (int i = 0; i < translateObjects.Count; i++)
            {
                for (int j = 0; j < translateObjects[i].Count; j++)
                {
                    Transform tf = translateObjects[i][j];
                    // Each row tweens to local y 0 with a delay set by its row index. Example:
                    // with four rows, the last starts at 0.3 s and ends at 0.65 s.
                    Tweener t = tf.DOLocalMoveY(0, 0.35f).SetDelay(i * 0.1f);
                    // All tweens last the same time, so the first item of the last row, which
                    // starts last, also finishes last and carries the completion callback.
                    if (i == translateObjects.Count - 1 && j == 0)
                    {
                        t.OnComplete(onComplete);
                    }
                }
            }
        }

        public override void startDisappearanceEffect(TweenCallback onComplete)
        {
            fadeOutTopBar();
            fadeOutTopGradient();
            // Completion is tied to the 0.2 s group fade, so it fires before the top bar fade,
            // which starts at 0.2 s, has ended.
            verticleGroup.GetComponent<CanvasGroup>().DOFade(0, 0.2f).SetEase(Ease.OutQuad).OnComplete(() =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }

        void fadeOutTopBar(TweenCallback onComplete = null)
        {
            buttonBack.DOLocalMoveX(buttonBackPosXOut, 0.3f);
            topBar.DOFade(0, 0.3f).SetDelay(0.2f).OnComplete(onComplete);
        }

        void moveOutListview(TweenCallback onComplete)
        {
            listview.DOLocalMoveY(listviewPosYIn - Device.matchedHeightHeight, 0.35f).OnComplete(onComplete);
        }

        void fadeOutTopGradient()
        {
            topGradient.DOColor(Utils.setAlpha(Color.white, 0), 0.3f);
        }

        public void onScrollListener(Vector2 position)
        {
            // Alpha grows with how far the list's first child has moved from its rest y, reaching
            // full over 250 units. Example: 125 units gives 0.5, 400 gives 1, and a move below
            // rest gives 0.
            float alpha = Mathf.Clamp01((listview.GetChild(0).localPosition.y - originVerticleGroupPosY) / 250);
            topGradientAlpha = alpha;
            topGradient.color = Utils.setAlpha(Color.white, alpha);
        }

        private void addItemBalls()
        {
            #region pending ballfolder temporaty
            // The ball category header gets its own row so it slides in before the tiles.
            var objPending = itemCategoryBall.transform.GetChild(0);
            translateObjects.Add(new List<Transform>()
            {
                objPending
            });
        
            objPending.localPosition += Vector3.down * Device.matchedHeightHeight;
            #endregion



            int count = 0;
            foreach (BallData ball in BallHelper.ballList)
            {
                var ballItem = Instantiate<GameObject>(prefabItemBall, gridViewItemBalls);
                ballItem.transform.localScale = Vector3.one;
                var obj = ballItem.transform.GetChild(0);
                var dic = obj.localPosition;
                // Each tile's inner child starts one screen height down.
                dic.y = -Device.matchedHeightHeight;
                obj.localPosition = dic;
                ballItem.GetComponent<ItemBallSingleScript>().setData(ball);
                count++;
                // Pairs tiles two per row: odd counts open a new row and even counts join it.
                // Example: five balls give rows [1,2], [3,4] and [5].
                if (count % 2 == 0)
                {
                    translateObjects[translateObjects.Count - 1].Add(obj);
                }
                else
                {
                    translateObjects.Add(new List<Transform>{obj});
                }
            }
        }

        private void addItemEggs()
        {
            // The egg header stays hidden until eggs are enabled; eggs follow the same pairing as
            // balls.
            itemCategoryEgg.SetActive(true);
            var objEgg = itemCategoryEgg.transform.GetChild(0);
            translateObjects.Add(new List<Transform>()
            {
                objEgg
            });
            objEgg.localPosition += Vector3.down * Device.matchedHeightHeight;
            int count = 0;
            foreach (BallData ball in BallHelper.eggList)
            {
                var ballItem = Instantiate<GameObject>(prefabItemBall, gridViewItemEggs);
                ballItem.transform.localScale = Vector3.one;
                var obj = ballItem.transform.GetChild(0);
                var dic = obj.localPosition;
                dic.y = -Device.matchedHeightHeight;
                obj.localPosition = dic;
                
                ballItem.GetComponent<ItemBallSingleScript>().setData(ball);
                count++;
                if (count % 2 == 0)
                {
                    translateObjects[translateObjects.Count - 1].Add(obj);
                }
                else
                {
                    translateObjects.Add(new List<Transform>{obj});
                }
            }
        }

        public void removeItemNoAds()
        {
            // Called when the no-ads purchase is processed.
            Destroy(itemRemoveAds);
        }

        public void appearFromInGame(TweenCallback onComplete)
        {
            fadeInTopBar();
            fadeInTopGradient();
            verticleGroup.GetComponent<CanvasGroup>().alpha = 1;
            // Returning from a game restores the bar, the saved gradient level and group opacity,
            // and moves the list back to its recorded rest y.
            listview.DOLocalMoveY(listviewPosYIn, 0.35f).OnComplete(onComplete);
        }

        public void onClickBuyMoreDiamond()
        {
            // Opens the diamond store only if it is not already loaded, flagged as opened by
            // choice rather than for lack of diamonds.
            if (FindObjectOfType<DialogDiamondStoreScript>() == null)
            {
                SoundManager.playDefaultSoundOnClick();
                RubyAnalytics.logEventActionLabel("diamond_shop_open", "location", "Shop", "item", "diamond");
                SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DiamondStore", LoadSceneMode.Additive);
                DialogDiamondStoreScript.openOnContinue = false;
                DialogDiamondStoreScript.openWhenNotEnought = false;
            }
        }

        internal void ShowDialogConfirmBuy()
        {
            SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogConfirmBuyBall", LoadSceneMode.Additive);
        }

        public override void goback()
        {
            SoundManager.playDefaultSoundOnClick();
            // The Shop scene unloads only after the exit fade, and then the Songbook plays its
            // entry effect.
            startDisappearanceEffect(() =>
            {
                SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/Shop");
                FindObjectOfType<Songbook>().startAppearanceEffect();
            });
        }
    }
}
