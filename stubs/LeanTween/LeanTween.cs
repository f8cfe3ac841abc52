// Stand-in for the LeanTween library: only the members src/ calls. Tweens run for real over the
// player's frames (delays, eases, loops, onUpdate, onComplete, cancel); the last update gives
// exactly the end value.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LTDescr
{
    internal GameObject target;
    internal float delay, time, passed;
    internal bool started, done;
    internal int loopCount;          // 0 once, -1 forever, n legs
    internal bool pingPong, forward = true;
    internal Func<float, float> ease = t => t;
    internal Func<float> getFrom;     // read when the tween starts
    internal Action<float, float> apply; // (from, eased ratio between from and to)
    internal float from, to;
    Action<float> onUpdate;
    Action onComplete;

    public LTDescr setDelay(float d) { delay = d; return this; }
    public LTDescr setOnUpdate(Action<float> a) { onUpdate = a; return this; }
    public LTDescr setOnComplete(Action a) { onComplete = a; return this; }
    public LTDescr setLoopClamp() { pingPong = false; if (loopCount == 0) loopCount = -1; return this; }
    public LTDescr setLoopPingPong() { pingPong = true; if (loopCount == 0) loopCount = -1; return this; }
    public LTDescr setLoopCount(int n) { loopCount = n; return this; }

    public LTDescr setEaseLinear() { ease = t => t; return this; }
    public LTDescr setEaseInQuad() { ease = t => t * t; return this; }
    public LTDescr setEaseOutQuad() { ease = t => 1 - (1 - t) * (1 - t); return this; }
    public LTDescr setEaseInOutQuad() { ease = t => inOut(t, 2); return this; }
    public LTDescr setEaseInQuart() { ease = t => Pow(t, 4); return this; }
    public LTDescr setEaseOutQuart() { ease = t => 1 - Pow(1 - t, 4); return this; }
    public LTDescr setEaseInOutQuart() { ease = t => inOut(t, 4); return this; }
    public LTDescr setEaseInQuint() { ease = t => Pow(t, 5); return this; }
    public LTDescr setEaseOutQuint() { ease = t => 1 - Pow(1 - t, 5); return this; }
    public LTDescr setEaseInOutQuint() { ease = t => inOut(t, 5); return this; }
    public LTDescr setEaseOutBack() { ease = t => 1 + 2.70158f * Pow(t - 1, 3) + 1.70158f * Pow(t - 1, 2); return this; }
    public LTDescr setEaseInOutBack() { ease = inOutBack; return this; }
    public LTDescr setEaseOutBounce() { ease = bounce; return this; }
    public LTDescr setEaseInBounce() { ease = t => 1 - bounce(1 - t); return this; }

    static float Pow(float t, int p) => (float)Math.Pow(t, p);
    static float inOut(float t, int p) => t < 0.5f ? Pow(2 * t, p) / 2 : 1 - Pow(2 - 2 * t, p) / 2;
    static float inOutBack(float t)
    {
        const float c = 1.70158f * 1.525f;
        return t < 0.5f ? Pow(2 * t, 2) * ((c + 1) * 2 * t - c) / 2
                        : (Pow(2 * t - 2, 2) * ((c + 1) * (t * 2 - 2) + c) + 2) / 2;
    }
    static float bounce(float t)
    {
        const float n = 7.5625f, d = 2.75f;
        if (t < 1 / d) return n * t * t;
        if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
        if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
        t -= 2.625f / d; return n * t * t + 0.984375f;
    }

    void set(float ratio)
    {
        float r = forward ? ratio : 1 - ratio;
        float v = from + (to - from) * ease(r);
        if (ratio >= 1f) v = forward ? to : from;
        apply?.Invoke(v, forward ? (ratio >= 1f ? 1f : ease(r)) : (ratio >= 1f ? 0f : ease(r)));
        onUpdate?.Invoke(v);
    }

    /// <summary>One frame; false once finished.</summary>
    internal bool step(float dt)
    {
        if (done) return false;
        if ((object)target != null && target.Equals(null)) return false; // its object is destroyed
        if (delay > 0f) { delay -= dt; if (delay > 1e-6f) return true; }
        if (!started)
        {
            started = true;
            if (getFrom != null) from = getFrom();
        }
        passed += dt;
        if (time <= 0f || passed >= time - 1e-6f)
        {
            set(1f);
            if (loopCount == 0 || loopCount == 1) { done = true; onComplete?.Invoke(); return false; }
            if (loopCount > 1) loopCount--;
            passed = 0f;
            if (pingPong) forward = !forward;
            return true;
        }
        set(passed / time);
        return true;
    }
}

