// Stand-in for DOTween's shortcut extensions: tweens of the transform, UI and renderer properties the game calls.
// Each tween's target is the component, so DOKill on it kills them.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener Move(Transform t, Func<Vector3, float> get, Func<Vector3, float, Vector3> set, float end, float d, bool local) =>
            Tweens.Make(() => get(local ? t.localPosition : t.position),
                v => { if (local) t.localPosition = set(t.localPosition, v); else t.position = set(t.position, v); }, end, d, t);

        /// <summary>
        /// Every snapping argument in this file is ignored, so values are never rounded to whole
        /// numbers, unlike DOTween, which snaps them when snapping is true.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 end, float d, bool snapping = false) => Tweens.Make(() => t.position, v => t.position = v, end, d, t);
        public static Tweener DOMoveX(this Transform t, float end, float d, bool snapping = false) => Move(t, p => p.x, (p, v) => new Vector3(v, p.y, p.z), end, d, false);
        public static Tweener DOMoveY(this Transform t, float end, float d, bool snapping = false) => Move(t, p => p.y, (p, v) => new Vector3(p.x, v, p.z), end, d, false);
        public static Tweener DOMoveZ(this Transform t, float end, float d, bool snapping = false) => Move(t, p => p.z, (p, v) => new Vector3(p.x, p.y, v), end, d, false);
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float d, bool snapping = false) => Tweens.Make(() => t.localPosition, v => t.localPosition = v, end, d, t);
        public static Tweener DOLocalMoveY(this Transform t, float end, float d, bool snapping = false) => Move(t, p => p.y, (p, v) => new Vector3(p.x, v, p.z), end, d, true);
        public static Tweener DOScale(this Transform t, Vector3 end, float d) => Tweens.Make(() => t.localScale, v => t.localScale = v, end, d, t);
        public static Tweener DOScale(this Transform t, float end, float d) => DOScale(t, new Vector3(end, end, end), d);
        public static Tweener DOScaleY(this Transform t, float end, float d) => Tweens.Make(() => t.localScale.y, v => t.localScale = new Vector3(t.localScale.x, v, t.localScale.z), end, d, t);
        /// <summary>
        /// RotateMode is ignored and each Euler angle is lerped on its own, so going from 10 to 350
        /// degrees turns 340 degrees the long way, unlike DOTween's Fast mode, which takes the
        /// shortest turn.
        /// </summary>
        public static Tweener DORotate(this Transform t, Vector3 end, float d, RotateMode mode = RotateMode.Fast) =>
            Tweens.Make(() => t.eulerAngles, v => t.eulerAngles = v, end, d, t);
        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float d, RotateMode mode = RotateMode.Fast) =>
            Tweens.Make(() => t.localEulerAngles, v => t.localEulerAngles = v, end, d, t);

        /// <summary>Shakes the value towards punch and back, settling at the start.</summary>
        public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float d, int vibrato = 10, float elasticity = 1f, bool snapping = false)
        {
            Vector3 start = t.localPosition;
            return Tweens.Make(() => 0f, k => t.localPosition = start + punch * Punch(k, vibrato), 1f, d, t);
        }
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float d, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 start = t.localScale;
            return Tweens.Make(() => 0f, k => t.localScale = start + punch * Punch(k, vibrato), 1f, d, t);
        }
        static float Punch(float k, int vibrato) => (float)(Math.Sin(k * Math.PI * Math.Max(1, vibrato)) * (1 - k));

        /// <summary>Moves to end in one or more hops of this height.</summary>
        public static Sequence DOJump(this Transform t, Vector3 end, float jumpPower, int numJumps, float d, bool snapping = false)
        {
            Vector3 start = t.position;
            Sequence s = DOTween.Sequence();
            s.Append(Tweens.Make(() => 0f, k =>
            {
                float hop = (float)Math.Abs(Math.Sin(k * Math.PI * Math.Max(1, numJumps)));
                t.position = Vector3.LerpUnclamped(start, end, k) + new Vector3(0, hop * jumpPower, 0);
            }, 1f, d, t).SetEase(Ease.Linear));
            s._target = t;
            return s;
        }

        /// <summary>Moves along the points of the path (straight between points).</summary>
        public static Tweener DOPath(this Transform t, Vector3[] path, float d, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            Vector3 start = t.position;
            Vector3[] points = new[] { start }.Concat(path).ToArray();
            // pathType, pathMode and resolution are ignored, so a CatmullRom path runs straight
            // from point to point in this stub, unlike DOTween, which curves it.
            return Tweens.Make(() => 0f, k =>
            {
                float at = k * (points.Length - 1);
                int i = Math.Min((int)at, points.Length - 2);
                t.position = Vector3.LerpUnclamped(points[i], points[i + 1], at - i);
            }, 1f, d, t);
        }

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 end, float d, bool snapping = false) => Tweens.Make(() => t.anchoredPosition, v => t.anchoredPosition = v, end, d, t);
        public static Tweener DOAnchorPosX(this RectTransform t, float end, float d, bool snapping = false) =>
            Tweens.Make(() => t.anchoredPosition.x, v => t.anchoredPosition = new Vector2(v, t.anchoredPosition.y), end, d, t);
        public static Tweener DOAnchorPosY(this RectTransform t, float end, float d, bool snapping = false) =>
            Tweens.Make(() => t.anchoredPosition.y, v => t.anchoredPosition = new Vector2(t.anchoredPosition.x, v), end, d, t);
        public static Tweener DOSizeDelta(this RectTransform t, Vector2 end, float d, bool snapping = false) => Tweens.Make(() => t.sizeDelta, v => t.sizeDelta = v, end, d, t);

        public static Tweener DOFade(this Graphic g, float end, float d) => Tweens.Alpha(() => g.color, c => g.color = c, end, d, g);
        public static Tweener DOFade(this SpriteRenderer r, float end, float d) => Tweens.Alpha(() => r.color, c => r.color = c, end, d, r);
        public static Tweener DOFade(this CanvasGroup g, float end, float d) => Tweens.Make(() => g.alpha, v => g.alpha = v, end, d, g);
        public static Tweener DOFade(this Material m, float end, float d) => Tweens.Alpha(() => m.color, c => m.color = c, end, d, m);
        public static Tweener DOOrthoSize(this Camera c, float end, float d) => Tweens.Make(() => c.orthographicSize, v => c.orthographicSize = v, end, d, c);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
