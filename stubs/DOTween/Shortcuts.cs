// Stand-in for DOTween (DG.Tweening): a small working tween engine driven by the engine stand-in's frame clock; only the members the game calls.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>The DOxxx shortcuts. Each starts on its own from the next frame, reading its start value then.</summary>
    public static class ShortcutExtensions
    {
        // ---- alpha fades ----

        /// <summary>Fades the alpha of a Graphic's color (Image, Text).</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Reg(TweenerCore.Float(target, () => target.color.a,
                a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration, false));
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Reg(TweenerCore.Float(target, () => target.alpha, a => target.alpha = a, endValue, duration, false));
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Reg(TweenerCore.Float(target, () => target.color.a,
                a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration, false));
        }

        // ---- position ----

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Reg(TweenerCore.Vector3(target, () => target.position, v => target.position = v, endValue, duration, snapping));
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Reg(TweenerCore.Float(target, () => target.position.x,
                x => { Vector3 p = target.position; p.x = x; target.position = p; }, endValue, duration, snapping));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Reg(TweenerCore.Vector3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Reg(TweenerCore.Float(target, () => target.localPosition.x,
                x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration, snapping));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Reg(TweenerCore.Float(target, () => target.localPosition.y,
                y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration, snapping));
        }

        /// <summary>A Sequence (default ease OutQuad, like DOTween's): x/z go straight to the end, y
        /// follows the line to the end plus <paramref name="numJumps"/> arcs of height <paramref name="jumpPower"/>.</summary>
        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Sequence s = DOTween.Sequence();
            s.DoAppend(new LocalJumpTweener(target, endValue, jumpPower, numJumps, duration, snapping));
            s.easeType = Ease.OutQuad;
            return s;
        }

        // ---- rotation ----

        /// <summary>Fast: each axis turns the shortest way to the target angle. Relative: the given
        /// angles are added over time (360 is one whole turn).</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Reg(new LocalRotateTweener(target, endValue, duration, mode));
        }

        // ---- scale ----

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Reg(TweenerCore.Vector3(target, () => target.localScale, v => target.localScale = v, endValue, duration, false));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Reg(TweenerCore.Float(target, () => target.localScale.x,
                x => { Vector3 s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration, false));
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Reg(TweenerCore.Float(target, () => target.localScale.y,
                y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration, false));
        }

        // ---- RectTransform ----

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Reg(TweenerCore.Vector2(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, snapping));
        }

        static Tweener Reg(Tweener t)
        {
            return DOTween.Register(t);
        }
    }
}
