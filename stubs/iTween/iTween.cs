// Stand-in for the iTween animation library (iTween.MoveTo, iTween.ScaleTo): a component on the moved object that eases its position or scale over game time, then sends the "oncomplete" message.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One running tween. MoveTo and ScaleTo add it to the object; over "time" seconds of game time it
/// takes transform.position (or localScale) from where it was to the target, eased by "easetype"
/// (linear when not given), then removes itself and sends "oncomplete" with "oncompleteparams" to "oncompletetarget" (the
/// moved object by default). A new tween of the same kind on an object replaces the running one.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInOutSine }

    enum Kind { Move, Scale }

    Kind m_Kind;
    Vector3 m_From;
    Vector3 m_To;
    float m_Time;
    float m_Elapsed;
    EaseType m_Ease;
    string m_OnComplete;
    object m_OnCompleteParams;
    GameObject m_OnCompleteTarget;

    /// <summary>Moves the object's position to args["position"].</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move, "position");
    }

    /// <summary>Scales the object's localScale to args["scale"].</summary>
    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Scale, "scale");
    }

    static void Launch(GameObject target, Hashtable args, Kind kind, string key)
    {
        if (target == null) throw new ArgumentNullException(nameof(target));
        if (args == null) throw new ArgumentNullException(nameof(args));
        if (!args.ContainsKey(key)) throw new ArgumentException("iTween " + kind + "To needs a \"" + key + "\" value");

        foreach (iTween running in target.GetComponents<iTween>())
            if (running.m_Kind == kind) DestroyImmediate(running);

        iTween tween = target.AddComponent<iTween>();
        tween.m_Kind = kind;
        tween.m_From = kind == Kind.Move ? target.transform.position : target.transform.localScale;
        tween.m_To = (Vector3)args[key];
        tween.m_Time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween.m_Ease = EaseType.linear;
        if (args.ContainsKey("easetype"))
        {
            object ease = args["easetype"];
            tween.m_Ease = ease is EaseType e ? e : (EaseType)Enum.Parse(typeof(EaseType), ease.ToString(), true);
        }
        // "name" only lets iTween stop tweens by name, which nothing here does.
        tween.m_OnComplete = args["oncomplete"] as string;
        tween.m_OnCompleteParams = args["oncompleteparams"];
        tween.m_OnCompleteTarget = args["oncompletetarget"] as GameObject ?? target;
    }

    void Update()
    {
        m_Elapsed += Time.deltaTime;
        float t = m_Time <= 0f ? 1f : Mathf.Clamp01(m_Elapsed / m_Time);
        Apply(Vector3.Lerp(m_From, m_To, Ease(t)));
        if (t < 1f) return;

        DestroyImmediate(this);
        if (!string.IsNullOrEmpty(m_OnComplete) && m_OnCompleteTarget != null)
            m_OnCompleteTarget.SendMessage(m_OnComplete, m_OnCompleteParams, SendMessageOptions.DontRequireReceiver);
    }

    void Apply(Vector3 value)
    {
        if (m_Kind == Kind.Move) transform.position = value;
        else transform.localScale = value;
    }

    float Ease(float t)
    {
        switch (m_Ease)
        {
            case EaseType.easeInOutSine: return 0.5f * (1f - (float)Math.Cos(t * Math.PI));
            default: return t;
        }
    }
}
