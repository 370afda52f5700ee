// Stand-in for DOTween (DG.Tweening): tweens that interpolate over the player's game time, with
// sequences, delay, ease, completion callbacks and kill. Not DOTween; written from the app's calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { OutQuad, Linear }

    public abstract class Tween
    {
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal Action onComplete;
        internal UnityEngine.Object target;
        internal bool started, killed, nested;

        internal virtual void Begin() { }
        internal abstract void Apply(float t);

        /// <summary>Advances by dt; true once complete.</summary>
        internal bool Advance(float dt)
        {
            if (killed) return true;
            if (!(target is null) && !target) { killed = true; return true; }
            elapsed += dt;
            if (elapsed < delay) return false;
            if (!started) { started = true; Begin(); }
            float t = duration <= 0 ? 1 : Mathf.Clamp01((elapsed - delay) / duration);
            Apply(Eased(t));
            if (t < 1) return false;
            killed = true;
            onComplete?.Invoke();
            return true;
        }

        float Eased(float t) => ease == Ease.Linear ? t : 1 - (1 - t) * (1 - t);
    }

    public class Tweener : Tween
    {
        internal Func<float[]> getter;
        internal Action<float[]> setter;
        internal float[] from, to;
        internal override void Begin() => from = getter();
        internal override void Apply(float t)
        {
            var v = new float[to.Length];
            for (int i = 0; i < v.Length; i++) v[i] = from[i] + (to[i] - from[i]) * t;
            setter(v);
        }
    }

    public class Sequence : Tween
    {
        readonly List<Tween> parts = new List<Tween>();
        internal Sequence Add(Tween t)
        {
            if (started || t.started) return this;
            DOTween.running.Remove(t);
            t.nested = true;
            parts.Add(t);
            duration = Math.Max(duration, t.delay + t.duration);
            return this;
        }
        internal override void Apply(float t)
        {
            foreach (var p in parts) if (!p.killed) p.Advance(Time.deltaTime);
            if (t >= 1) foreach (var p in parts) while (!p.Advance(p.duration + p.delay)) { }
        }
    }

    /// <summary>Drives every running tween once a frame, as DOTween's own component does.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            foreach (var t in DOTween.running.ToArray())
                if (t.Advance(Time.deltaTime)) DOTween.running.Remove(t);
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> running = new List<Tween>();
        static DOTweenComponent driver;

        internal static T Play<T>(T t) where T : Tween
        {
            if (!driver)
            {
                running.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<DOTweenComponent>();
            }
            running.Add(t);
            return t;
        }

        public static Sequence Sequence() => Play(new Sequence { ease = Ease.Linear });

        internal static Tweener To(UnityEngine.Object target, Func<float[]> getter, Action<float[]> setter, float[] to, float duration) =>
            Play(new Tweener { target = target, getter = getter, setter = setter, to = to, duration = duration });
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = () => action(); return t; }
        public static Sequence Join(this Sequence s, Tween t) => s.Add(t);
    }

    public delegate void TweenCallback();

    public static class TweenExtensions
    {
        public static void Kill(this Tween t) => t.killed = true;
        public static bool IsPlaying(this Tween t) => !t.killed && (t.started || !t.nested);
    }

    public static class ShortcutExtensions
    {
        static float[] A(params float[] v) => v;

        /// <summary>
        /// snapping is ignored in this stub, here and in DOMove; DOTween rounds the values to whole
        /// numbers when it is true.
        /// </summary>
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
            DOTween.To(t, () => A(t.localPosition.x), v => t.localPosition = new Vector3(v[0], t.localPosition.y, t.localPosition.z), A(endValue), duration);
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.To(t, () => A(t.position.x, t.position.y, t.position.z), v => t.position = new Vector3(v[0], v[1], v[2]), A(endValue.x, endValue.y, endValue.z), duration);
        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            DOTween.To(t, () => A(t.localScale.x, t.localScale.y, t.localScale.z), v => t.localScale = new Vector3(v[0], v[1], v[2]), A(endValue, endValue, endValue), duration);
        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) =>
            DOTween.To(g, () => A(g.alpha), v => g.alpha = v[0], A(endValue), duration);
        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration) =>
            DOTween.To(r, () => A(r.color.a), v => r.color = new Color(r.color.r, r.color.g, r.color.b, v[0]), A(endValue), duration);
        public static Tweener DOColor(this Graphic g, Color endValue, float duration) =>
            DOTween.To(g, () => A(g.color.r, g.color.g, g.color.b, g.color.a), v => g.color = new Color(v[0], v[1], v[2], v[3]), A(endValue.r, endValue.g, endValue.b, endValue.a), duration);
        public static Tweener DOFillAmount(this Image i, float endValue, float duration) =>
            DOTween.To(i, () => A(i.fillAmount), v => i.fillAmount = v[0], A(endValue), duration);
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>Only named in a using line of the app; nothing in it is called.</summary>
    internal static class Unused { }
}
