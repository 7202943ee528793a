// Stand-in for LeanTween's LTDescr: one running tween with its timing, loops, easing and callbacks.
using System;
using UnityEngine;

public class LTDescr
{
    public readonly int id;
    internal readonly GameObject target;
    internal bool done, paused, useLocal;
    internal Action<float> onUpdateFloat;
    internal Action<Vector3> onUpdateVector;

    readonly bool hasTarget;
    readonly float time;
    readonly Func<LTDescr, Action<float>> begin;
    Action<float> apply;
    Action onComplete;
    Func<float, float> ease = t => t;
    float delay, passed;
    int legsLeft = 1; // tween legs still to run; -1 runs for ever
    bool pingPong, forward = true;

    internal LTDescr(int id, GameObject target, float time, Func<LTDescr, Action<float>> begin)
    {
        this.id = id;
        this.target = target;
        hasTarget = target != null;
        this.time = time;
        this.begin = begin;
    }

    // The start values are read on the first tick after the delay, as the tween begins.
    internal void Tick(float dt)
    {
        if (paused) return;
        if (hasTarget && target == null)
        {
            done = true;
            return;
        }
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f) return;
            dt = -delay;
            delay = 0f;
        }
        if (apply == null) apply = begin(this);
        passed += dt;
        // A leg ends when its time is reached, give or take float rounding of the frame steps.
        float ratio = time > 0f && passed < time - 1e-5f ? passed / time : 1f;
        apply(ease(forward ? ratio : 1f - ratio));
        if (done || ratio < 1f) return;
        if (legsLeft > 0) legsLeft--;
        if (legsLeft == 0)
        {
            done = true;
            if (onComplete != null) onComplete();
            return;
        }
        passed = time > 0f ? passed - time : 0f;
        if (pingPong) forward = !forward;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate) { onUpdateFloat = onUpdate; return this; }
    public LTDescr setOnUpdate(Action<Vector3> onUpdate) { onUpdateVector = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setMoveLocal() { useLocal = true; return this; }

    // Ping-pong for ever, or the given number of round trips.
    public LTDescr setLoopPingPong() { return setLoopPingPong(-1); }
    public LTDescr setLoopPingPong(int loops) { pingPong = true; legsLeft = loops > 0 ? loops * 2 : -1; return this; }
    public LTDescr setLoopCount(int loops) { legsLeft = loops > 0 ? loops : -1; return this; }
    public LTDescr setLoopOnce() { pingPong = false; legsLeft = 1; return this; }

    public LTDescr setEaseInCubic() { ease = t => t * t * t; return this; }
    public LTDescr setEaseInOutCubic() { ease = t => t < 0.5f ? 4f * t * t * t : 1f - Cube(-2f * t + 2f) / 2f; return this; }
    public LTDescr setEaseInOutQuad() { ease = t => t < 0.5f ? 2f * t * t : 1f - (-2f * t + 2f) * (-2f * t + 2f) / 2f; return this; }
    public LTDescr setEaseInOutQuint() { ease = t => t < 0.5f ? 16f * (float)Math.Pow(t, 5) : 1f - (float)Math.Pow(-2f * t + 2f, 5) / 2f; return this; }
    public LTDescr setEaseInOutSine() { ease = t => -((float)Math.Cos(Math.PI * t) - 1f) / 2f; return this; }
    public LTDescr setEaseInSine() { ease = t => 1f - (float)Math.Cos(t * Math.PI / 2); return this; }
    public LTDescr setEaseOutSine() { ease = t => (float)Math.Sin(t * Math.PI / 2); return this; }
    public LTDescr setEaseOutExpo() { ease = t => t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t); return this; }
    public LTDescr setEaseOutBack() { ease = t => 1f + 2.70158f * Cube(t - 1f) + 1.70158f * (t - 1f) * (t - 1f); return this; }
    public LTDescr setEaseOutBounce() { ease = Bounce; return this; }

    public LTDescr setEaseOutElastic()
    {
        ease = t => t <= 0f ? 0f : t >= 1f ? 1f : (float)(Math.Pow(2, -10 * t) * Math.Sin((10 * t - 0.75) * (2 * Math.PI / 3)) + 1);
        return this;
    }

    // Punch and shake swing about the start towards the target and settle back at the start.
    public LTDescr setEasePunch() { ease = t => (1f - t) * (float)Math.Sin(t * Math.PI * 5); return this; }
    public LTDescr setEaseShake() { ease = t => (1f - t) * (float)Math.Sin(t * Math.PI * 8); return this; }

    static float Cube(float x) { return x * x * x; }

    static float Bounce(float t)
    {
        const float n = 7.5625f, d = 2.75f;
        if (t < 1f / d) return n * t * t;
        if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
        if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
        t -= 2.625f / d;
        return n * t * t + 0.984375f;
    }
}
