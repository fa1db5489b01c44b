// Stand-in for DOTween: tweens and sequences advanced by the host's frames (StandIn.Engine.FrameUpdate). Intervals,
// callbacks in order, delays, loops (-1 = forever, Restart, Yoyo), SetRelative, SetUpdate(true) on unscaled time,
// easing, OnUpdate/OnComplete, Kill(complete), Complete, DOKill by target. A tween starts on the next update;
// an exception in a callback is logged, not thrown (safe mode).
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum LoopType { Restart, Yoyo, Incremental }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc,
        InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash,
    }

    public abstract class Tween
    {
        internal float _duration;
        internal int _loops = 1;
        internal LoopType _loopType;
        internal float _delay, _delayLeft;
        internal Ease _ease = Ease.OutQuad;
        internal bool _relative, _unscaled;
        internal TweenCallback _onUpdate, _onComplete;
        internal object _target;
        internal Sequence _parent;
        internal bool _started, _complete, _killed, _backward;
        internal int _doneLoops, _bornFrame;
        internal float _loopPos, _consumed;

        internal float Full => _delay + (_loops < 0 ? float.PositiveInfinity : _duration * _loops);

        /// <summary>Captures start values the first time the tween runs.</summary>
        internal abstract void Startup();
        /// <summary>Shows the tween at this position inside one loop.</summary>
        internal abstract void Render(float position);
        internal virtual void RestartLoop() { }

        internal static void Safe(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception ex) { Debug.LogWarning("DOTween callback: " + ex.GetType().Name + ": " + ex.Message); Engine.LogException(ex); }
        }

        /// <summary>Moves the tween on by dt seconds; true when it is done with.</summary>
        internal bool Advance(float dt)
        {
            if (_killed) return true;
            if (_complete) return false;
            _consumed += dt;
            if (_delayLeft > 0)
            {
                _delayLeft -= dt;
                if (_delayLeft > 0) return false;
                dt = -_delayLeft;
                _delayLeft = 0;
            }
            if (!_started)
            {
                _started = true;
                Startup();
            }
            int guard = 0;
            while (true)
            {
                float left = _duration - _loopPos;
                if (dt < left)
                {
                    _loopPos += dt;
                    RenderLoop();
                    Safe(_onUpdate);
                    return _killed;
                }
                dt -= left;
                _loopPos = _duration;
                RenderLoop();
                Safe(_onUpdate);
                _doneLoops++;
                if (_loops >= 0 && _doneLoops >= _loops)
                {
                    _complete = true;
                    Safe(_onComplete);
                    if (_parent == null) Kill();
                    return _killed || _parent != null;
                }
                _loopPos = 0;
                if (_loopType == LoopType.Yoyo) _backward = !_backward;
                else RestartLoop();
                if (_duration <= 0 && ++guard > 0) return false;
            }
        }

        void RenderLoop() => Render(_backward ? _duration - _loopPos : _loopPos);

        internal void Rewind()
        {
            _loopPos = 0; _doneLoops = 0; _consumed = 0; _complete = false; _backward = false; _delayLeft = _delay;
            if (_started) Render(0);
        }

        public void Kill(bool complete = false)
        {
            if (_killed) return;
            if (complete) Complete();
            _killed = true;
        }

        public void Complete()
        {
            if (_killed || _complete || _loops < 0) return;
            Advance(Full - _consumed + 0.0001f);
        }

        /// <summary>A tween plays from its creation; Play has nothing left to start.</summary>
        public void Play() { }
    }

    public abstract class Tweener : Tween
    {
        internal float Eased(float t) => EaseMath.Evaluate(_ease, _duration <= 0 ? 1f : Mathf.Clamp01(t / _duration));
    }

    /// <summary>A tween of one value between its start (read at the first run) and its end.</summary>
    public sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> _getter;
        readonly Action<T> _setter;
        readonly Func<T, T, float, T> _lerp;
        readonly Func<T, T, T> _add;
        T _start, _end, _endValue;

        internal ValueTweener(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            _getter = getter; _setter = setter; _endValue = endValue; _duration = duration; _lerp = lerp; _add = add;
        }

        internal override void Startup()
        {
            _start = _getter();
            _end = _relative && _add != null ? _add(_start, _endValue) : _endValue;
        }

        internal override void Render(float position)
        {
            float e = Eased(position);
            try { _setter(_lerp(_start, _end, e)); }
            catch (Exception ex) { Debug.LogWarning("DOTween target: " + ex.Message); Kill(); }
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float At;
            public Tween Tween;
            public TweenCallback Callback;
            public bool Fired;
            public int Order;
        }

        readonly List<Item> _items = new List<Item>();
        int _order;

        internal Sequence() { _ease = Ease.Linear; }

        void Add(Item item)
        {
            item.Order = _order++;
            _items.Add(item);
            if (item.Tween != null)
            {
                item.Tween._parent = this;
                TweenManager.Remove(item.Tween);
                if (item.Tween._loops < 0) item.Tween._loops = 1;
                _duration = Math.Max(_duration, item.At + item.Tween.Full);
            }
            else _duration = Math.Max(_duration, item.At);
        }

        public Sequence Append(Tween t) { Add(new Item { At = _duration, Tween = t }); return this; }
        public Sequence AppendInterval(float interval) { _duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) { Add(new Item { At = _duration, Callback = callback }); return this; }

        internal override void Startup() { }

        /// <summary>
        /// The sequence's own ease, SetEase included, is never applied to position here, so a
        /// Sequence always runs linearly in this stub, unlike DOTween, which eases it.
        /// </summary>
        internal override void Render(float position)
        {
            foreach (Item i in _items.OrderBy(x => x.At).ThenBy(x => x.Order).ToArray())
            {
                if (_killed) return;
                if (i.At > position + 1e-5f) continue;
                if (i.Callback != null)
                {
                    if (!i.Fired) { i.Fired = true; Safe(i.Callback); }
                    continue;
                }
                float local = Math.Min(position - i.At, i.Tween.Full);
                float step = local - i.Tween._consumed;
                if (step > 0 || !i.Tween._started) i.Tween.Advance(Math.Max(step, 0));
            }
        }

        internal override void RestartLoop()
        {
            foreach (Item i in _items)
            {
                i.Fired = false;
                i.Tween?.Rewind();
            }
        }
    }

    static class TweenManager
    {
        static readonly List<Tween> _active = new List<Tween>();

        static TweenManager()
        {
            Engine.FrameUpdate += Update;
            Engine.Resetting += () => _active.Clear();
        }

        internal static T Add<T>(T t) where T : Tween
        {
            t._bornFrame = Time.frameCount;
            _active.Add(t);
            return t;
        }

        internal static void Remove(Tween t) => _active.Remove(t);

        static void Update()
        {
            foreach (Tween t in _active.ToArray())
            {
                if (t._killed) { _active.Remove(t); continue; }
                if (t._bornFrame == Time.frameCount) continue;
                if (t.Advance(t._unscaled ? Time.unscaledDeltaTime : Time.deltaTime)) _active.Remove(t);
            }
        }

        internal static int Kill(Func<Tween, bool> which, bool complete)
        {
            int n = 0;
            foreach (Tween t in _active.Where(x => !x._killed && which(x)).ToArray()) { t.Kill(complete); n++; }
            return n;
        }
    }

    public interface IDOTweenInit
    {
        IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity);
    }

    public static class DOTween
    {
        sealed class Init_ : IDOTweenInit
        {
            public IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity) => this;
        }

        public static Ease defaultEaseType = Ease.OutQuad;

        /// <summary>
        /// Every Init argument is ignored and SetCapacity returns at once, so the recycling,
        /// safe-mode and log settings change nothing in this stub, unlike DOTween, which applies
        /// them.
        /// </summary>
        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) => new Init_();
        public static Sequence Sequence() => TweenManager.Add(new Sequence());

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration) =>
            Tweens.Make(getter, setter, endValue, duration, null);
        public static Tweener ToAlpha(Func<Color> getter, Action<Color> setter, float endValue, float duration) =>
            Tweens.Alpha(getter, setter, endValue, duration, null);

        public static int Kill(object targetOrId, bool complete = false) =>
            TweenManager.Kill(t => Equals(t._target, targetOrId), complete);
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Sequence s = DOTween.Sequence().AppendInterval(delay);
            s._onComplete = callback;
            s._unscaled = ignoreTimeScale;
            return s;
        }
    }

    /// <summary>Builds value tweens for the shortcuts.</summary>
    static class Tweens
    {
        internal static Tweener Make(Func<float> g, Action<float> s, float end, float duration, object target) =>
            Make(g, s, end, duration, target, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        internal static Tweener Make(Func<Vector3> g, Action<Vector3> s, Vector3 end, float duration, object target) =>
            Make(g, s, end, duration, target, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        internal static Tweener Make(Func<Vector2> g, Action<Vector2> s, Vector2 end, float duration, object target) =>
            Make(g, s, end, duration, target, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        internal static Tweener Alpha(Func<Color> g, Action<Color> s, float alpha, float duration, object target) =>
            Make(() => g().a, a => { Color c = g(); c.a = a; s(c); }, alpha, duration, target);

        internal static Tweener Make<T>(Func<T> g, Action<T> s, T end, float duration, object target, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            var t = new ValueTweener<T>(g, s, end, duration, lerp, add) { _target = target, _ease = DOTween.defaultEaseType };
            return TweenManager.Add(t);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t._ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t._loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t._loops = loops == 0 ? 1 : loops; t._loopType = loopType; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t._delay = t._delayLeft = delay; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { t._relative = true; return t; }
        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween { t._relative = isRelative; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t._unscaled = isIndependentUpdate; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t._target = target; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t._onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t._onComplete = action; return t; }
    }

    static class EaseMath
    {
        internal static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -(float)(Math.Cos(Math.PI * t) - 1) / 2;
                case Ease.InQuad: return t * t;
                case Ease.Unset:
                case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (float)Math.Pow(-2 * t + 2, 2) / 2;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - (float)Math.Pow(1 - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1 - (float)Math.Pow(1 - t, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8 * t * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 4) / 2;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: return 1 - (float)Math.Pow(1 - t, 5);
                case Ease.InExpo: return t == 0 ? 0 : (float)Math.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return t == 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo: return t == 0 || t == 1 ? t : t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2 : (2 - (float)Math.Pow(2, -20 * t + 10)) / 2;
                case Ease.InCirc: return 1 - (float)Math.Sqrt(1 - t * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InBack: return (s + 1) * t * t * t - s * t * t;
                case Ease.OutBack: return 1 + (s + 1) * (float)Math.Pow(t - 1, 3) + s * (float)Math.Pow(t - 1, 2);
                case Ease.InOutBack:
                    const float s2 = s * 1.525f;
                    return t < 0.5f ? (float)(Math.Pow(2 * t, 2) * ((s2 + 1) * 2 * t - s2)) / 2 : (float)(Math.Pow(2 * t - 2, 2) * ((s2 + 1) * (t * 2 - 2) + s2) + 2) / 2;
                case Ease.OutBounce: return Bounce(t);
                case Ease.InBounce: return 1 - Bounce(1 - t);
                case Ease.InOutBounce: return t < 0.5f ? (1 - Bounce(1 - 2 * t)) / 2 : (1 + Bounce(2 * t - 1)) / 2;
                case Ease.OutElastic: return t == 0 || t == 1 ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
                case Ease.InElastic: return t == 0 || t == 1 ? t : (float)(-Math.Pow(2, 10 * t - 10) * Math.Sin((t * 10 - 10.75) * (2 * Math.PI / 3)));
                // InOutQuint, InOutCirc, InOutElastic and the four Flash eases have no case here
                // and run linear in this stub, unlike DOTween, which gives each of them its own
                // curve.
                default: return t;
            }
        }

        static float Bounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) return n * (t -= 1.5f / d) * t + 0.75f;
            if (t < 2.5 / d) return n * (t -= 2.25f / d) * t + 0.9375f;
            return n * (t -= 2.625f / d) * t + 0.984375f;
        }
    }
}
