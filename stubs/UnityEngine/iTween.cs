// Stand-in for the iTween plug-in: tweens that run frame by frame on their target object and call
// their callbacks; every ease type moves linearly. Unknown keys are ignored.
using System;
using System.Collections;
using UnityEngine;

public class iTween
{
    public enum EaseType
    {
        linear,
        easeOutBack,
        easeOutElastic,
        easeOutSine
    }

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (var i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        var transform = target.transform;
        var from = transform.localScale;
        var to = (Vector3)args["scale"];
        Add(target, args, k => transform.localScale = from + (to - from) * k);
    }

    /// <summary>To a position, or to an x; in world space unless islocal.</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        var transform = target.transform;
        var local = args["islocal"] is bool && (bool)args["islocal"];
        var from = local ? transform.localPosition : transform.position;
        var to = args.ContainsKey("position")
            ? (Vector3)args["position"]
            : new Vector3(Convert.ToSingle(args["x"]), from.y, from.z);
        Add(target, args, k =>
        {
            if (local) transform.localPosition = from + (to - from) * k;
            else transform.position = from + (to - from) * k;
        });
    }

    /// <summary>onupdate gets the current value as a boxed float.</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        var from = Convert.ToSingle(args["from"]);
        var to = Convert.ToSingle(args["to"]);
        var onUpdate = args["onupdate"] as Action<object>;
        Add(target, args, k =>
        {
            if (onUpdate != null) onUpdate(from + (to - from) * k);
        });
    }

    /// <summary>Swings around z and ends where it began.</summary>
    public static void ShakeRotation(GameObject target, Hashtable args)
    {
        var transform = target.transform;
        var start = transform.localEulerAngles;
        var z = Convert.ToSingle(args["z"]);
        Add(target, args, k => transform.localEulerAngles =
            start + new Vector3(0, 0, z * (1 - k) * (float)Math.Sin(k * 40)));
    }

    private static void Add(GameObject target, Hashtable args, Action<float> apply)
    {
        Host.AddTween(target, args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f, apply,
            args["oncomplete"] as Action<object>);
    }
}
