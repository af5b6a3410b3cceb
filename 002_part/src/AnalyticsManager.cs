/*
 * Wraps an analytics component behind one on/off flag, so the rest of the game can report events
 * and purchases without checking consent itself. Each sending method does nothing until Init or
 * Confirm turns the flag on. Init also starts a session and logs the opening screen, and quitting
 * the application closes that session. In the shown code, Init is reached from
 * AndroidPluginManager once the player's stored or just-given analytics choice is true.
 */
using UnityEngine;

public class AnalyticsManager : SingletonMonoBehaviour<AnalyticsManager>
{
    public GoogleAnalyticsV4 m_Analytics;

    /// <summary>
    /// Starts off, so events sent before consent is known are dropped rather than queued.
    /// </summary>
    public bool m_UseAnalytics = false;
    /// <summary>
    /// Only flips the gate; unlike Init it sets no version, starts no session and logs no screen.
    /// </summary>
    public void Confirm()
    {
        m_UseAnalytics = true;
    }

    public void Init()
    {
        m_UseAnalytics = true;
        m_Analytics.bundleVersion = Application.version;
        m_Analytics.DispatchHits();
        // The session is started after pending hits are dispatched and before the first screen is
        // logged.
        m_Analytics.StartSession ();
        m_Analytics.LogScreen("터치인더시티");  
    }

    public void SendEvent(
        string eventCategory = "",
        string eventAction = "",
        string eventLabel = "",
        long eventValue = 1,
        bool registEventValue = false,
        string custom = "0" // 커스텀할 값
        )
    {
        if(m_UseAnalytics)
        {
            EventHitBuilder header = new EventHitBuilder();


            // An empty argument leaves that field unset, but a null argument is not equal to
            // string.Empty, so null is still passed to the setter.
            if(eventCategory != string.Empty)
            {
                header.SetEventCategory(eventCategory);
            }

            if(eventAction != string.Empty)
            {
                header.SetEventAction(eventAction);
            }

            if(eventLabel != string.Empty)
            {
                header.SetEventLabel(eventLabel);
            }

            // EtEventValue Always Must
            header.SetEventValue(eventValue);
            
            m_Analytics.LogEvent(header);
        }
    }

    public void SendTransaction(
        string transID,
        string transAffiliation,
        double transRevenue,
        string transCurrencyCode,
        long transTax = 0,
        long transShipping = 0
        )
    {
        if(m_UseAnalytics)
        {
            TransactionHitBuilder header = new TransactionHitBuilder();
            // SKU, ProductName Must
            header.SetTransactionID(transID).SetAffiliation(transAffiliation).SetRevenue(transRevenue).SetTax(transTax).SetShipping(transShipping).SetCurrencyCode(transCurrencyCode);
            m_Analytics.LogTransaction(header);
        }
    }

    public void SendItem(
        string itemName,
        string itemSKU,
        string itemCategory,
        double itemPrice,
        string itemCurrencyCode,
        long itemCount = 1
        )
    {
        if(m_UseAnalytics)
        {
        }
    }

    void OnApplicationQuit()
    {
        if(m_UseAnalytics)
        {
            // The session is stopped only while the component is active and enabled, but the
            // component is disposed whenever analytics was on.
            if(m_Analytics.isActiveAndEnabled)
            {
                m_Analytics.StopSession ();
            }
            
            m_Analytics.Dispose (); 
        }
    }
}