public class LeanTween
{
    /// <summary>
    /// In this stub, tweens sit in one static list and advance only when the host calls `update`
    /// once per frame (the player sets `Host.tweens` to it). Real LeanTween instead drives its own
    /// update from a behaviour it creates in the scene.
    /// </summary>
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    /// <summary>The player's frame step (after Invoke, before Destroy).</summary>
    public static void update()
    {
        foreach (var t in tweens.ToList())
            if (tweens.Contains(t) && !t.step(Time.deltaTime)) tweens.Remove(t);
    }

    static LTDescr push(GameObject go, float time, Func<float> getFrom, float to, Action<float, float> apply)
    {
        var d = new LTDescr { target = go, time = time, getFrom = getFrom, to = to, apply = apply };
        tweens.Add(d);
        return d;
    }

    // A vector tween: eased ratio r between the start vector and the end.
    static LTDescr vec(GameObject go, float time, Func<Vector3> get, Vector3 end, Action<Vector3> set)
    {
        Vector3 start = Vector3.zero;
        return push(go, time, () => { start = get(); return 0f; }, 1f, (v, r) => set(Vector3.LerpUnclamped(start, end, v)));
    }

    static LTDescr one(GameObject go, float time, Func<float> get, float to, Action<float> set) =>
        push(go, time, get, to, (v, r) => set(v));

    internal static float closest(float from, float to)
    {
        while (to - from > 180f) to -= 360f;
        while (from - to > 180f) to += 360f;
        return to;
    }

    public static LTDescr value(float from, float to, float time) => push(null, time, null, to, null).setFrom(from);

    public static LTDescr move(GameObject go, Vector3 to, float time) =>
        vec(go, time, () => go.transform.position, to, v => go.transform.position = v);
    public static LTDescr move(RectTransform rt, Vector3 to, float time) =>
        vec(rt.gameObject, time, () => rt.anchoredPosition3D, to, v => rt.anchoredPosition3D = v);
    public static LTDescr moveY(GameObject go, float to, float time) =>
        one(go, time, () => go.transform.position.y, to, v => { var p = go.transform.position; p.y = v; go.transform.position = p; });
    public static LTDescr moveLocal(GameObject go, Vector3 to, float time) =>
        vec(go, time, () => go.transform.localPosition, to, v => go.transform.localPosition = v);
    public static LTDescr moveLocalX(GameObject go, float to, float time) =>
        one(go, time, () => go.transform.localPosition.x, to, v => go.transform.localPosition.x = v);
    public static LTDescr moveLocalY(GameObject go, float to, float time) =>
        one(go, time, () => go.transform.localPosition.y, to, v => go.transform.localPosition.y = v);
    public static LTDescr moveLocalZ(GameObject go, float to, float time) =>
        one(go, time, () => go.transform.localPosition.z, to, v => go.transform.localPosition.z = v);

    public static LTDescr scale(GameObject go, Vector3 to, float time) =>
        vec(go, time, () => go.transform.localScale, to, v => go.transform.localScale = v);
    public static LTDescr scaleX(GameObject go, float to, float time) =>
        one(go, time, () => go.transform.localScale.x, to, v => go.transform.localScale.x = v);
    public static LTDescr scaleY(GameObject go, float to, float time) =>
        one(go, time, () => go.transform.localScale.y, to, v => go.transform.localScale.y = v);

