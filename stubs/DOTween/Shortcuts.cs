// Stand-in for DOTween's Transform, Graphic and generic shortcuts (DOMove, DOMoveY, DOLookAt,
// DOJump, DORotate, DOFade, DOKill, DOTween.To with getter/setter), easing settings and sequence
// Insert/IsComplete/Complete: the tweens run on the frame loop like the others (linear in time).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InBack, OutBack, InOutBack }

    public static partial class DOTween
    {
        internal static readonly Dictionary<Tween, object> targets = new Dictionary<Tween, object>();

        internal static T Target<T>(T tween, object target) where T : Tween
        {
            targets[tween] = target;
            return tween;
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            int start = getter();
            return To(t => setter((int)Math.Round(start + (endValue - start) * t)), duration);
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float start = getter();
            return To(t => setter(start + (endValue - start) * t), duration);
        }
    }

    public static class EaseExtensions
    {
        /// <summary>
        /// The ease is ignored and tweens stay linear, unlike DOTween, which shapes each tween's
        /// progress by it.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { return t; }

        /// <summary>Runs t starting atPosition seconds after the sequence's last step starts.</summary>
        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            DOTween.active.Remove(t);
            var delayed = new Sequence();
            delayed.AppendInterval(atPosition);
            delayed.Add(t, false);
            // DOTween counts atPosition from the start of the whole sequence; the two agree only
            // when the last step starts at 0.
            s.Add(delayed, true);
            return s;
        }

        public static bool IsComplete(this Tween t) { return !DOTween.active.Contains(t); }

        public static void Complete(this Tween t, bool withCallbacks = false)
        {
            if (!DOTween.active.Contains(t)) return;
            // On a sequence, only the current step gets this time and later steps with a duration
            // are left unrun, though Finish still fires OnComplete; DOTween completes every step.
            t.Advance(float.MaxValue / 2);
            t.Finish();
        }
    }

    public static class TransformShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            // The start is taken when the tween is made, not when it starts as in DOTween, so a
            // tween waiting in a sequence begins from an old position.
            Vector3 start = target.position;
            return DOTween.Target(DOTween.To(t => target.position = Vector3.Lerp(start, endValue, t), duration), target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 start = target.localScale;
            Vector3 end = new Vector3(endValue, endValue, endValue);
            return DOTween.Target(DOTween.To(t => target.localScale = Vector3.Lerp(start, end, t), duration), target);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            Vector3 start = target.position;
            return DOTween.Target(DOTween.To(t => target.position = new Vector3(start.x, start.y + (endValue - start.y) * t, start.z), duration), target);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            Quaternion start = target.rotation;
            Quaternion end = Quaternion.Euler(endValue);
            return DOTween.Target(DOTween.To(t => target.rotation = Quaternion.Slerp(start, end, t), duration), target);
        }

        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration)
        {
            Quaternion start = target.rotation;
            Vector3 forward = towards - target.position;
            Quaternion end = forward == Vector3.zero ? start : Quaternion.LookRotation(forward);
            return DOTween.Target(DOTween.To(t => target.rotation = Quaternion.Slerp(start, end, t), duration), target);
        }

        /// <summary>Moves to endValue while rising and falling jumpPower high numJumps times.</summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Vector3 start = target.position;
            var sequence = DOTween.Sequence();
            sequence.Append(DOTween.To(t =>
            {
                float jump = Mathf.Abs(Mathf.Sin(t * Mathf.PI * Math.Max(1, numJumps))) * jumpPower;
                target.position = Vector3.Lerp(start, endValue, t) + new Vector3(0, jump, 0);
            }, duration));
            return DOTween.Target(sequence, target);
        }

        /// <summary>Stops the tweens started on this transform.</summary>
        public static int DOKill(this Transform target, bool complete = false)
        {
            int killed = 0;
            foreach (KeyValuePair<Tween, object> pair in new List<KeyValuePair<Tween, object>>(DOTween.targets))
            {
                if (!ReferenceEquals(pair.Value, target)) continue;
                DOTween.targets.Remove(pair.Key);
                if (DOTween.active.Contains(pair.Key)) { pair.Key.Kill(complete); killed++; }
            }
            return killed;
        }
    }

    public static class GraphicShortcutExtensions
    {
        public static Tweener DOFade(this UnityEngine.UI.Graphic target, float endValue, float duration)
        {
            Color start = target.color;
            return DOTween.To(t => target.color = new Color(start.r, start.g, start.b, start.a + (endValue - start.a) * t), duration);
        }
    }
}
