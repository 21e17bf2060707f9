/*
 * Runs the diamond store dialog and plays the diamond-collecting effect after a purchase. Start
 * sets the title and free-item row from the two static flags, then creates an IAPDiaMondManager
 * whose ready callback fills the list with purchasable packs and resizes the background. When a
 * purchase succeeds, the matching row is found and, after half a second, its icons fly to a
 * diamond counter while touches are blocked. There are two effects: one targets the Summary
 * screen's counter and one targets the scene's DiamondUIDirector. closeDialog clears both static
 * flags and unregisters purchase listeners. removeSelf then unloads the store scene.
 */
using DG.Tweening;
using Lean.Localization;
using QuaroNor.TwistTheBall;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuaroNor.UI
{
    public class DialogDiamondStoreScript : Dialog, PurchaseObserver
    {

        public Transform verticleGroup;
        public GameObject loadingIndicator;
        public Text title;
        public GameObject itemDiamondFree;
        /// <summary>
        /// Set by the caller before the dialog starts. When true, Start shows the "not enough"
        /// title instead of the store title. closeDialog resets it to false.
        /// </summary>
        public static bool openWhenNotEnought = false;

        /// <summary>
        /// Its raycastTarget is switched on for the whole collecting effect and off again once the
        /// last icon arrives.
        /// </summary>
        public Image touchBlocker;
        public const int freeDiamondPerClaim = 5;

        public GameObject prefabItemDiamond;
        private IAPDiaMondManager iAPManager;
        private List<ItemBuyDiamonData> listItemData;

        /// <summary>
        /// Starts as the first child's height, shrinks by the free row when that row is hidden, and
        /// grows by one prefab row per pack beyond three. It is clamped between the two limits
        /// below only when the packs are built.
        /// </summary>
        private float dialogHeight;
        private float minDialogHeight = 800f;
        private float maxDialogHeight = 1400f;

        protected override void Start()
        {
            base.Start();
            this.dialogHeight = this.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.y;

            if(openWhenNotEnought){
                // The UppercaseHelper is disabled only for the "not enough" title; the store title
                // leaves it as it is.
                this.title.GetComponent<UppercaseHelper>().enabled = false;
                this.title.text = LeanLocalization.GetTranslationText("not_enough_diamond");
            }
            else{
                this.title.text = LeanLocalization.GetTranslationText("diamond_store");
            }
            // Outside the continue flow the free row is activated and placed first in its parent.
            // In the continue flow it is not activated, and its height is removed from the dialog.
            if (!openOnContinue)
            {
                itemDiamondFree.SetActive(true);
                itemDiamondFree.transform.SetAsFirstSibling();
            }
            else{
                this.dialogHeight -= itemDiamondFree.GetComponent<RectTransform>().sizeDelta.y;
                this.setBackgroundHeight(this.dialogHeight);
            }
            iAPManager = new IAPDiaMondManager();
            // Only the first callback does anything: it builds the pack rows. The other two
            // callbacks are empty.
            iAPManager.init(() =>
            {
                initItemDimond();
            }, () =>
            {

            }, () =>
            {

            });
        }

        /// <summary>
        /// Set by the caller when the store opens from the continue flow. It filters the packs,
        /// routes the success effect to the Summary version, and makes closeDialog notify Summary.
        /// </summary>
        public static bool openOnContinue = false;

        private void initItemDimond()
        {
            // The loading indicator is destroyed as soon as the product list is available, even if
            // no rows are built.
            Destroy(this.loadingIndicator);
            listItemData = iAPManager.getListItemData();
            print("list diamond product id count = " + listItemData.Count);
            for (int i = 0; i < listItemData.Count; i++)
            {
                // In the continue flow, a pack is skipped when its diamonds are below the diamonds
                // needed to continue plus the user's current diamonds. The last pack is always
                // kept. Example: need 10 and own 3 gives a threshold of 13, so a pack of 10 is
                // skipped and a pack of 20 is shown.
                if(openOnContinue && listItemData[i].diamond < Diamond.diamondNeedToContinue + User.main.diamonds && i != listItemData.Count-1){
                    continue;
                }

                GameObject itemDiamond = Instantiate(prefabItemDiamond, verticleGroup);
                itemDiamond.GetComponent<ItemBuyDiamond>().setData(listItemData[i]);
            }
            
            // Uses the full list count, not the number of rows built. Example: rows 200 high and 5
            // packs add 400; 2 packs subtract 200. The result is then clamped to the range 800 to
            // 1400.
            dialogHeight += (listItemData.Count-3) * (prefabItemDiamond.GetComponent<RectTransform>().sizeDelta.y);
            this.setBackgroundHeight(Mathf.Clamp(dialogHeight, minDialogHeight, maxDialogHeight));
        }

        public IAPDiaMondManager getIAPManager()
        {
            return this.iAPManager;
        }

        //PurchaseObserver
        public void onPurchaseSuccess(string productId)
        {
            // Returns early when the transform is gone or no DiamondUIDirector exists in the
            // scene.
            print("onPurchaseSuccess: " + productId);

            if(this.transform == null || FindObjectOfType<DiamondUIDirector>() == null){
                return;
            }

            // Stays 0 when no row matches, so the effect then animates the first child of the
            // group.
            int index = 0;
            for (int i = 0; i < verticleGroup.childCount; i++)
            {
                ItemBuyDiamond item = verticleGroup.GetChild(i).GetComponent<ItemBuyDiamond>();
                if(item != null && item.data.productId.Equals(productId)){
                    index = i;
                    break;
                }
            }

            touchBlocker.raycastTarget= true;     
            // The Summary-based effect runs when the store was opened on continue or whenever a
            // Summary object exists.
            if(openOnContinue || FindObjectOfType<Summary>() != null){            
                DOVirtual.DelayedCall(0.5f, () =>
                {
                    this.runEffectCollectingDiamondFromSceneSummary(index);
                });
                
            }else{
                DOVirtual.DelayedCall(0.5f, () =>
                {
                    this.runEffectCollectingDiamond(index);
                });
            }      
        }   

        void runEffectCollectingDiamondFromSceneSummary(int index){            
            FindObjectOfType<SoundManager>().playClaimRewardSound();
            // Moves down into each active child that has children of its own. The loop condition
            // reads the reassigned group, so scanning continues inside the newly chosen group.
            Transform diamondIconGroup = verticleGroup.GetChild(index).Find("Icon Group");
            for (int i = 0; i < diamondIconGroup.childCount; i++)
            {
                Transform child = diamondIconGroup.GetChild(i);
                if(child.gameObject.activeSelf && child.childCount > 0){
                    diamondIconGroup = child;
                }
            }

            var summary = FindObjectOfType<Summary>();
            var parentTransform = GameObject.Find("Diamond Holder").transform;
            var originTarget = summary.diamondGroup;
            // After the animation, DiamondUIDirector is added back to both the original and the
            // copy before all counters are refreshed.
            Destroy(originTarget.GetComponentInChildren<DiamondUIDirector>());    
            var targetObject = Instantiate(originTarget);     
            var target = targetObject.transform;
            originTarget.SetActive(false);
            target.SetParent(parentTransform);
            target.localScale = Vector3.one;
            // Both points are expressed in summary.root's local space and used as local positions
            // under the holder.
            var targetLocalPos = summary.root.InverseTransformPoint(summary.transformTotalDiamonds.position);
            var targetIconLocalPos = summary.root.InverseTransformPoint(summary.transformTotalDiamonds.Find("Icon").position);
            print("localPos = " + targetIconLocalPos);
            target.localPosition = targetLocalPos;

            // worldPositionStays is true, so the cloned icons start exactly where the row's icons
            // are on screen.
            Transform clonedDiamondIconGroup = Instantiate(diamondIconGroup, parentTransform, true).transform;

            float animTime = .4f;
            
            // The group grows to double size while moving to the holder's origin.
            clonedDiamondIconGroup.DOScale(2f, animTime);
            clonedDiamondIconGroup.DOLocalMove(Vector3.zero, animTime).OnComplete(() =>
            {
                float delayTime = 0;
                // Icons start in reverse order with 0.2 s more delay each. Example with three
                // icons: child 2 waits 0.2 s, child 1 waits 0.4 s, child 0 waits 0.6 s. Child 0
                // therefore arrives last and does the cleanup, while the highest index plays the
                // gem sound first.
                for (int i = clonedDiamondIconGroup.childCount-1; i >=0 ; i--)
                {
                    int _i = i;
                    Transform diamondIcon = clonedDiamondIconGroup.GetChild(i);
                    delayTime+=.2f;
                    diamondIcon.DOScale(.4f, animTime).SetDelay(delayTime).SetEase(Ease.InExpo);
                    // Each offset is halved because the parent group sits at the origin scaled to
                    // 2. A child offset of x/2 therefore lands at x in the holder's space.
                    diamondIcon.DOLocalMoveX(targetIconLocalPos.x/2f, animTime).SetDelay(delayTime).SetEase(Ease.Linear);
                    diamondIcon.DOLocalMoveY(targetIconLocalPos.y/2f, animTime).SetDelay(delayTime).OnComplete(() =>
                    {
                        diamondIcon.GetComponent<Image>().DOFade(0,.2f);
                        if(_i == 0){
                            originTarget.AddComponent<DiamondUIDirector>();
                            targetObject.AddComponent<DiamondUIDirector>();
                            DiamondUIDirector.updateAllObjects();
                            originTarget.SetActive(true);
                            Destroy(targetObject);
                            Destroy(clonedDiamondIconGroup.gameObject);

                            // The dialog closes itself half a second later only when Diamond
                            // reports that continuing is now affordable.
                            if(Diamond.canContinueWithDiamond()){
                                DOVirtual.DelayedCall(.5f, () =>
                                {
                                    closeDialog();
                                });
                            }
                            this.touchBlocker.raycastTarget = false;
                                
                        }
                        if(_i == clonedDiamondIconGroup.childCount-1){
                            FindObjectOfType<SoundManager>().playGemsSound();
                        }
                    });
                }
                
            });

        }
        /// <summary>
        /// Same flight as the Summary version, but the target is a clone of the scene's
        /// DiamondUIDirector object, made under the holder with its world position kept.
        /// </summary>
        internal void runEffectCollectingDiamond(int index)
        {
            print("runEffectCollectingDiamond");
            FindObjectOfType<SoundManager>().playClaimRewardSound();
            Transform diamondIconGroup = verticleGroup.GetChild(index).Find("Icon Group");
            for (int i = 0; i < diamondIconGroup.childCount; i++)
            {
                Transform child = diamondIconGroup.GetChild(i);
                if(child.gameObject.activeSelf && child.childCount > 0){
                    diamondIconGroup = child;
                }
            }
            var originTarget = FindObjectOfType<DiamondUIDirector>().gameObject;
            var parentTransform = GameObject.Find("Diamond Holder").transform;

            var target = Instantiate(originTarget, parentTransform,true).transform;

            // The counter text is copied and the layout rebuilt at once, so the clone's Icon child
            // sits where the original's does before its position is read.
            target.GetComponentInChildren<Text>().text = originTarget.GetComponentInChildren<Text>().text;
            LayoutRebuilder.ForceRebuildLayoutImmediate(target.GetComponent<RectTransform>());
            originTarget.SetActive(false);

            Transform clonedDiamondIconGroup = Instantiate(diamondIconGroup, parentTransform, true).transform;
            Vector3 targetPos = target.Find("Icon").position;
            // The clone's Icon position, converted into the holder's local space, becomes the
            // flight target. It is halved below for the same scale-2 reason.
            Vector3 localPos = parentTransform.InverseTransformPoint(targetPos);

            float animTime = .4f;
            
            clonedDiamondIconGroup.DOScale(2f, animTime);
            clonedDiamondIconGroup.DOLocalMove(Vector3.zero, animTime).OnComplete(() =>
            {
                float delayTime = 0;
                for (int i = clonedDiamondIconGroup.childCount-1; i >=0 ; i--)
                {
                    int _i = i;
                    Transform diamondIcon = clonedDiamondIconGroup.GetChild(i);
                    delayTime+=.2f;
                    diamondIcon.DOScale(.4f, animTime).SetDelay(delayTime).SetEase(Ease.InExpo);
                    diamondIcon.DOLocalMoveX(localPos.x/2f, animTime).SetDelay(delayTime).SetEase(Ease.Linear);
                    diamondIcon.DOLocalMoveY(localPos.y/2f, animTime).SetDelay(delayTime).OnComplete(() =>
                    {
                        diamondIcon.GetComponent<Image>().DOFade(0,.2f);
                        // The last icon to arrive refreshes the counters, shows the real counter
                        // again, removes both clones and releases touches.
                        if(_i == 0){
                            DiamondUIDirector.updateAllObjects();
                            originTarget.SetActive(true);
                            Destroy(target.gameObject);
                            Destroy(clonedDiamondIconGroup.gameObject);
                            this.touchBlocker.raycastTarget = false;
                        }
                        if(_i == clonedDiamondIconGroup.childCount-1){
                            FindObjectOfType<SoundManager>().playGemsSound();
                        }
                    });
                }
                
            });
        }

        /// <summary>
        /// Shows the failure reason's enum name in a confirm dialog. The product argument is not
        /// used.
        /// </summary>
        public void onPurchaseFailure(Product i, PurchaseFailureReason p)
        {
            DialogUtil.showDialogConfirm("Error",p.ToString(),"OK");
        }
        /// <summary>
        /// Summary is notified before the flags are cleared, because the check reads
        /// openOnContinue. AchievementNotification.zoomIn runs before the caller's onComplete once
        /// the base close finishes.
        /// </summary>
        public override void closeDialog(System.Action onComplete = null)
        {
            if(openOnContinue){
                FindObjectOfType<Summary>().onDialogDiamondStoreClose();
            }
            PurchaseListener.unregisterAll();
            openOnContinue = false;
            openWhenNotEnought = false;
            base.closeDialog(() =>
            {
                AchievementNotification.zoomIn();
                if (onComplete != null)
                {
                    onComplete();
                }
                
            });
        }

        /// <summary>
        /// The dialog is removed by unloading its store scene asynchronously.
        /// </summary>
        protected override void removeSelf()
        {
            SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/DiamondStore");
        }
    }
}
