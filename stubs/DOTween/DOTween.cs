// Stand-in for DOTween (DG.Tweening): a small working tween engine, advanced by the stand-in's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, InOutSine, InOutQuad }

    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class Tween
    {
        internal float duration, elapsed;
        /// <summary>
        /// New tweens ease linearly in this stub, while DOTween's default ease is OutQuad.
        /// </summary>
        internal Ease ease = Ease.Linear;
        internal UnityEngine.Object target;
        internal Action<float> apply;
        internal bool complete;

        internal void Step(float deltaTime)
        {
            elapsed = Math.Min(duration, elapsed + deltaTime);
            float t = duration <= 0 ? 1 : elapsed / duration;
            apply(ease switch
            {
                Ease.InOutSine => -(MathF.Cos(MathF.PI * t) - 1) / 2,
                Ease.InOutQuad => t < 0.5f ? 2 * t * t : 1 - MathF.Pow(-2 * t + 2, 2) / 2,
                _ => t,
            });
            complete = elapsed >= duration;
        }
    }

    public class Tweener : Tween { }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();

        internal static Tweener Add(UnityEngine.Object target, float duration, Action<float> apply)
        {
            Tweener tween = new Tweener { target = target, duration = duration, apply = apply };
            _tweens.Add(tween);
            return tween;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float start = getter();
            return Add(null, duration, t => setter(start + (endValue - start) * t));
        }

        internal static void Advance(float deltaTime)
        {
            foreach (Tween tween in _tweens.ToArray())
            {
                if (tween.target is not null && tween.target == null) tween.complete = true;
                else Engine.Guard(() => tween.Step(deltaTime));
            }
            _tweens.RemoveAll(t => t.complete);
        }

        internal static int Kill(UnityEngine.Object target) => _tweens.RemoveAll(t => ReferenceEquals(t.target, target));

        internal static void Clear() => _tweens.Clear();
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            Quaternion start = target.localRotation, end = Quaternion.Euler(endValue);
            return DOTween.Add(target, duration, t => target.localRotation = t >= 1 ? end : Quaternion.Slerp(start, end, t));
        }

        /// <summary>Kills the tweens running on the transform; it stays where they left it.</summary>
        public static int DOKill(this Component target) => DOTween.Kill(target);

        /// <summary>Moves the transform by random offsets that fade out; it ends where it started.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            Vector3 start = target.localPosition;
            // Both shakes ignore vibrato and randomness here and pick a fresh random offset every
            // frame. DOTween uses vibrato to set the number of shakes and randomness to bound
            // their direction.
            return DOTween.Add(target, duration, t => target.localPosition = t >= 1 ? start : start + RandomOffset(strength * (fadeOut ? 1 - t : 1)));
        }

        /// <summary>Turns the transform by random angles that fade out; it ends where it started.</summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            Quaternion start = target.localRotation;
            return DOTween.Add(target, duration, t => target.localRotation = t >= 1 ? start : start * Quaternion.Euler(RandomOffset(strength * (fadeOut ? 1 - t : 1))));
        }

        private static Vector3 RandomOffset(float strength) =>
            new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * strength;
    }
}
