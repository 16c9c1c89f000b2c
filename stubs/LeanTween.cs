// Stand-in for the LeanTween tween library: a small working replacement with delays, eases, ping-pong, repeat,
// pause/resume, cancel and Bézier moves, on unscaled time; each tween ends exactly on its target.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// This stub defines only four of LeanTween's many ease types.
/// </summary>
public enum LeanTweenType { linear, easeOutBack, easeInBack, easeOutElastic }

public class LTBezierPath
{
    public Vector3[] pts;

    public LTBezierPath(Vector3[] pts) { this.pts = pts; }

    // Each four points are: start, end control, start control, end.
    internal Vector3 Point(float ratio)
    {
        int curves = pts.Length / 4;
        int i = Math.Min((int)(ratio * curves), curves - 1);
        float t = ratio * curves - i, u = 1 - t;
        Vector3 p0 = pts[i * 4], c1 = pts[i * 4 + 2], c2 = pts[i * 4 + 1], p1 = pts[i * 4 + 3];
        return u * u * u * p0 + 3 * u * u * t * c1 + 3 * u * t * t * c2 + t * t * t * p1;
    }
}

public class LTDescr
{
    internal enum Kind { Value, Color, Move, Path, MoveLocal, MoveLocalX, MoveLocalY, Scale, Call }

    internal GameObject gameObject;
    internal Kind kind;
    internal float time, delay, passed;
    internal Vector3 from, to;
    internal Color fromColor, toColor;
    internal LTBezierPath path;
    internal Action<float> onUpdate;
    internal Action<Color> onUpdateColor;
    internal Action onComplete, onStart;
    internal LeanTweenType ease;
    internal int legs = 1;
    internal bool pingPong, reverse, onCompleteOnRepeat, paused, started, done;

    public LTDescr setOnUpdate(Action<float> action) { onUpdate = action; return this; }
    public LTDescr setOnComplete(Action action) { onComplete = action; return this; }
    public LTDescr setOnStart(Action action) { onStart = action; return this; }
    public LTDescr setDelay(float seconds) { delay = seconds; return this; }
    public LTDescr setEase(LeanTweenType type) { ease = type; return this; }
    public LTDescr setLoopPingPong(int loops) { pingPong = true; legs = loops > 0 ? loops * 2 : -1; return this; }
    public LTDescr setOnCompleteOnRepeat(bool repeat) { onCompleteOnRepeat = repeat; return this; }
    public LTDescr setRepeat(int repeat) { legs = repeat; return this; }
    /// <summary>
    /// The argument is ignored and nothing changes in this stub, while in LeanTween it sets whether
    /// alpha and colour tweens also reach the object's children.
    /// </summary>
    public LTDescr setRecursive(bool recursive) => this;

    internal void Step(float dt)
    {
        if (delay > 0)
        {
            delay -= dt;
            if (delay > 0) return;
            dt = -delay;
            delay = 0;
        }
        if (!started)
        {
            started = true;
            Transform t = gameObject?.transform;
            if (kind == Kind.Move) from = t.position;
            else if (kind == Kind.Scale) from = t.localScale;
            else if (kind >= Kind.MoveLocal && kind <= Kind.MoveLocalY) from = t.localPosition;
            onStart?.Invoke();
        }
        passed += dt;
        float ratio = time <= 0 ? 1 : Math.Min(passed / time, 1);
        float eased = Ease(ratio);
        Apply(reverse ? 1 - eased : eased);
        if (ratio < 1) return;
        if (legs > 0) legs--;
        if (legs == 0)
        {
            done = true;
            onComplete?.Invoke();
            return;
        }
        if (onCompleteOnRepeat) onComplete?.Invoke();
        if (pingPong) reverse = !reverse;
        passed = 0;
    }

    float Ease(float t)
    {
        const float s = 1.70158f;
        switch (ease)
        {
            case LeanTweenType.easeOutBack:
                t -= 1;
                return t * t * ((s + 1) * t + s) + 1;
            case LeanTweenType.easeInBack:
                return t * t * ((s + 1) * t - s);
            case LeanTweenType.easeOutElastic:
                return t >= 1 ? 1 : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * 2 * Math.PI / 3) + 1);
            default:
                return t;
        }
    }

    void Apply(float r)
    {
        Vector3 v = from + (to - from) * r;
        Transform t = gameObject?.transform;
        switch (kind)
        {
            case Kind.Value: onUpdate?.Invoke(v.x); break;
            case Kind.Color: onUpdateColor?.Invoke(Color.Lerp(fromColor, toColor, r)); break;
            case Kind.Move: t.position = v; break;
            case Kind.Path: t.position = path.Point(r); break;
            case Kind.MoveLocal: t.localPosition = v; break;
            case Kind.MoveLocalX: t.localPosition = new Vector3(v.x, t.localPosition.y, t.localPosition.z); break;
            case Kind.MoveLocalY: t.localPosition = new Vector3(t.localPosition.x, v.y, t.localPosition.z); break;
            case Kind.Scale: t.localScale = v; break;
        }
    }
}

public static class LeanTween
{
    static List<LTDescr> tweens = new List<LTDescr>();

    static LTDescr Add(GameObject go, LTDescr.Kind kind, float time, Vector3 from = default, Vector3 to = default)
    {
        var d = new LTDescr { gameObject = go, kind = kind, time = time, from = from, to = to };
        tweens.Add(d);
        return d;
    }

    public static LTDescr value(float from, float to, float time) => value(null, from, to, time);

    public static LTDescr value(GameObject gameObject, float from, float to, float time) =>
        Add(gameObject, LTDescr.Kind.Value, time, new Vector3(from, 0), new Vector3(to, 0));

    public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time)
    {
        LTDescr d = Add(gameObject, LTDescr.Kind.Color, time);
        d.onUpdateColor = callOnUpdate;
        d.fromColor = from;
        d.toColor = to;
        return d;
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time) => Add(gameObject, LTDescr.Kind.Move, time, default, to);

    public static LTDescr move(GameObject gameObject, Vector3[] path, float time)
    {
        LTDescr d = Add(gameObject, LTDescr.Kind.Path, time);
        d.path = new LTBezierPath(path);
        return d;
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) => Add(gameObject, LTDescr.Kind.MoveLocal, time, default, to);

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time) =>
        Add(gameObject, LTDescr.Kind.MoveLocalX, time, default, new Vector3(to, 0));

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time) =>
        Add(gameObject, LTDescr.Kind.MoveLocalY, time, default, new Vector3(0, to));

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) => Add(gameObject, LTDescr.Kind.Scale, time, default, to);

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
    {
        LTDescr d = Add(gameObject, LTDescr.Kind.Call, delayTime);
        d.onComplete = callback;
        d.onCompleteOnRepeat = true;
        return d;
    }

    public static bool isTweening(GameObject gameObject) => tweens.Any(t => !t.done && t.gameObject == gameObject);

    public static void cancel(GameObject gameObject) => tweens.ForEach(t => t.done |= t.gameObject == gameObject);

    public static void cancelAll() => tweens.ForEach(t => t.done = true);

    public static void pauseAll() => tweens.ForEach(t => t.paused = true);

    public static void resumeAll() => tweens.ForEach(t => t.paused = false);

    internal static void Update(float dt)
    {
        foreach (LTDescr t in tweens.ToArray())
        {
            if (t.done || t.paused) continue;
            if (t.gameObject is object && !t.gameObject) t.done = true;
            else t.Step(dt);
        }
        tweens.RemoveAll(t => t.done);
    }
}
