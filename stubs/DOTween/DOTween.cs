// Stand-in for DOTween (Demigiant, DG.Tweening): tweens that advance with the host's frames, driven by a hidden
// DontDestroyOnLoad MonoBehaviour, with SetEase/SetRelative/OnComplete and the shortcuts the game calls.
// As in DOTween's safe mode, a tween whose target was destroyed is killed quietly.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    /// <summary>
    /// Only these five eases exist here, so any other DOTween ease name fails to compile; Unset
    /// falls to the OutQuad curve in Evaluate, which is DOTween's default ease.
    /// </summary>
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public class Tween
    {
        internal float Duration;
        internal float Elapsed;
        internal bool Started;
        internal bool Relative;
        internal Ease Ease = Ease.OutQuad;
        internal TweenCallback OnCompleteCallback;
        internal UnityEngine.Object Target;
        // Begin captures the start values (at the tween's first update, as DOTween does, so that settings
        // such as SetRelative made after creation count); Apply sets the eased progress.
        internal Action<bool> Begin;
        internal Action<float> Apply;

        internal float Evaluate(float t)
        {
            switch (Ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                default: return 1f - (1f - t) * (1f - t);
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, float duration, Action<bool> begin, Action<float> apply)
        {
            Target = target;
            Duration = duration;
            Begin = begin;
            Apply = apply;
            DOTween.Add(this);
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> Tweens = new List<Tween>();
        static DOTweenComponent _driver;

        public static void Init()
        {
            if (_driver != null)
                return;
            var gameObject = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(gameObject);
            _driver = gameObject.AddComponent<DOTweenComponent>();
        }

        internal static void Add(Tween tween)
        {
            Init();
            Tweens.Add(tween);
        }

        internal static void Update(float deltaTime)
        {
            foreach (var tween in Tweens.ToArray())
            {
                // Safe mode: the target was destroyed (or the tween's owner object is gone).
                if (!ReferenceEquals(tween.Target, null) && tween.Target == null)
                {
                    Tweens.Remove(tween);
                    continue;
                }
                if (!tween.Started)
                {
                    tween.Started = true;
                    tween.Begin(tween.Relative);
                }
                else
                    tween.Elapsed += deltaTime;
                var t = tween.Duration <= 0f ? 1f : Mathf.Clamp01(tween.Elapsed / tween.Duration);
                tween.Apply(tween.Evaluate(t));
                // Each tween runs once and is dropped when it completes; there are no loops,
                // delays, pausing or Kill here, unlike DOTween.
                if (t >= 1f)
                {
                    Tweens.Remove(tween);
                    tween.OnCompleteCallback?.Invoke();
                }
            }
        }
    }

    internal class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return new Tweener(null, duration, _ => { }, t => onVirtualUpdate(Mathf.LerpUnclamped(from, to, t)));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.Ease = ease;
            return tween;
        }

        public static T SetRelative<T>(this T tween, bool isRelative) where T : Tween
        {
            tween.Relative = isRelative;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.OnCompleteCallback = action;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default, to = default;
            return new Tweener(target, duration,
                relative => { from = target.position; to = relative ? from + endValue : endValue; },
                t => target.position = Vector3.LerpUnclamped(from, to, t));
        }

        // FastBeyond360 turns through every degree of the difference; Fast takes the shortest way per axis.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 from = default, to = default;
            return new Tweener(target, duration,
                relative =>
                {
                    from = target.localEulerAngles;
                    to = relative ? from + endValue : endValue;
                    // WorldAxisAdd and LocalAxisAdd are handled like FastBeyond360 here, as a
                    // plain lerp of local Euler angles to endValue as an absolute target, unlike
                    // DOTween, where those modes always treat the end value as relative and add it
                    // around world or local axes.
                    if (mode == RotateMode.Fast && !relative)
                        to = from + new Vector3(Mathf.DeltaAngle(from.x, to.x), Mathf.DeltaAngle(from.y, to.y), Mathf.DeltaAngle(from.z, to.z));
                },
                t => target.localEulerAngles = Vector3.LerpUnclamped(from, to, t));
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float from = 0f, to = 0f;
            return new Tweener(target, duration,
                relative => { from = target.alpha; to = relative ? from + endValue : endValue; },
                t => target.alpha = Mathf.LerpUnclamped(from, to, t));
        }
    }
}

// Named by a using only; a namespace reaches another assembly only through a type.
namespace DG.Tweening.Plugins.Core.PathCore
{
    internal static class Namespace { }
}
