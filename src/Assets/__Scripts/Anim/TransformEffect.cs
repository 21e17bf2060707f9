/*
 * Plays short DOTween enter and exit animations on UI transforms: a zoom with a fade, or a
 * vertical slide from or to a spot above the view. Every method starts one tween per transform and
 * returns an iTransform proxy at once. Only the last transform's tween is wired to the proxy, so a
 * callback given later through OnComplete runs when that tween ends. Because the proxy's callback
 * is read only at that moment, OnComplete can be chained straight after the call.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class TransformEffect
{
    /// <summary>
    /// Handle returned to callers so they can attach one completion callback after the tweens have
    /// started.
    /// </summary>
    public class iTransform
    {
        /// <summary>
        /// Stays null until OnComplete is called, and the tween lambdas use ?.Invoke, so finishing
        /// with no callback set does nothing.
        /// </summary>
        internal Action onComplete;
        public void OnComplete(Action onComplete)
        {
            this.onComplete = onComplete;
        }
    }

    /// <summary>
    /// From() swaps start and end, so each transform goes from alpha 0 and scale 0.4 up to its
    /// current values. Each transform needs a CanvasGroup, or GetComponent returns null and the
    /// fade call throws. An empty array returns a proxy whose callback never runs.
    /// </summary>
    public static iTransform zoomAndFadeIn(params Transform[] transforms)
    {
        float scale = 0.4f;
        float fadeDuration = 0.3f;

        iTransform proxy = new iTransform();
        for (int i = 0; i < transforms.Length; ++i)
        {
            int lastElementIndex = i;
            transforms[i].GetComponent<CanvasGroup>().DOFade(0, fadeDuration).From().SetEase(Ease.Linear);
            var t = transforms[i].DOScale(scale, fadeDuration).From().SetEase(Ease.OutBack);
            // All tweens share the same duration and start together, so the last element's tween
            // stands in for the whole group.
            if (lastElementIndex == transforms.Length - 1)
                t.onComplete = () =>
                {
                    proxy.onComplete?.Invoke();
                };

        }
        return proxy;
    }

    public static iTransform zoomAndFadeOut(params Transform[] transforms)
    {
        float scale = 0.4f;
        float fadeDuration = 0.3f;

        iTransform proxy = new iTransform();
        for (int i = 0; i < transforms.Length; ++i)
        {
            int lastElementIndex = i;
            // With no From() this runs forward, fading to alpha 0 and shrinking to 0.4 with an
            // InBack ease.
            transforms[i].GetComponent<CanvasGroup>().DOFade(0, fadeDuration).SetEase(Ease.Linear);
            var t =  transforms[i].DOScale(scale, fadeDuration).SetEase(Ease.InBack);
            if (lastElementIndex == transforms.Length - 1)
                t.onComplete = () =>
                {
                    proxy.onComplete?.Invoke();
                };
        }
        return proxy;
    }

    public static iTransform slideDown(params Transform[] transforms)
    {
        float duration = 0.3f;

        iTransform proxy = new iTransform();
        for (int i = 0; i < transforms.Length; ++i)
        {
            int lastElementIndex = i;

            // Before moving, the item is placed above the view at y = 1100 plus half its
            // RectTransform height. For a 200-high panel that is y = 1200, and it then moves down
            // to local y 0.
            Vector3 targetPos = transforms[lastElementIndex].localPosition;
            targetPos.y = 1100 + 0.5f * transforms[lastElementIndex].GetComponent<RectTransform>().sizeDelta.y;
            transforms[lastElementIndex].localPosition = targetPos;

            var t = transforms[lastElementIndex].DOLocalMoveY(0, duration);
            if (lastElementIndex == transforms.Length - 1)
                t.onComplete = () =>
                {
                    proxy.onComplete?.Invoke();
                };
        }
        return proxy;
    }

    public static iTransform slideUp(params Transform[] transforms)
    {
        float duration = 0.3f;

        iTransform proxy = new iTransform();
        for (int i = 0; i < transforms.Length; ++i)
        {
            int lastElementIndex = i;

            // This mirrors slideDown: it moves to the same off-screen y that slideDown starts
            // from, with InQuad so it speeds up as it leaves.
            var t = transforms[i].DOLocalMoveY(1100 + 0.5f * transforms[i].GetComponent<RectTransform>().sizeDelta.y, duration)
                    .SetEase(Ease.InQuad);
            if (lastElementIndex == transforms.Length - 1)
                t.onComplete = () =>
                {
                    proxy.onComplete?.Invoke();
                };
        }
        return proxy;
    }

    public static iTransform slideDownForCanvasMatchedWidth(params Transform[] transforms)
    {
        float duration = 0.3f;

        iTransform proxy = new iTransform();
        for (int i = 0; i < transforms.Length; ++i)
        {
            int lastElementIndex = i;

            Vector3 targetPos = transforms[lastElementIndex].localPosition;
            // The start height comes from half of Device.matchedHeightHeight plus a 100 margin,
            // not the fixed 1100. For a matched height of 1920 and a 200-high panel this gives 960
            // + 100 + 100 = 1160.
            targetPos.y = Device.matchedHeightHeight / 2f + 100 + 0.5f * transforms[lastElementIndex].GetComponent<RectTransform>().sizeDelta.y;
            transforms[lastElementIndex].localPosition = targetPos;

            var t = transforms[lastElementIndex].DOLocalMoveY(0, duration);
            if (lastElementIndex == transforms.Length - 1)
                t.onComplete = () =>
                {
                    proxy.onComplete?.Invoke();
                };
        }
        return proxy;
    }

    public static iTransform slideUpForCanvasMatchedWidth(params Transform[] transforms)
    {
        float duration = 0.3f;

        iTransform proxy = new iTransform();
        for (int i = 0; i < transforms.Length; ++i)
        {
            int lastElementIndex = i;

            var t = transforms[i].DOLocalMoveY(Device.matchedHeightHeight / 2f + 100 + 0.5f * transforms[i].GetComponent<RectTransform>().sizeDelta.y, duration)
                    .SetEase(Ease.InQuad);
            if (lastElementIndex == transforms.Length - 1)
                t.onComplete = () =>
                {
                    proxy.onComplete?.Invoke();
                };
        }
        return proxy;
    }
}
