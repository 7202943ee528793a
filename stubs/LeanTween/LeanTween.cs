// Stand-in for LeanTween: a small tween engine ticked once per frame by the engine loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static int lastId;

    static LeanTween()
    {
        StandIn.Engine.OnFrame += Update;
        StandIn.Engine.OnReset += () => tweens.Clear();
    }

    static void Update(float dt)
    {
        // Each tween runs inside its own try, unlike LeanTween, whose update loop has none, so an
        // exception there ends that frame's pass over the remaining tweens.
        foreach (LTDescr tween in tweens.ToArray())
        {
            // Like a script's Update, one failing tween does not stop the others.
            try { if (!tween.done) tween.Tick(dt); }
            catch (Exception e) { Debug.LogException(e); }
        }
        tweens.RemoveAll(t => t.done);
    }

    static LTDescr Add(GameObject target, float time, Func<LTDescr, Action<float>> begin)
    {
        LTDescr tween = new LTDescr(++lastId, target, time, begin);
        tweens.Add(tween);
        return tween;
    }

    static float Lerp(float from, float to, float r) { return from + (to - from) * r; }

    static Vector3 Lerp(Vector3 from, Vector3 to, float r) { return from + (to - from) * r; }

    static Color Lerp(Color from, Color to, float r)
    {
        return new Color(Lerp(from.r, to.r, r), Lerp(from.g, to.g, r), Lerp(from.b, to.b, r), Lerp(from.a, to.a, r));
    }

    // Euler angles take the short way round.
    static float AngleTo(float from, float to)
    {
        float d = (to - from) % 360f;
        if (d > 180f) d -= 360f;
        if (d < -180f) d += 360f;
        return from + d;
    }

    public static LTDescr value(float from, float to, float time)
    {
        return Add(null, time, d => r => { if (d.onUpdateFloat != null) d.onUpdateFloat(Lerp(from, to, r)); });
    }

    public static LTDescr value(GameObject gameObject, Vector3 from, Vector3 to, float time)
    {
        return Add(gameObject, time, d => r => { if (d.onUpdateVector != null) d.onUpdateVector(Lerp(from, to, r)); });
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, time, d =>
        {
            Transform t = gameObject.transform;
            Vector3 from = t.localScale;
            return r => t.localScale = Lerp(from, to, r);
        });
    }

    public static LTDescr scaleY(GameObject gameObject, float to, float time)
    {
        return Add(gameObject, time, d =>
        {
            Transform t = gameObject.transform;
            float from = t.localScale.y;
            return r => { Vector3 s = t.localScale; t.localScale = new Vector3(s.x, Lerp(from, to, r), s.z); };
        });
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, time, d =>
        {
            Transform t = gameObject.transform;
            if (d.useLocal)
            {
                Vector3 fromLocal = t.localPosition;
                return r => t.localPosition = Lerp(fromLocal, to, r);
            }
            Vector3 from = t.position;
            return r => t.position = Lerp(from, to, r);
        });
    }

    public static LTDescr moveX(GameObject gameObject, float to, float time)
    {
        return Add(gameObject, time, d =>
        {
            Transform t = gameObject.transform;
            if (d.useLocal)
            {
                float fromLocal = t.localPosition.x;
                return r => { Vector3 p = t.localPosition; t.localPosition = new Vector3(Lerp(fromLocal, to, r), p.y, p.z); };
            }
            float from = t.position.x;
            return r => { Vector3 p = t.position; t.position = new Vector3(Lerp(from, to, r), p.y, p.z); };
        });
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        return Add(gameObject, time, d =>
        {
            Transform t = gameObject.transform;
            float from = t.localPosition.y;
            return r => { Vector3 p = t.localPosition; t.localPosition = new Vector3(p.x, Lerp(from, to, r), p.z); };
        });
    }

    public static LTDescr moveLocalZ(GameObject gameObject, float to, float time)
    {
        return Add(gameObject, time, d =>
        {
            Transform t = gameObject.transform;
            float from = t.localPosition.z;
            return r => { Vector3 p = t.localPosition; t.localPosition = new Vector3(p.x, p.y, Lerp(from, to, r)); };
        });
    }

    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, time, d =>
        {
            Transform t = gameObject.transform;
            Vector3 from = t.eulerAngles;
            Vector3 target = new Vector3(AngleTo(from.x, to.x), AngleTo(from.y, to.y), AngleTo(from.z, to.z));
            return r => t.eulerAngles = Lerp(from, target, r);
        });
    }

    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        return Add(gameObject, time, d =>
        {
            Transform t = gameObject.transform;
            float from = t.eulerAngles.z;
            float target = AngleTo(from, to);
            return r => { Vector3 e = t.eulerAngles; t.eulerAngles = new Vector3(e.x, e.y, Lerp(from, target, r)); };
        });
    }

    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
    {
        return Add(gameObject, time, d =>
        {
            Transform t = gameObject.transform;
            Quaternion from = t.localRotation;
            return r => t.localRotation = from * Quaternion.AngleAxis(add * r, axis);
        });
    }

    public static LTDescr color(GameObject gameObject, Color to, float time)
    {
        return Add(gameObject, time, d =>
        {
            Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
            if (renderers.Length == 0) return r => { };
            Color from = renderers[0].material.color;
            return r =>
            {
                foreach (Renderer renderer in renderers) if (renderer) renderer.material.color = Lerp(from, to, r);
            };
        });
    }

    // The alpha of the UI graphic (image or text) on the rect transform.
    public static LTDescr alpha(RectTransform rectTransform, float to, float time)
    {
        return AlphaGraphic(rectTransform, to, time);
    }

    public static LTDescr alphaText(RectTransform rectTransform, float to, float time)
    {
        return AlphaGraphic(rectTransform, to, time);
    }

    static LTDescr AlphaGraphic(RectTransform rectTransform, float to, float time)
    {
        return Add(rectTransform.gameObject, time, d =>
        {
            Graphic graphic = rectTransform.GetComponent<Graphic>();
            if (graphic == null) return r => { };
            float from = graphic.color.a;
            return r => { Color c = graphic.color; graphic.color = new Color(c.r, c.g, c.b, Lerp(from, to, r)); };
        });
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        return Add(canvasGroup.gameObject, time, d =>
        {
            float from = canvasGroup.alpha;
            return r => canvasGroup.alpha = Lerp(from, to, r);
        });
    }

    // Cancelled tweens stop where they are, without their on-complete.
    public static void cancel(int id)
    {
        foreach (LTDescr tween in tweens) if (tween.id == id) tween.done = true;
    }

    public static void cancel(GameObject gameObject)
    {
        foreach (LTDescr tween in tweens) if (ReferenceEquals(tween.target, gameObject)) tween.done = true;
    }

    public static void cancel(RectTransform rectTransform)
    {
        cancel(rectTransform.gameObject);
    }

    public static void pause(GameObject gameObject)
    {
        foreach (LTDescr tween in tweens) if (ReferenceEquals(tween.target, gameObject)) tween.paused = true;
    }
}
