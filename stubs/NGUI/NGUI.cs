// Stand-in for the NGUI widget library: widgets keep their text, sprite, colour and values for the
// game and the player's `print`; buttons, sliders and popup lists run their EventDelegate lists
// when the player clicks, slides or chooses; tweens move alpha or colour over game time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Stubs;
using UnityEngine;

public class EventDelegate
{
    public class Parameter
    {
        public object value;
        public Type expectedType = typeof(void);
        public UnityEngine.Object obj;
        public string field;

        public Parameter() { }

        /// <summary>A parameter read from the object's field or property when the delegate runs.</summary>
        public Parameter(UnityEngine.Object obj, string field)
        {
            this.obj = obj;
            this.field = field;
        }

        internal object Read()
        {
            if (obj == null || string.IsNullOrEmpty(field)) return value ?? obj;
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            PropertyInfo property = obj.GetType().GetProperty(field, flags);
            return property != null ? property.GetValue(obj) : obj.GetType().GetField(field, flags).GetValue(obj);
        }
    }

    MonoBehaviour m_Target;
    string m_MethodName;
    Parameter[] m_Parameters;

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        m_Target = target;
        m_MethodName = methodName;
    }

    MethodInfo Method { get { return m_Target == null ? null : Engine.FindMethod(m_Target.GetType(), m_MethodName); } }

    /// <summary>One slot per parameter of the target method.</summary>
    public Parameter[] parameters
    {
        get
        {
            if (m_Parameters == null)
            {
                MethodInfo m = Method;
                m_Parameters = new Parameter[m == null ? 0 : m.GetParameters().Length];
            }
            return m_Parameters;
        }
    }

    public bool Execute()
    {
        MethodInfo m = Method;
        if (m == null || !m_Target) return false;
        ParameterInfo[] ps = m.GetParameters();
        object[] args = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
        {
            Parameter p = i < parameters.Length ? parameters[i] : null;
            if (p != null && (p.value != null || p.obj != null)) args[i] = p.Read();
            else if (ps[i].HasDefaultValue) args[i] = ps[i].DefaultValue;
            else args[i] = ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
        }
        try { m.Invoke(m_Target, args); }
        catch (TargetInvocationException e) when (e.InnerException != null)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        return true;
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate ev in list.ToList()) ev.Execute();
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev)
    {
        if (list.Any(x => x.Equals(ev))) return;
        list.Add(ev);
    }

    public override bool Equals(object obj)
    {
        if (!(obj is EventDelegate o)) return false;
        return m_Target == o.m_Target && m_MethodName == o.m_MethodName;
    }

    public override int GetHashCode() { return (m_MethodName ?? string.Empty).GetHashCode(); }
}

[MadeOnGet]
public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
    public string spriteName = string.Empty;
    public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

[MadeOnGet]
public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    bool m_Interactive = true;

    public bool isEnabled
    {
        // Only the component's enabled flag and the stored value count here; NGUI's setter also
        // switches the button's collider and visual state, and its getter looks at that collider.
        get { return enabled && m_Interactive; }
        set { m_Interactive = value; }
    }
}

[MadeOnGet]
public class UISlider : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    float m_Value = 1f;

    public float value
    {
        get { return m_Value; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == m_Value) return;
            m_Value = v;
            EventDelegate.Execute(onChange);
        }
    }

    public float sliderValue
    {
        get { return value; }
        set { this.value = value; }
    }
}

[MadeOnGet]
public class UIPopupList : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    string m_Selection;

    public string value
    {
        get { return m_Selection; }
        set { Set(value, true); }
    }

    /// <summary>
    /// Clear and AddItem do nothing in this stub, so the list keeps no items and any string can be
    /// chosen; in NGUI they empty and fill the popup's item list.
    /// </summary>
    public void Clear() { }

    public void AddItem(string text) { }

    public void Set(string text, bool notify = true)
    {
        if (m_Selection == text) return;
        m_Selection = text;
        if (notify) EventDelegate.Execute(onChange);
    }
}

[MadeOnGet]
public class UIInput : MonoBehaviour
{
    public UILabel label;
    string m_Value = string.Empty;

    public string value
    {
        get { return m_Value; }
        set
        {
            m_Value = value;
            if (label != null) label.text = value;
        }
    }
}

[MadeOnGet]
public class UIGrid : MonoBehaviour
{
    public float cellHeight = 100f;

    /// <summary>Lays the active children out in one column, in name order as NGUI's sorted grid does.</summary>
    public void Reposition()
    {
        // Children are always laid out in one column and sorted by name, spaced by cellHeight;
        // NGUI's UIGrid instead follows its arrangement, cellWidth, maxPerLine and sorting
        // settings.
        int i = 0;
        foreach (Transform child in transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).OrderBy(t => t.name, StringComparer.Ordinal))
            child.localPosition = new Vector3(0, -cellHeight * i++, 0);
    }
}

[MadeOnGet]
public class UIScrollView : MonoBehaviour
{
    /// <summary>
    /// This does nothing here; NGUI's UIScrollView moves the content back to its starting position.
    /// </summary>
    public void ResetPosition() { }
}

[MadeOnGet]
public class UICamera : MonoBehaviour { }

/// <summary>Moves a value from its start to its target over the duration, in game time.</summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration;
    float m_Elapsed;

    protected abstract void OnUpdate(float factor);

    protected void Restart(float time)
    {
        duration = time;
        m_Elapsed = 0f;
        enabled = true;
        if (time <= 0f) Finish();
    }

    void Update()
    {
        // Time.deltaTime is scaled game time, so pausing or a timeScale of 0 holds the tween; NGUI
        // tweeners ignore timeScale by default.
        m_Elapsed += Time.deltaTime;
        OnUpdate(duration <= 0f ? 1f : Mathf.Clamp01(m_Elapsed / duration));
        if (m_Elapsed >= duration) enabled = false;
    }

    void Finish()
    {
        OnUpdate(1f);
        enabled = false;
    }

    protected static T Get<T>(GameObject go) where T : UITweener
    {
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor)
    {
        UIWidget w = gameObject.GetComponents<UIWidget>().FirstOrDefault();
        if (w != null) w.alpha = Mathf.Lerp(from, to, factor);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha tween = Get<TweenAlpha>(go);
        UIWidget w = go.GetComponents<UIWidget>().FirstOrDefault();
        tween.from = w != null ? w.alpha : 1f;
        tween.to = alpha;
        tween.Restart(duration);
        return tween;
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate(float factor)
    {
        UIWidget w = gameObject.GetComponents<UIWidget>().FirstOrDefault();
        if (w != null) w.color = Color.Lerp(from, to, factor);
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor tween = Get<TweenColor>(go);
        UIWidget w = go.GetComponents<UIWidget>().FirstOrDefault();
        tween.from = w != null ? w.color : Color.white;
        tween.to = color;
        tween.Restart(duration);
        return tween;
    }
}
