// Stand-in for the Google Mobile Ads (AdMob) plug-in (GoogleMobileAds.Api): banners and interstitials that load on the next frame while the device is online, shown as log lines.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom }

    public class AdSize
    {
        /// <summary>As wide as the screen.</summary>
        public static readonly AdSize SmartBanner = new AdSize("SmartBanner");

        readonly string m_Name;

        AdSize(string name) { m_Name = name; }

        public override string ToString() { return m_Name; }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    static class AdNetwork
    {
        /// <summary>Why an ad can't load now, or null when it can.</summary>
        internal static string LoadProblem()
        {
            return Application.internetReachability == NetworkReachability.NotReachable ? "Network Error" : null;
        }
    }

    /// <summary>A banner; each call is logged as one "[AdMob]" line. It loads on the next frame.</summary>
    public class BannerView
    {
        readonly string m_AdUnitId;
        readonly AdSize m_Size;
        readonly AdPosition m_Position;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            m_AdUnitId = adUnitId;
            m_Size = size;
            m_Position = position;
            Debug.Log("[AdMob] BannerView " + adUnitId + " " + size + " at " + position);
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("[AdMob] Banner " + m_AdUnitId + " LoadAd");
            Stubs.Engine.NextFrame(() =>
            {
                string problem = AdNetwork.LoadProblem();
                Debug.Log("[AdMob] Banner " + m_AdUnitId + (problem == null ? " loaded" : " failed to load: " + problem));
            });
        }

        public void Show() { Debug.Log("[AdMob] Banner " + m_AdUnitId + " Show (" + m_Size + " at " + m_Position + ")"); }

        public void Hide() { Debug.Log("[AdMob] Banner " + m_AdUnitId + " Hide"); }
    }

    /// <summary>
    /// A full-screen ad; each call is logged as one "[AdMob]" line. LoadAd loads it on the next frame
    /// (not while offline); Show raises OnAdClosed on the next frame, and the ad must be loaded again
    /// before it can show again.
    /// </summary>
    public class InterstitialAd
    {
        readonly string m_AdUnitId;
        bool m_Loaded;

        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            m_AdUnitId = adUnitId;
            Debug.Log("[AdMob] InterstitialAd " + adUnitId);
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("[AdMob] Interstitial " + m_AdUnitId + " LoadAd");
            Stubs.Engine.NextFrame(() =>
            {
                string problem = AdNetwork.LoadProblem();
                if (problem == null) m_Loaded = true;
                Debug.Log("[AdMob] Interstitial " + m_AdUnitId + (problem == null ? " loaded" : " failed to load: " + problem));
            });
        }

        public bool IsLoaded() { return m_Loaded; }

        public void Show()
        {
            if (!IsLoaded())
            {
                Debug.Log("[AdMob] Interstitial " + m_AdUnitId + " Show ignored: not loaded");
                return;
            }
            m_Loaded = false;
            Debug.Log("[AdMob] Interstitial " + m_AdUnitId + " Show");
            Stubs.Engine.NextFrame(() =>
            {
                Debug.Log("[AdMob] Interstitial " + m_AdUnitId + " closed");
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
