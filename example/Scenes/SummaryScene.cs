// Scene "Summary": the result screen over the play (Summary): continue with diamonds or a video, then stars, score, best score, bonus diamonds, double bonus, restart, home, share.
using System.Collections.Generic;
using QuaroNor.TwistTheBall;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;
using static Host.Kit;

namespace Host
{
    public static class SummaryScene
    {
        public const string NAME = "TwistTheBall-PlatformJumper/Scene/Summary";
        const int STARS = 3;
        const float BG_EDGE = 350, BUTTON_HEIGHT = 160, RING_SIZE = 392;

        public static void build()
        {
            // Summary, its Canvas and its CanvasGroup share one root object, which is also stored
            // in s.root.
            var s = ui("Summary", null, typeof(Canvas), typeof(CanvasGroup), typeof(Summary)).GetComponent<Summary>();
            var root = s.root = s.transform;
            s.avatarGroup = ui("Avatar Group", root);
            // The stars total goes inside a "User Info" object under the avatar group, the same
            // nesting Songbook uses.
            s.transformTotalStars = SongbookScene.counter<StarUIDirector>("Stars", ui("User Info", s.avatarGroup.transform).transform).transform;
            s.diamondGroup = ui("Diamond Group", root);
            var diamonds = SongbookScene.counter<DiamondUIDirector>("Diamonds", s.diamondGroup.transform);
            // Tapping the diamond total calls onClickBuyMoreDiamond.
            diamonds.AddComponent<Button>().onClick.AddListener(s.onClickBuyMoreDiamond);
            s.transformTotalDiamonds = diamonds.transform;
            // Find("Icon") depends on counter naming its icon "Icon"; if nothing has that name,
            // Find returns null and the seed is built with no parent. The seed starts hidden.
            image("Seed", diamonds.transform.Find("Icon")).gameObject.SetActive(false);

            var bottom = (s.bottomBackgrounds = ui("Bottom Backgrounds", root, typeof(CanvasGroup))).transform;
            s.btnBg = image("Bg", bottom);
            s.bottomLineRef = ui("Bottom Line Ref", bottom);
            s.bottomLineRef.transform.localPosition = Vector3.up * BG_EDGE;
            s.bottomLine = ui("Bottom Line", bottom);
            s.bottomLine.transform.localPosition = Vector3.down * BG_EDGE;

            s.songTitle = label("Song Title", root);
            s.encourageText = label("Encourage Text", root);
            s.encourageTextRef = ui("Encourage Text Ref", root);
            s.suggestionText = label("Suggestion Text", root).gameObject;

            // state 1: continue (video, diamonds) or no thanks, with the count-down ring
            var state1 = (s.uiState1 = ui("UI State 1", root)).transform;
            s.btnContinueAds = button("Button Continue Ads", state1, s.onClickBtnContinueAds).gameObject;
            label("Label", s.btnContinueAds.transform);
            var byDiamond = button("Button Continue Diamond", state1, s.onClickBtnContinueDiamond).transform;
            ((RectTransform)byDiamond).sizeDelta = new Vector2(600, BUTTON_HEIGHT);
            label("Label", byDiamond);
            var price = ui("Price", byDiamond).transform;
            image("Icon", price);
            label("Text", price);
            s.btnContinueDiamond = byDiamond.gameObject;
            s.btnNoThanks = button("Button No Thanks", state1, s.onClickBtnNoThanks).gameObject;
            // The three state-1 buttons are also kept in a list in this order: video, diamonds, no
            // thanks.
            s.continueButtons = new List<GameObject> { s.btnContinueAds, s.btnContinueDiamond, s.btnNoThanks };
            var ring = ui("Circle Progress Bar", state1).AddComponent<CircleProgressBar>();
            ring.progressLabel = label("Count", ring.transform);
            ring.groupProgressBar = ui("Bars", ring.transform);
            ((RectTransform)ring.groupProgressBar.transform).sizeDelta = Vector2.one * RING_SIZE;
            // The bar pieces come from a prefab built by this lambda: each is an Image with a
            // ProgressBarPiece.
            ring.barPrefab = EngineHost.Prefab(() => ui("Bar", null, typeof(Image), typeof(ProgressBarPiece)));
            s.circleProgressBar = ring.gameObject;

            // state 2: the result
            var state2 = (s.uiState2 = ui("UI State 2", root)).transform;
            s.scoreGroup = ui("Score Group", state2);
            image("bg", s.scoreGroup.transform);
            s.score = label("Score", s.scoreGroup.transform, "0");
            s.starGroup = ui("Star Group", state2).transform;
            // The loop builds "Star 0" to "Star 2", each with a "Fill" child that starts hidden.
            for (int i = 0; i < STARS; i++) image("Fill", image("Star " + i, s.starGroup).transform).gameObject.SetActive(false);
            s.bannerNewScore = ui("Banner New Score", state2, typeof(CanvasGroup));
            s.bannerNewStar = ui("Banner New Star", state2, typeof(CanvasGroup));
            // The new-score banner is left active, while the new-star banner starts hidden.
            s.bannerNewStar.SetActive(false);
            s.nomalModeUi = ui("Normal Mode", state2);
            s.completionProgress = image("Completion Progress", s.nomalModeUi.transform);
            s.textCompletion = label("Completion", s.nomalModeUi.transform);
            var endless = ui("Endless Mode", state2, typeof(CanvasGroup));
            // The endless-mode object holds three children: score, best score and new record.
            // Score and best score each get a "Text" label below.
            s.endlessModeUi = new Summary.EndlessModeUi { gameObject = endless, score = ui("Score", endless.transform), bestScore = ui("Best Score", endless.transform), newRecord = ui("New Record", endless.transform) };
            label("Text", s.endlessModeUi.score.transform);
            label("Text", s.endlessModeUi.bestScore.transform);
            s.transformDiamondReward = ui("Diamond Reward", state2, typeof(CanvasGroup)).transform;
            image("Icon", s.transformDiamondReward);
            label("Text", s.transformDiamondReward);
            s.btnDoubleBonus = button("Button Double Bonus", state2, s.onClickButtonDoubleBonus).gameObject;
            s.btnPosition = ui("Button Position", state2).transform;
            s.buttonHome = button("Button Home", state2, s.onClickButtonHome).transform;
            // The restart button is stored as btnContinue and gets no click handler here.
            s.btnContinue = button("Button Restart", state2, null).transform;
            image("Icon", s.btnContinue);
            var share = button("Button Share", state2, s.onClickButtonShare).gameObject;
            // The result buttons are listed in this order: home, restart, share.
            s.resultButtons = new List<GameObject> { s.buttonHome.gameObject, s.btnContinue.gameObject, share };
        }
    }
}
