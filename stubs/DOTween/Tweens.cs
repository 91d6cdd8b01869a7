// Stand-in for DOTween (DG.Tweening): tweens, sequences and the DOTween manager; the real asset can't be had here.
// Tweens run over the engine's frame loop (scaled Time.deltaTime), interpolate linearly (the ease is
// not applied), set their exact end value at the end, then call OnComplete. A tween whose target was
// destroyed is killed. LoopType.Incremental loops like Restart.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InBack, OutBack, InOutCubic }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool autoKill = true, playing = true, active = true, inSequence;
        internal TweenCallback onComplete;
        float position;
        bool completed;

        internal abstract float Duration { get; }
        /// <summary>Shows the state at this time within one cycle (0 .. Duration).</summary>
        internal abstract void Render(float time);
        /// <summary>Puts the values back as they were before the tween started.</summary>
        internal abstract void Reset();
        /// <summary>True when an object the tween changes has been destroyed.</summary>
        internal virtual bool TargetGone => target is UnityEngine.Object o && o == null;
        internal float Total => loops < 0 ? float.PositiveInfinity : delay + Duration * loops;

        /// <summary>Moves to this time (counted from the start, delay included); at the end the end
        /// value is set and OnComplete called.</summary>
        internal void Goto(float time)
        {
            position = time;
            if (time < delay) return;
            float d = Duration, t = time - delay;
            if (loops >= 0 && time >= Total)
            {
                if (completed) return;
                completed = true;
                Render(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0 : d);
                if (onComplete != null) try { onComplete(); } catch (Exception e) { Debug.LogException(e); }
                if (inSequence) return;
                if (autoKill) Kill(); else playing = false;
                return;
            }
            int cycle = d > 0 ? (int)(t / d) : 0;
            float local = t - cycle * d;
            Render(loopType == LoopType.Yoyo && cycle % 2 == 1 ? d - local : local);
        }

        internal void Step(float dt) => Goto(position + dt);

        internal void Rewind0()
        {
            Reset();
            position = 0;
            completed = false;
        }

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete) Goto(loops < 0 ? delay + Duration : Total);
            active = false;
            DOTween.running.Remove(this);
        }

        public bool IsActive() => active;
        public void Pause() => playing = false;

        /// <summary>Back to the start values, paused.</summary>
        public void Rewind(bool includeDelay = true)
        {
            Rewind0();
            if (!includeDelay) position = delay;
            playing = false;
        }

        public void Restart(bool includeDelay = true, float changeDelayTo = -1)
        {
            if (changeDelayTo >= 0) delay = changeDelayTo;
            Rewind(includeDelay);
            playing = true;
        }
    }

    /// <summary>A tween of one value: on start it reads the value's start and makes the setter that
    /// applies a progress (0..1) to it.</summary>
    public class Tweener : Tween
    {
        readonly float duration;
        readonly Func<Action<float>> begin;
        Action<float> apply;

        internal Tweener(object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            DOTween.running.Add(this);
        }

        internal override float Duration => duration;
        internal override void Render(float time) { apply ??= begin(); apply(duration > 0 ? Mathf.Clamp01(time / duration) : 1); }
        internal override void Reset() { apply?.Invoke(0); }
    }

    /// <summary>Tweens placed on one timeline.</summary>
    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();

        internal Sequence() { DOTween.running.Add(this); }

        internal override float Duration => items.Count == 0 ? 0 : items.Max(i => i.at + (float.IsInfinity(i.tween.Total) ? i.tween.delay + i.tween.Duration : i.tween.Total));
        internal override void Render(float time) { foreach (var (at, t) in items) if (time >= at) t.Goto(time - at); }
        internal override bool TargetGone => items.Any(i => i.tween.TargetGone);
        internal override void Reset() { for (int i = items.Count - 1; i >= 0; i--) items[i].tween.Rewind0(); }

        public Sequence Append(Tween t) => Insert(Duration, t);

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.running.Remove(t);
            t.inSequence = true;
            items.Add((atPosition, t));
            return this;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> running = new List<Tween>();

        static DOTween() { EngineLoop.Updating += Update; }

        public static Sequence Sequence() => new Sequence();

        /// <summary>Kills the tweens of this target; returns how many.</summary>
        public static int Kill(object target, bool complete = false)
        {
            var hit = running.Where(t => Equals(t.target, target)).ToList();
            foreach (var t in hit) t.Kill(complete);
            return hit.Count;
        }

        internal static Tweener To(object target, float duration, Func<Action<float>> begin) => new Tweener(target, duration, begin);

        static void Update()
        {
            foreach (var t in running.ToArray())
            {
                if (!t.active) continue;
                if (t.TargetGone) { t.Kill(); continue; }
                try { if (t.playing) t.Step(Time.deltaTime); }
                catch (Exception e) { Debug.LogException(e); t.Kill(); }
            }
        }
    }

    /// <summary>The chained settings (SetEase, SetDelay, ...), returning the tween for more.</summary>
    public static class TweenSettingsExtensions
    {
        /// <summary>Eases are not applied here: tweens run linearly.</summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}
