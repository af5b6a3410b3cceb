// Stand-in for the Google Analytics v4 Unity plug-in (GoogleAnalyticsV4, EventHitBuilder, TransactionHitBuilder): hits are queued and logged, not sent.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The analytics tracker component. Each hit is logged as one "[Analytics]" line with its fields and
/// queued until DispatchHits; hits made outside a session or after Dispose are logged as dropped.
/// </summary>
public class GoogleAnalyticsV4 : MonoBehaviour
{
    public string bundleVersion = string.Empty;

    readonly List<string> m_Queue = new List<string>();
    bool m_InSession;
    bool m_Disposed;

    public void StartSession()
    {
        if (!Usable("StartSession")) return;
        m_InSession = true;
        Hit("StartSession version=" + bundleVersion);
    }

    public void StopSession()
    {
        if (!Usable("StopSession")) return;
        Hit("StopSession");
        m_InSession = false;
    }

    public void LogScreen(string title)
    {
        if (Usable("LogScreen")) Hit("LogScreen \"" + title + "\"");
    }

    public void LogEvent(EventHitBuilder builder)
    {
        if (Usable("LogEvent")) Hit("LogEvent " + builder);
    }

    public void LogTransaction(TransactionHitBuilder builder)
    {
        if (Usable("LogTransaction")) Hit("LogTransaction " + builder);
    }

    /// <summary>Sends every queued hit (logged with their number).</summary>
    public void DispatchHits()
    {
        if (!Usable("DispatchHits")) return;
        // Nothing is sent here: the queued hits are only counted in the log and cleared, whereas
        // the plug-in hands them to Google Analytics.
        Debug.Log("[Analytics] DispatchHits " + m_Queue.Count + " hit(s)");
        m_Queue.Clear();
    }

    /// <summary>Sends what is queued and shuts the tracker down; later calls are dropped.</summary>
    public void Dispose()
    {
        if (m_Disposed) return;
        Debug.Log("[Analytics] Dispose (" + m_Queue.Count + " queued hit(s) dispatched)");
        m_Queue.Clear();
        m_InSession = false;
        m_Disposed = true;
    }

    bool Usable(string call)
    {
        if (!m_Disposed) return true;
        Debug.Log("[Analytics] " + call + " dropped: tracker disposed");
        return false;
    }

    void Hit(string text)
    {
        Debug.Log("[Analytics] " + text + (m_InSession ? string.Empty : " (no session)"));
        m_Queue.Add(text);
    }
}

public class EventHitBuilder
{
    string m_Category = string.Empty;
    string m_Action = string.Empty;
    string m_Label = string.Empty;
    long m_Value;

    public EventHitBuilder SetEventCategory(string category) { m_Category = category ?? string.Empty; return this; }

    public EventHitBuilder SetEventAction(string action) { m_Action = action ?? string.Empty; return this; }

    public EventHitBuilder SetEventLabel(string label) { m_Label = label ?? string.Empty; return this; }

    public EventHitBuilder SetEventValue(long value) { m_Value = value; return this; }

    public override string ToString()
    {
        return "category=\"" + m_Category + "\" action=\"" + m_Action + "\" label=\"" + m_Label + "\" value=" + m_Value;
    }
}

public class TransactionHitBuilder
{
    string m_TransactionID = string.Empty;
    string m_Affiliation = string.Empty;
    double m_Revenue;
    double m_Tax;
    double m_Shipping;
    string m_CurrencyCode = string.Empty;

    public TransactionHitBuilder SetTransactionID(string transactionID) { m_TransactionID = transactionID ?? string.Empty; return this; }

    public TransactionHitBuilder SetAffiliation(string affiliation) { m_Affiliation = affiliation ?? string.Empty; return this; }

    public TransactionHitBuilder SetRevenue(double revenue) { m_Revenue = revenue; return this; }

    public TransactionHitBuilder SetTax(double tax) { m_Tax = tax; return this; }

    public TransactionHitBuilder SetShipping(double shipping) { m_Shipping = shipping; return this; }

    public TransactionHitBuilder SetCurrencyCode(string currencyCode) { m_CurrencyCode = currencyCode ?? string.Empty; return this; }

    public override string ToString()
    {
        return "id=\"" + m_TransactionID + "\" affiliation=\"" + m_Affiliation + "\" revenue="
            + m_Revenue.ToString(CultureInfo.InvariantCulture) + " tax=" + m_Tax.ToString(CultureInfo.InvariantCulture)
            + " shipping=" + m_Shipping.ToString(CultureInfo.InvariantCulture) + " currency=\"" + m_CurrencyCode + "\"";
    }
}
