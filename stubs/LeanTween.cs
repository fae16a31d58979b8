// Stand-in for the LeanTween package: alpha, value, scale and delayed calls, run over the frame
// loop's time. Every ease runs as linear.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Imitates LeanTween with a list of descriptors that Tick advances by the frame's delta time. On
/// its first tick a descriptor runs begin, which reads the start value. Each tick then steps a
/// linear fraction toward the end. The tick that reaches the end removes the descriptor and runs
/// complete.
/// </summary>
public enum LeanTweenType { linear, easeShake }

public class LTDescr
{
    internal GameObject target;
    internal float duration, passed;
    internal Action begin, complete;
    internal Action<float> step, onUpdate;

    public LTDescr setEase(LeanTweenType easeType) => this;

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        this.onUpdate += onUpdate;
        return this;
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LTDescr Add(GameObject target, float time)
    {
        var tween = new LTDescr { target = target, duration = time };
        tweens.Add(tween);
        return tween;
    }

    /// <summary>Fades the alpha of the object's SpriteRenderer, or else of its Image.</summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        LTDescr tween = Add(gameObject, time);
        SpriteRenderer sr = gameObject.GetComponent<SpriteRenderer>();
        Image image = gameObject.GetComponent<Image>();
        float from = 0;
        tween.begin = () => from = sr != null ? sr.color.a : image != null ? image.color.a : 0;
        tween.step = t =>
        {
            float a = from + (to - from) * t;
            if (sr != null) sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, a);
            else if (image != null) image.color = new Color(image.color.r, image.color.g, image.color.b, a);
        };
        return tween;
    }

    public static LTDescr alpha(RectTransform rectTransform, float to, float time) => alpha(rectTransform.gameObject, to, time);

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr tween = Add(gameObject, time);
        tween.step = t => tween.onUpdate?.Invoke(from + (to - from) * t);
        return tween;
    }

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
    {
        LTDescr tween = Add(gameObject, delayTime);
        tween.complete = callback;
        return tween;
    }

    internal static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        LTDescr tween = Add(gameObject, time);
        Vector3 from = Vector3.zero;
        tween.begin = () => from = gameObject.transform.localScale;
        tween.step = t => gameObject.transform.localScale = Vector3.Lerp(from, to, t);
        return tween;
    }

    /// <summary>Advances every tween; one whose object was destroyed is dropped.</summary>
    internal static void Tick(float deltaTime)
    {
        foreach (LTDescr tween in tweens.ToList())
        {
            if (tween.target == null || tween.target.destroyed)
            {
                tweens.Remove(tween);
                continue;
            }
            if (tween.passed == 0) tween.begin?.Invoke();
            tween.passed += deltaTime;
            float t = tween.duration <= 0 ? 1 : Math.Min(1, tween.passed / tween.duration);
            tween.step?.Invoke(t);
            if (t < 1) continue;
            tweens.Remove(tween);
            tween.complete?.Invoke();
        }
    }

    internal static void Clear() => tweens.Clear();
}

public static class LeanTweenExt
{
    public static LTDescr LeanScale(this GameObject gameObject, Vector3 to, float time) => LeanTween.scale(gameObject, to, time);
    public static LTDescr LeanDelayedCall(this GameObject gameObject, float delayTime, Action callback) => LeanTween.delayedCall(gameObject, delayTime, callback);
}
