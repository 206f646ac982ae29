// Plain stand-in of the DOTween tween library: the shortcut extension methods the game's scripts call,
// each a tween that moves one value of its target frame by frame.
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // Transform

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
        {
            return Vec(t, duration, () => t.position, v => t.position = v, endValue);
        }

        public static Tweener DOMoveY(this Transform t, float endValue, float duration)
        {
            return Axis(t, duration, () => t.position, v => t.position = v, 1, endValue);
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
        {
            return Axis(t, duration, () => t.localPosition, v => t.localPosition = v, 0, endValue);
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            return Axis(t, duration, () => t.localPosition, v => t.localPosition = v, 1, endValue);
        }

        public static Tweener DOLocalMoveZ(this Transform t, float endValue, float duration)
        {
            return Axis(t, duration, () => t.localPosition, v => t.localPosition = v, 2, endValue);
        }

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration)
        {
            // Euler angles are lerped straight here, so a turn from 350 to 10 degrees sweeps 340
            // degrees back through 180, while DOTween's default rotate mode takes the shortest way
            // round.
            return Vec(t, duration, () => t.rotation.eulerAngles, v => t.rotation = Quaternion.Euler(v), endValue);
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return Vec(t, duration, () => t.localScale, v => t.localScale = v, Vector3.one * endValue);
        }

        public static Tweener DOScaleX(this Transform t, float endValue, float duration)
        {
            return Axis(t, duration, () => t.localScale, v => t.localScale = v, 0, endValue);
        }

        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
        {
            return Axis(t, duration, () => t.localScale, v => t.localScale = v, 1, endValue);
        }

        public static Tweener DOScaleZ(this Transform t, float endValue, float duration)
        {
            return Axis(t, duration, () => t.localScale, v => t.localScale = v, 2, endValue);
        }

        // x and z follow the ease; y adds numJumps linear hops of height jumpPower to the eased lerp.
        public static Tweener DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            // snapping is ignored here, while DOTween rounds the moved values to whole numbers
            // when it is true.
            return DOTween.New(t, duration, () =>
            {
                Vector3 a = t.position;
                return (e, r) =>
                {
                    float f = r * numJumps - MathF.Floor(r * numJumps);
                    Vector3 p = Vector3.LerpUnclamped(a, endValue, e);
                    p.y += jumpPower * 4f * f * (1 - f);
                    t.position = p;
                };
            });
        }

        /// <summary>
        /// randomness and snapping are ignored here, so each offset points in a free random
        /// direction, while in DOTween randomness sets how far the direction of one shake may
        /// differ from the last and snapping rounds to whole numbers.
        /// </summary>
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return Shake(t, duration, strength, vibrato, fadeOut, () => t.position, v => t.position = v);
        }

        /// <summary>
        /// randomness is ignored here as well.
        /// </summary>
        public static Tweener DOShakeScale(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return Shake(t, duration, strength, vibrato, fadeOut, () => t.localScale, v => t.localScale = v);
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }

        // Camera

        public static Tweener DOOrthoSize(this Camera c, float endValue, float duration)
        {
            return Num(c, duration, () => c.orthographicSize, v => c.orthographicSize = v, endValue);
        }

        public static Tweener DOShakeRotation(this Camera c, float duration, float strength = 90, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            // randomness is ignored here too, as in the other shakes.
            return Shake(c, duration, strength, vibrato, fadeOut, () => c.transform.rotation.eulerAngles, v => c.transform.rotation = Quaternion.Euler(v));
        }

        // Material

        public static Tweener DOFade(this Material m, float endValue, float duration)
        {
            return Alpha(m, duration, () => m.color, c => m.color = c, endValue);
        }

        public static Tweener DOFade(this Material m, float endValue, string property, float duration)
        {
            return Alpha(m, duration, () => m.GetColor(property), c => m.SetColor(property, c), endValue);
        }

        public static Tweener DOColor(this Material m, Color endValue, float duration)
        {
            return Col(m, duration, () => m.color, c => m.color = c, endValue);
        }

        public static int DOKill(this Material target, bool complete = false) { return DOTween.Kill(target, complete); }

        // UI

        public static Tweener DOFade(this Image g, float endValue, float duration)
        {
            return Alpha(g, duration, () => g.color, c => g.color = c, endValue);
        }

        public static Tweener DOFade(this Text g, float endValue, float duration)
        {
            return Alpha(g, duration, () => g.color, c => g.color = c, endValue);
        }

        public static Tweener DOColor(this Text g, Color endValue, float duration)
        {
            return Col(g, duration, () => g.color, c => g.color = c, endValue);
        }

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
        {
            return Num(g, duration, () => g.alpha, v => g.alpha = v, endValue);
        }

        // Builders: each reads its start value when the tween starts.

        static Tweener Num(Object target, float d, Func<float> get, Action<float> set, float end)
        {
            return DOTween.New(target, d, () => { float a = get(); return (e, r) => set(a + (end - a) * e); });
        }

        static Tweener Vec(Object target, float d, Func<Vector3> get, Action<Vector3> set, Vector3 end)
        {
            return DOTween.New(target, d, () => { Vector3 a = get(); return (e, r) => set(Vector3.LerpUnclamped(a, end, e)); });
        }

        // Moves one axis only, so tweens on the other axes of the same vector run alongside.
        static Tweener Axis(Object target, float d, Func<Vector3> get, Action<Vector3> set, int axis, float end)
        {
            return DOTween.New(target, d, () =>
            {
                Vector3 v = get();
                float a = axis == 0 ? v.x : axis == 1 ? v.y : v.z;
                return (e, r) =>
                {
                    Vector3 w = get();
                    float f = a + (end - a) * e;
                    if (axis == 0) w.x = f; else if (axis == 1) w.y = f; else w.z = f;
                    set(w);
                };
            });
        }

        static Tweener Alpha(Object target, float d, Func<Color> get, Action<Color> set, float end)
        {
            return DOTween.New(target, d, () =>
            {
                float a = get().a;
                return (e, r) => { Color c = get(); c.a = a + (end - a) * e; set(c); };
            });
        }

        static Tweener Col(Object target, float d, Func<Color> get, Action<Color> set, Color end)
        {
            return DOTween.New(target, d, () => { Color a = get(); return (e, r) => set(Color.Lerp(a, end, e)); });
        }

        // vibrato random offsets a second, fading out; the last frame is back on the start value.
        static Tweener Shake(Object target, float d, float strength, int vibrato, bool fadeOut, Func<Vector3> get, Action<Vector3> set)
        {
            return DOTween.New(target, d, () =>
            {
                Vector3 a = get();
                int n = Math.Max(1, (int)MathF.Round(vibrato * d));
                var offs = new Vector3[n];
                for (int i = 0; i < n; i++)
                    offs[i] = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * strength;
                return (e, r) => set(r >= 1 ? a : a + offs[Math.Min(n - 1, (int)(r * n))] * (fadeOut ? 1 - r : 1));
            });
        }
    }
}
