// Stand-in for DOTween (DG.Tweening): tweens and sequences run on the engine's frame loop and
// fire OnComplete when their time is up; a tween of duration 0 completes on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal object id;
        internal float elapsed;
        internal float duration;
        internal bool playing = true;
        internal Action<float> apply;
        internal TweenCallback onComplete;

        public bool IsActive() { return DOTween.active.Contains(this); }

        /// <summary>Moves the tween on by dt; true once it is done.</summary>
        internal virtual bool Advance(float dt)
        {
            elapsed += dt;
            // The ratio reaches apply unchanged, so every tween runs linearly, whereas DOTween
            // eases by default (OutQuad).
            float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
            apply?.Invoke(t);
            return elapsed >= duration;
        }

        internal void Finish()
        {
            DOTween.active.Remove(this);
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween { }

    /// <summary>Steps run one after another; joined steps run with the one before them.</summary>
    public class Sequence : Tween
    {
        private readonly List<List<Tween>> _steps = new List<List<Tween>>();
        private int _current;

        internal void Add(Tween tween, bool join)
        {
            DOTween.active.Remove(tween);
            if (join && _steps.Count > 0) _steps[_steps.Count - 1].Add(tween);
            else _steps.Add(new List<Tween> { tween });
        }

        internal override bool Advance(float dt)
        {
            while (_current < _steps.Count)
            {
                bool done = true;
                foreach (Tween t in _steps[_current])
                {
                    if (t.elapsed < t.duration || t.duration <= 0f && t.elapsed <= 0f)
                    {
                        if (t.Advance(dt)) t.onComplete?.Invoke(); else done = false;
                    }
                }
                if (!done) return false;
                _current++;
                // Time past the end of a finished step is not carried into the next step, which
                // DOTween's sequences do by laying steps on one timeline.
                dt = 0f;
            }
            return true;
        }
    }

    public static partial class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();
        private static bool _hooked;
        private static float _hookTime;

        internal static T Start<T>(T tween) where T : Tween
        {
            // A new run of the engine (its clock back to an earlier time) drops the hooks and the
            // objects of the run before: the tweens of that run go with them.
            if (_hooked && Time.time < _hookTime) active.Clear();
            _hooked = true;
            _hookTime = Time.time;
            EngineLoop.BeforeUpdate -= Update;
            EngineLoop.BeforeUpdate += Update;
            active.Add(tween);
            return tween;
        }

        private static void Update()
        {
            foreach (Tween tween in active.ToArray())
            {
                if (tween.playing && active.Contains(tween) && tween.Advance(Time.deltaTime)) tween.Finish();
            }
        }

        public static Sequence Sequence() { return Start(new Sequence()); }

        public static Tweener To(Action<float> apply, float duration)
        {
            return Start(new Tweener { apply = apply, duration = duration });
        }

        public static int Kill(object id, bool complete = false)
        {
            int killed = 0;
            foreach (Tween tween in active.ToArray())
            {
                if (Equals(tween.id, id)) { tween.Kill(complete); killed++; }
            }
            return killed;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s.Add(t, false); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s.Add(t, true); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.Add(new Tween { duration = interval }, false); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.Add(new Tween { onComplete = callback }, false); return s; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (!DOTween.active.Contains(t)) return;
            // A sequence has no apply, so its steps are not set to their end values, unlike
            // DOTween, which completes a sequence's children.
            if (complete) { t.apply?.Invoke(1f); t.Finish(); }
            else DOTween.active.Remove(t);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            // The start alpha is read when the tween is made; DOTween reads it when the tween
            // starts, which differs for a tween that waits in a sequence.
            float start = target.alpha;
            return DOTween.To(t => target.alpha = start + (endValue - start) * t, duration);
        }
    }
}
