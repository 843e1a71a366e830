// Stand-in for the DOTween tween library: small working replacement written from the game's calls.
// Tweens advance each frame in a hidden runner's Update by Time.deltaTime, or by
// Time.unscaledDeltaTime after SetUpdate(true); a tween whose target was destroyed is killed silently.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only Normal exists here. DOTween also has the Late, Fixed and Manual update types.
    /// </summary>
    public enum UpdateType { Normal }

    // The eases the game sets, and OutQuad, a tween's ease when none is set (Unset).
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, OutQuad, OutCubic, OutBack }

    public static class DOTween
    {
        // Running top-level tweens (tweens inside a sequence are run by their sequence).
        internal static readonly List<Tween> Active = new List<Tween>();

        static DOTween() { Engine.Resetting += () => Active.Clear(); }

        /// <summary>
        /// Does nothing here. In DOTween, Init sets the library up and returns its settings object,
        /// and the library sets itself up on the first tween if Init was never called.
        /// </summary>
        public static void Init() { }

        public static Sequence Sequence() => Add(new Sequence());

        internal static T Add<T>(T t) where T : Tween
        {
            Active.Add(t);
            StandIns.Runner.Ensure();
            return t;
        }

        internal static void Step()
        {
            foreach (var t in Active.ToArray())
                if (!t.killed) t.Advance(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
            Active.RemoveAll(t => t.killed);
        }

        internal static int Kill(object target, bool complete)
        {
            int n = 0;
            foreach (var t in Active.ToArray())
                if (!t.killed && ReferenceEquals(t.target, target)) { t.DoKill(complete); n++; }
            return n;
        }
    }

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled, killed;
        internal TweenCallback onComplete;

        internal bool TargetGone => target is not null && target == null;

        // Puts the tween at `time` seconds from its start (0..duration).
        internal abstract void Goto(float time);

        internal void Advance(float dt)
        {
            if (TargetGone) { killed = true; return; }
            elapsed += dt;
            Goto(Math.Min(elapsed, duration));
            if (elapsed >= duration) Finish();
        }

        internal void DoKill(bool complete)
        {
            if (killed) return;
            if (!complete) { killed = true; return; }
            if (!TargetGone) Goto(duration);
            Finish();
        }

        void Finish()
        {
            killed = true;
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> startup;   // reads the start value, gives the setter for an eased fraction
        Action<float> set;

        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
        }

        internal override void Goto(float time)
        {
            set ??= startup();
            set(duration <= 0 || time >= duration ? 1 : Eases.Evaluate(ease, time / duration));
        }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<(float at, Tween tween)> tweens = new List<(float, Tween)>();
        internal readonly List<(float at, TweenCallback call)> calls = new List<(float, TweenCallback)>();
        int nextCall;

        internal Sequence() { ease = Ease.Linear; }

        internal override void Goto(float time)
        {
            foreach (var (at, t) in tweens)
                if (time >= at && !t.TargetGone) t.Goto(Math.Min(time - at, t.duration));
            while (nextCall < calls.Count && calls[nextCall].at <= time) calls[nextCall++].call();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }

        /// <summary>
        /// The update type is ignored here, so every tween advances in Update. DOTween runs Late
        /// and Fixed tweens in those loops instead.
        /// </summary>
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            DOTween.Active.Remove(t);
            s.tweens.Add((atPosition, t));
            s.duration = Math.Max(s.duration, atPosition + t.duration);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.calls.Add((s.duration, callback));
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) => t.DoKill(complete);
    }

    // Standard easing formulas, fraction of time in, fraction of change out.
    internal static class Eases
    {
        internal static float Evaluate(Ease e, float t)
        {
            const float c1 = 1.70158f, c3 = c1 + 1f, pi = MathF.PI;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - MathF.Cos(t * pi / 2);
                case Ease.OutSine: return MathF.Sin(t * pi / 2);
                case Ease.InOutSine: return -(MathF.Cos(pi * t) - 1) / 2;
                case Ease.OutCubic: return 1 - MathF.Pow(1 - t, 3);
                case Ease.OutBack: return 1 + c3 * MathF.Pow(t - 1, 3) + c1 * MathF.Pow(t - 1, 2);
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }
}
