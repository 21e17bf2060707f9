// Stand-in for DOTween's shortcut extensions (DG.Tweening, package not available here): each animates one property of its target.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener F(object target, Func<float> get, Action<float> set, float to, float duration)
        {
            return new Tweener(target, () => new[] { get() }, v => set(v[0]), new[] { to }, duration);
        }

        static Tweener V3(object target, Func<Vector3> get, Action<Vector3> set, Vector3 to, float duration)
        {
            return new Tweener(target, () => { var p = get(); return new[] { p.x, p.y, p.z }; },
                v => set(new Vector3(v[0], v[1], v[2])), new[] { to.x, to.y, to.z }, duration);
        }

        /// <summary>
        /// The snapping argument is ignored in this stub, whereas DOTween rounds the moved values
        /// to whole numbers when it is true.
        /// </summary>
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return V3(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
        {
            return F(t, () => t.localPosition.x, x => { var p = t.localPosition; p.x = x; t.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            return F(t, () => t.localPosition.y, y => { var p = t.localPosition; p.y = y; t.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOLocalMoveZ(this Transform t, float endValue, float duration)
        {
            return F(t, () => t.localPosition.z, z => { var p = t.localPosition; p.z = z; t.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return V3(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        }

        public static Tweener DOScaleZ(this Transform t, float endValue, float duration)
        {
            return F(t, () => t.localScale.z, z => { var s = t.localScale; s.z = z; t.localScale = s; }, endValue, duration);
        }

        // Fast mode: Euler angles take the shortest way on each axis.
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode)
        {
            var tw = V3(t, () => t.eulerAngles, v => t.rotation = Quaternion.Euler(v), endValue, duration);
            tw.wrap = true;
            return tw;
        }

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration)
        {
            var tw = V3(t, () => t.localEulerAngles, v => t.localRotation = Quaternion.Euler(v), endValue, duration);
            tw.wrap = true;
            return tw;
        }

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration)
        {
            return new Tweener(t, () => new[] { t.sizeDelta.x, t.sizeDelta.y }, v => t.sizeDelta = new Vector2(v[0], v[1]),
                new[] { endValue.x, endValue.y }, duration);
        }

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
        {
            return F(g, () => g.alpha, a => g.alpha = a, endValue, duration);
        }

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return F(g, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, endValue, duration);
        }

        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration)
        {
            return F(r, () => r.color.a, a => { var c = r.color; c.a = a; r.color = c; }, endValue, duration);
        }

        public static Tweener DOColor(this Graphic g, Color endValue, float duration)
        {
            return new Tweener(g, () => { var c = g.color; return new[] { c.r, c.g, c.b, c.a }; },
                v => g.color = new Color(v[0], v[1], v[2], v[3]), new[] { endValue.r, endValue.g, endValue.b, endValue.a }, duration);
        }

        public static Tweener DOFillAmount(this Image i, float endValue, float duration)
        {
            return F(i, () => i.fillAmount, f => i.fillAmount = f, endValue, duration);
        }
    }
}
