// Stand-in for DOTween (DG.Tweening) with only what the game calls: tweens that interpolate over the
// frames' scaled time and end, sequences, delays, the three eases used, callbacks, the DO* shortcuts on
// Transform, Image, TextMeshProUGUI and CanvasGroup, DOKill, and the DOTweenAnimation component.
// Written for this project from its calls; not DOTween's code. The engine stand-in's frames advance it.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad, OutBack }

    public abstract class Tween
    {
        internal float delay, elapsed;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onUpdate, onComplete;
        internal object target;
        internal bool begun, complete, killed;

        internal abstract float Duration { get; }
        internal virtual void Begin() { }
        internal abstract void Apply(float time, bool newLoop);

        /// <summary>Moves to a time counted from the tween's start, delay included.</summary>
        internal void Goto(float t)
        {
            if (t < delay || complete) return;
            if (!begun) { begun = true; Begin(); }
            float d = Duration, lt = t - delay;
            int loop = d <= 0 ? loops : (int)(lt / d);
            bool end = loop >= loops;
            Apply(end ? d : lt - loop * d, loop > 0 && !end);
            onUpdate?.Invoke();
            if (end) { complete = true; onComplete?.Invoke(); }
        }

        internal float Length { get { return delay + Duration * loops; } }

        internal static float Eased(Ease ease, float p)
        {
            switch (ease)
            {
                case Ease.Linear: return p;
                case Ease.OutBack: { const float s = 1.70158f; float q = p - 1; return q * q * ((s + 1) * q + s) + 1; }
                default: return -p * (p - 2);
            }
        }
    }

    public class Tweener : Tween
    {
        internal float duration;
        internal bool unEased;
        internal Func<Action<float>> setup;
        Action<float> set;

        internal override float Duration { get { return duration; } }
        internal override void Begin() { set = setup(); }
        internal override void Apply(float time, bool newLoop)
        {
            float p = duration <= 0 ? 1 : Math.Min(1, time / duration);
            set(unEased ? p : Eased(ease, p));
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        float lastAt;

        public Sequence Append(Tween t) { lastAt = Duration; return Add(lastAt, t); }
        public Sequence Join(Tween t) { return Add(lastAt, t); }

        Sequence Add(float at, Tween t)
        {
            DOTween.tweens.Remove(t);
            items.Add((at, t));
            return this;
        }

        internal override float Duration { get { return items.Count == 0 ? 0 : items.Max(i => i.at + i.tween.Length); } }

        internal override void Apply(float time, bool newLoop)
        {
            foreach (var (at, tween) in items)
            {
                if (newLoop) tween.complete = false;
                tween.Goto(time - at);
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence() { return Add(new Sequence()); }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(null, duration, () => { float s = getter(); return p => setter(s + (endValue - s) * p); });
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Make(null, duration, () => { int s = getter(); return p => setter((int)Math.Round(s + (endValue - s) * p)); });
        }

        internal static Tweener Make(object target, float duration, Func<Action<float>> setup)
        {
            return Add(new Tweener { target = target, duration = duration, setup = setup });
        }

        static T Add<T>(T t) where T : Tween { tweens.Add(t); return t; }

        /// <summary>
        /// Returns nothing and has no complete flag, unlike DOTween's Kill, which returns how many
        /// tweens it killed and can first jump them to their end; tweens already placed in a
        /// sequence were taken out of the list by Sequence.Add, so killing their target does not
        /// reach them.
        /// </summary>
        public static void Kill(object target)
        {
            foreach (Tween t in tweens.Where(t => t.target != null && t.target.Equals(target))) t.killed = true;
        }

        internal static void KillAll() { tweens.Clear(); }

        internal static void Step(float dt)
        {
            foreach (Tween t in tweens.ToList())
            {
                bool targetGone = t.target is UnityEngine.Object o && !o;
                if (!t.killed && !targetGone)
                {
                    t.elapsed += dt;
                    try { t.Goto(t.elapsed); }
                    catch (Exception ex) { Debug.LogException(ex); t.killed = true; }
                }
                if (t.killed || t.complete || targetGone) tweens.Remove(t);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        /// <summary>
        /// A loops value of -1 ends the tween on its first frame here, because Goto treats any loop
        /// number at or past loops as the end (loop is never below 0), whereas DOTween reads -1 as
        /// looping forever.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
        {
            return DOTween.Make(t, duration, () => { Vector3 s = t.position; return p => t.position = Vector3.Lerp(s, endValue, p); });
        }

        public static Tweener DOMoveX(this Transform t, float endValue, float duration)
        {
            return DOTween.Make(t, duration, () => { Vector3 s = t.position; return p => t.position = new Vector3(s.x + (endValue - s.x) * p, t.position.y, t.position.z); });
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration)
        {
            return DOTween.Make(t, duration, () => { Vector3 s = t.localPosition; return p => t.localPosition = Vector3.Lerp(s, endValue, p); });
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
        {
            return DOTween.Make(t, duration, () => { float s = t.localPosition.x; return p => t.localPosition = new Vector3(s + (endValue - s) * p, t.localPosition.y, t.localPosition.z); });
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            return DOTween.Make(t, duration, () => { float s = t.localPosition.y; return p => t.localPosition = new Vector3(t.localPosition.x, s + (endValue - s) * p, t.localPosition.z); });
        }

        /// <summary>
        /// Lerps each Euler angle separately from the current angles in 0..360, so z going from 350
        /// to 10 turns 340 degrees backwards through 180; DOTween's DORotate in its default Fast
        /// mode takes the shortest route, 20 degrees.
        /// </summary>
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration)
        {
            return DOTween.Make(t, duration, () => { Vector3 s = t.eulerAngles; return p => t.eulerAngles = Vector3.Lerp(s, endValue, p); });
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return DOTween.Make(t, duration, () => { Vector3 s = t.localScale; return p => t.localScale = Vector3.Lerp(s, Vector3.one * endValue, p); });
        }

        public static Tweener DOScale(this TextMeshProUGUI label, float endValue, float duration) { return label.transform.DOScale(endValue, duration); }

        /// <summary>Shakes the scale by punch, fading out, and ends at the scale it started from.</summary>
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            // elasticity is never read: the sine swings as far below the start scale as above it,
            // which DOTween does only at elasticity 1, while lower values there shorten the swing
            // back.
            Tweener tw = DOTween.Make(t, duration, () =>
            {
                Vector3 s = t.localScale;
                return p => t.localScale = s + punch * ((float)Math.Sin(p * Math.PI * vibrato) * (1 - p));
            });
            tw.unEased = true;
            return tw;
        }

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return DOTween.Make(g, duration, () => { Color s = g.color; return p => g.color = new Color(s.r, s.g, s.b, s.a + (endValue - s.a) * p); });
        }

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
        {
            return DOTween.Make(g, duration, () => { float s = g.alpha; return p => g.alpha = s + (endValue - s) * p; });
        }

        public static Tweener DOFillAmount(this Image image, float endValue, float duration)
        {
            return DOTween.Make(image, duration, () => { float s = image.fillAmount; return p => image.fillAmount = s + (endValue - s) * p; });
        }
    }

    /// <summary>The inspector-made tween component; DOKill stops the tweens on its object.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        /// <summary>
        /// The component holds no tween settings and builds no tween of its own, unlike DOTween
        /// Pro's DOTweenAnimation, which makes the inspector-set tween and can autoplay it, so only
        /// tweens made elsewhere on this Transform or GameObject are stopped.
        /// </summary>
        public void DOKill()
        {
            DOTween.Kill(transform);
            DOTween.Kill(gameObject);
        }
    }
}
