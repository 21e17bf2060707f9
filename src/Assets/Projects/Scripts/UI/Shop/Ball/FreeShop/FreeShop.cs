/*
 * Builds and animates the free shop screen. On start it fills a vertical list with a grid of free
 * balls and the ad-unlocked songs, records the resting positions of the back button, the diamond
 * total and the list, then hides them and plays a staggered slide-in. Rows are grouped in
 * translateObjects so that each group slides up with its own delay. Leaving plays a slide-out,
 * reopens the Songbook and unloads this scene, and a separate effect flies the free diamond icons
 * into the total counter.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuaroNor
{
    namespace UI
    {
        public class FreeShop : ShopGeneral
        {
            public GameObject ballItemPrefab;
            public GameObject songItemPrefab;
            public Transform verticleGroup;
            public Transform gridviewBall;
            public Transform totalDiamonds;
            public Transform freeDiamondIcons;
            public Transform buttonBack;
            public CanvasGroup fadingGroup;

            private float listviewPosYIn;
            private float buttonBackPosXIn;
            private float totalDiamondsPosXIn;
            
            /// <summary>
            /// Each inner list is one row that moves together. It is built once in Start, after the
            /// items exist and the layout has been rebuilt.
            /// </summary>
            List<List<Transform>> translateObjects = new List<List<Transform>>();
            private void Start()
            {
                // A zero width means Device was never set up, so the device, song list and user
                // are initialized here before any item reads them.
                if (Device.matchedWidthWidth == 0f)
                {
                    Device.initialize();
                    SongData.buildSongList();
                    User.initializeMainUser();
                }
                addItemBalls();
                this.addItemSongs();
                // Forces the layout now so the newly added grid and list children sit at their
                // laid-out positions before they are grouped and offset.
                LayoutRebuilder.ForceRebuildLayoutImmediate(verticleGroup.GetComponent<RectTransform>());
                this.addTranslateObjects();
                this.setupAppearanceValues();                
                this.startAppearanceEffect();       
                
            }
            /// <summary>
            /// Skips inactive children. The ball grid is split into pairs, so five grid children
            /// give rows [0,1], [2,3] and [4], while every other list child is a row of its own.
            /// Only each child's first child is moved, so the laid-out parents stay in place.
            /// </summary>
            void addTranslateObjects(){                
                for (int i = 0; i < verticleGroup.childCount; i++)
                {
                    Transform child = verticleGroup.GetChild(i);
                    if(!child.gameObject.activeSelf) continue;

                    if(verticleGroup.GetChild(i).Equals(gridviewBall)){
                        for (int j = 0; j < gridviewBall.childCount; j++)
                        {
                            if(j%2==0){
                                translateObjects.Add(new List<Transform>(){gridviewBall.GetChild(j).GetChild(0)});
                            }else{
                                translateObjects[translateObjects.Count-1].Add(gridviewBall.GetChild(j).GetChild(0));
                            }
                        }
                    }else{
                        translateObjects.Add(new List<Transform>(){verticleGroup.GetChild(i).GetChild(0)});
                    }
                    
                }
            }
            /// <summary>
            /// Must run after addTranslateObjects. It stores the resting values first, then
            /// setDisappeared moves everything off-screen.
            /// </summary>
            protected override void setupAppearanceValues(){
                listviewPosYIn = verticleGroup.parent.localPosition.y;
                buttonBackPosXIn = buttonBack.localPosition.x;
                totalDiamondsPosXIn = totalDiamonds.localPosition.x;            
                this.setDisappeared();
            }
            public void setDisappeared()
            {
                foreach (var list in translateObjects)
                {
                    foreach (var item in list)
                    {
                        // Offsets each row by one screen height. startAppearanceEffect later
                        // tweens these rows to local y 0, so their resting y is taken to be 0.
                        item.localPosition += Vector3.down * Device.matchedHeightHeight;
                        
                    }
                }
                Vector3 pos = verticleGroup.parent.localPosition;
                pos.y = listviewPosYIn;
                verticleGroup.parent.localPosition = pos;

                // The 400-unit offsets match the ones startDisappearanceEffect tweens to.
                buttonBack.localPosition += Vector3.left*400f;
                totalDiamonds.localPosition += Vector3.right*400f;
                fadingGroup.alpha = 0;
            }
            /// <summary>
            /// onComplete is attached to the 0.3 s back-button tween, so it fires before the later
            /// rows finish. Row i starts after i*0.1 s; for example, row 4 ends at 0.4+0.35=0.75 s.
            /// </summary>
            public override void startAppearanceEffect(TweenCallback onComplete = null)
            {
                buttonBack.DOLocalMoveX(buttonBackPosXIn, .3f).OnComplete(onComplete);
                totalDiamonds.DOLocalMoveX(totalDiamondsPosXIn, .3f);
                fadingGroup.DOFade(1, .3f);

                for (int i = 0; i < translateObjects.Count; i++)
                {
                    foreach (var item in translateObjects[i])
                    {
                        item.DOLocalMoveY(0, .35f).SetDelay(i * .1f);
                    }
                }
            }
            /// <summary>
            /// Moves the whole list parent down one screen height rather than the individual rows.
            /// onComplete waits on this 0.35 s tween, the longest of the four.
            /// </summary>
            public override void startDisappearanceEffect(TweenCallback onComplete = null)
            {
                buttonBack.DOLocalMoveX(buttonBackPosXIn - 400, .3f)
                .SetEase(Ease.InQuad);
                totalDiamonds.DOLocalMoveX(totalDiamondsPosXIn + 400, .3f)
                .SetEase(Ease.InQuad);
                fadingGroup.DOFade(0,.3f);
                verticleGroup.parent.DOLocalMoveY(listviewPosYIn - Device.matchedHeightHeight, .35f)
                .SetEase(Ease.InQuad)
                .OnComplete(onComplete);
            }

            void addItemBalls()
            {
                foreach (BallData ball in BallHelper.ballList)
                {
                    // Only balls that cost no diamonds, excluding id 0.
                    if (ball.diamondSpent == 0 && ball.id != 0)
                    {
                        GameObject itemBall = Instantiate(ballItemPrefab, this.gridviewBall);
                        itemBall.SetActive(true);
                        itemBall.GetComponent<ItemBallSingleScript>().setData(ball);
                    }
                }
            }
            private void addItemSongs()
            {
                foreach (SongData song in SongData.songList)
                {
                    // Only songs whose type is "ads".
                    if (song.type.Equals("ads"))
                    {
                        GameObject item = Instantiate(songItemPrefab, this.verticleGroup);
                        item.SetActive(true);
                        item.GetComponent<SongHolder>().setSongData(song);
                    }
                }
            }

            
            internal void runEffectCollectingDiamond()
            {
                FindObjectOfType<SoundManager>().playClaimRewardSound();
                Transform totalDiamondIcon = totalDiamonds.Find("Icon");
                // Converts the counter icon's world position into this transform's local space,
                // which is the space the clones are tweened in.
                Vector3 localPos = transform.InverseTransformPoint(totalDiamondIcon.position);
                for (int i = 0; i < freeDiamondIcons.childCount; i++)
                {
                    // worldPositionStays true keeps each clone where the original icon appears on
                    // screen while reparenting it under this transform.
                    GameObject cloneDiamondIcon = Instantiate(freeDiamondIcons.GetChild(i).gameObject, transform,true);

                    int count = i+1;
                    Transform icon = cloneDiamondIcon.transform;
                    // X moves linearly while Y uses the default ease, which bends the path. Clone
                    // i starts after i*0.2 s.
                    icon.DOLocalMoveX(localPos.x,.4f).SetDelay(i*.2f).SetEase(Ease.Linear);
                    icon.DOLocalMoveY(localPos.y,.4f).SetDelay(i*.2f);
                    icon.DOScale(.7f,.4f).SetDelay(i*.2f).SetEase(Ease.OutBack).OnComplete(() =>
                    {
                        icon.GetComponent<Image>().DOFade(0, .2f).OnComplete(() =>
                        {
                            // Only the last clone plays the sound and refreshes the diamond
                            // displays; with three icons that happens at 0.4+0.4+0.2=1.0 s.
                            if(count == freeDiamondIcons.childCount){
                                FindObjectOfType<SoundManager>().playGemsSound();
                                DiamondUIDirector.updateAllObjects();
                            }
                            Destroy(cloneDiamondIcon);
                        });
                    });
                }
            }

            public override void goback()
            {
                SongPreviewer.instance.stop();
                SoundManager.playDefaultSoundOnClick();
                // The Songbook is shown and the scene unloaded only after the slide-out finishes,
                // so the exit animation stays visible.
                this.startDisappearanceEffect(() =>
                {
                    FindObjectOfType<Songbook>().startAppearanceEffect(null);
                    SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/FreeShop");
                });
            }

            internal void ShowDialogConfirmBuy()
            {
                // Loaded additively so this shop stays open beneath the dialog.
                SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogConfirmBuyBall", LoadSceneMode.Additive);
            }
        }
    }
}