    static LTDescr rotateAxis(GameObject go, int axis, float to, float time)
    {
        Vector3 e = Vector3.zero;
        return push(go, time, () =>
        {
            e = go.transform.localEulerAngles;
            float f = axis == 0 ? e.x : axis == 1 ? e.y : e.z;
            return f;
        }, to, (v, r) =>
        {
            if (axis == 0) e.x = v; else if (axis == 1) e.y = v; else e.z = v;
            go.transform.localEulerAngles = e;
        }).closestTo(to);
    }
    public static LTDescr rotateX(GameObject go, float to, float time) => rotateAxis(go, 0, to, time);
    public static LTDescr rotateY(GameObject go, float to, float time) => rotateAxis(go, 1, to, time);
    public static LTDescr rotateZ(GameObject go, float to, float time) => rotateAxis(go, 2, to, time);

    static LTDescr rotateEuler(GameObject go, Vector3 to, float time, bool local)
    {
        Vector3 start = Vector3.zero, end = to;
        return push(go, time, () =>
        {
            start = local ? go.transform.localEulerAngles : go.transform.eulerAngles;
            end = new Vector3(closest(start.x, to.x), closest(start.y, to.y), closest(start.z, to.z));
            return 0f;
        }, 1f, (v, r) =>
        {
            var e = Vector3.LerpUnclamped(start, end, v);
            if (local) go.transform.localEulerAngles = e; else go.transform.eulerAngles = e;
        });
    }
    public static LTDescr rotate(GameObject go, Vector3 to, float time) => rotateEuler(go, to, time, false);
    public static LTDescr rotateLocal(GameObject go, Vector3 to, float time) => rotateEuler(go, to, time, true);

    public static LTDescr rotateAround(GameObject go, Vector3 axis, float add, float time)
    {
        Quaternion start = Quaternion.identity;
        return push(go, time, () => { start = go.transform.rotation; return 0f; }, add,
            (v, r) => go.transform.rotation = Quaternion.AngleAxis(v, axis) * start);
    }
    public static LTDescr rotateAroundLocal(GameObject go, Vector3 axis, float add, float time)
    {
        Quaternion start = Quaternion.identity;
        return push(go, time, () => { start = go.transform.localRotation; return 0f; }, add,
            (v, r) => go.transform.localRotation = start * Quaternion.AngleAxis(v, axis));
    }

    public static LTDescr alphaCanvas(CanvasGroup cg, float to, float time) =>
        one(cg.gameObject, time, () => cg.alpha, to, v => cg.alpha = v);

    public static LTDescr alphaText(RectTransform rt, float to, float time)
    {
        var t = rt.GetComponent<Text>();
        return one(rt.gameObject, time, () => t.color.a, to, v => { var c = t.color; c.a = v; t.color = c; });
    }

    /// <summary>A sprite's colour, else a renderer's material colour, else a UI graphic's colour.</summary>
    public static LTDescr alpha(GameObject go, float to, float time)
    {
        Func<Color> get; Action<Color> set;
        var sr = go.GetComponents<SpriteRenderer>().FirstOrDefault();
        var ren = sr == null ? go.GetComponents<Renderer>().FirstOrDefault() : null;
        var g = sr == null && ren == null ? go.GetComponents<Graphic>().FirstOrDefault() : null;
        if (ren != null) { get = () => ren.material.color; set = c => ren.material.color = c; }
        else if (g != null) { get = () => g.color; set = c => g.color = c; }
        else
        {
            sr ??= go.GetComponent<SpriteRenderer>();
            if (sr == null) return push(go, time, null, to, null);
            get = () => sr.color; set = c => sr.color = c;
        }
        return one(go, time, () => get().a, to, v => { var c = get(); c.a = v; set(c); });
    }

    public static void cancel(GameObject go)
    {
        foreach (var t in tweens) if (t.target == (object)go) t.done = true;
        tweens.RemoveAll(t => t.done);
    }

    public static void cancelAll()
    {
        foreach (var t in tweens) t.done = true;
        tweens.Clear();
    }
}

static class LTDescrExtensions
{
    internal static LTDescr setFrom(this LTDescr d, float from) { d.from = from; return d; }
    internal static LTDescr closestTo(this LTDescr d, float to)
    {
        var get = d.getFrom;
        d.getFrom = () =>
        {
            float f = get();
            d.to = LeanTween.closest(f, to);
            return f;
        };
        return d;
    }
}
