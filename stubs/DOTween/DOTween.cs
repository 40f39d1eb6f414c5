// Stand-in for DOTween: float tweens and sequences of them, advanced each frame with DOTween's default ease, OutQuad.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        public object id;
        internal TweenCallback onUpdate, onComplete;
        internal float elapsed;
        internal bool isComplete;

        internal abstract float duration { get; }
        protected abstract void Goto(float time);

        /// <summary>Plays up to dt more seconds; true once complete (OnComplete has run).</summary>
        internal bool Advance(float dt)
        {
            elapsed = Mathf.Min(elapsed + dt, duration);
            Goto(elapsed);
            if (onUpdate != null) onUpdate();
            if (elapsed < duration) return false;
            isComplete = true;
            if (onComplete != null) onComplete();
            return true;
        }
    }

    public sealed class Tweener : Tween
    {
        readonly DOSetter<float> setter;
        readonly float from, to, length;

        internal Tweener(DOSetter<float> setter, float from, float to, float length)
        {
            this.setter = setter;
            this.from = from;
            this.to = to;
            this.length = length;
        }

        internal override float duration { get { return length; } }

        protected override void Goto(float time)
        {
            float p = time / length;
            setter(time >= length ? to : from + (to - from) * p * (2 - p));
        }
    }

    /// <summary>Plays its tweens one after another; they are driven by the sequence only.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<Tween> tweens = new List<Tween>();

        internal override float duration
        {
            get
            {
                float d = 0;
                foreach (Tween t in tweens) d += t.duration;
                return d;
            }
        }

        public Sequence Append(Tween t)
        {
            DOTween.tweens.Remove(t);
            tweens.Add(t);
            return this;
        }

        protected override void Goto(float time)
        {
            foreach (Tween t in tweens)
            {
                if (time < 0) break;
                if (!t.isComplete) t.Advance(Mathf.Min(time, t.duration) - t.elapsed);
                time -= t.duration;
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent component;

        /// <summary>
        /// In this stub the start value is fixed at creation. DOTween's To instead reads it through
        /// a getter when the tween starts. So DOValue here tweens from the slider's value at the
        /// moment of the call.
        /// </summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return Add(new Tweener(setter, startValue, endValue, duration));
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        static T Add<T>(T t) where T : Tween
        {
            if (!component) component = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            tweens.Add(t);
            return t;
        }
    }

    class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            foreach (Tween t in DOTween.tweens.ToArray())
            {
                try
                {
                    if (!t.Advance(Time.deltaTime)) continue;
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString()); // the tween is killed, as in DOTween's safe mode
                }
                DOTween.tweens.Remove(t);
            }
        }

        void OnDestroy() { DOTween.tweens.Clear(); }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOValue(this Slider target, float endValue, float duration)
        {
            return DOTween.To(v => target.value = v, target.value, endValue, duration);
        }
    }
}
