// Stand-in for the Google Mobile Ads (AdMob) plug-in (GoogleMobileAds.Api): banners and interstitials that load on the next frame while the device is online, shown as log lines.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50, "Banner");
        /// <summary>As wide as the screen.</summary>
        public static readonly AdSize SmartBanner = new AdSize(0, 0, "SmartBanner");

        readonly string m_Name;

        AdSize(int width, int height, string name)
        {
            Width = width;
            Height = height;
            m_Name = name;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        public override string ToString() { return m_Name; }
    }

    public class AdRequest
    {
        readonly List<string> m_TestDevices;

        AdRequest(List<string> testDevices) { m_TestDevices = testDevices; }

        internal string Describe()
        {
            return m_TestDevices.Count == 0 ? string.Empty : " (test devices: " + string.Join(", ", m_TestDevices) + ")";
        }

        public class Builder
        {
            readonly List<string> m_TestDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                m_TestDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build() { return new AdRequest(new List<string>(m_TestDevices)); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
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
        bool m_Destroyed;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            m_AdUnitId = adUnitId;
            m_Size = size;
            m_Position = position;
            Debug.Log("[AdMob] BannerView " + adUnitId + " " + size + " at " + position);
        }

        public void LoadAd(AdRequest request)
        {
            if (m_Destroyed) return;
            Debug.Log("[AdMob] Banner " + m_AdUnitId + " LoadAd" + request.Describe());
            Stubs.Engine.NextFrame(() =>
            {
                if (m_Destroyed) return;
                string problem = AdNetwork.LoadProblem();
                Debug.Log("[AdMob] Banner " + m_AdUnitId + (problem == null ? " loaded" : " failed to load: " + problem));
            });
        }

        public void Show()
        {
            if (!m_Destroyed) Debug.Log("[AdMob] Banner " + m_AdUnitId + " Show (" + m_Size + " at " + m_Position + ")");
        }

        public void Hide()
        {
            if (!m_Destroyed) Debug.Log("[AdMob] Banner " + m_AdUnitId + " Hide");
        }

        public void Destroy()
        {
            if (m_Destroyed) return;
            m_Destroyed = true;
            Debug.Log("[AdMob] Banner " + m_AdUnitId + " Destroy");
        }
    }

    /// <summary>
    /// A full-screen ad; each call is logged as one "[AdMob]" line. LoadAd loads it on the next frame
    /// (OnAdLoaded, or OnAdFailedToLoad while offline); Show raises OnAdOpening at once and OnAdClosed
    /// on the next frame, and the ad must be loaded again before it can show again.
    /// </summary>
    public class InterstitialAd
    {
        readonly string m_AdUnitId;
        bool m_Loaded;
        bool m_Destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            m_AdUnitId = adUnitId;
            Debug.Log("[AdMob] InterstitialAd " + adUnitId);
        }

        public void LoadAd(AdRequest request)
        {
            if (m_Destroyed) return;
            Debug.Log("[AdMob] Interstitial " + m_AdUnitId + " LoadAd" + request.Describe());
            Stubs.Engine.NextFrame(() =>
            {
                if (m_Destroyed) return;
                string problem = AdNetwork.LoadProblem();
                if (problem == null)
                {
                    m_Loaded = true;
                    Debug.Log("[AdMob] Interstitial " + m_AdUnitId + " loaded");
                    OnAdLoaded?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    Debug.Log("[AdMob] Interstitial " + m_AdUnitId + " failed to load: " + problem);
                    OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = problem });
                }
            });
        }

        public bool IsLoaded() { return m_Loaded && !m_Destroyed; }

        public void Show()
        {
            if (!IsLoaded())
            {
                Debug.Log("[AdMob] Interstitial " + m_AdUnitId + " Show ignored: not loaded");
                return;
            }
            m_Loaded = false;
            Debug.Log("[AdMob] Interstitial " + m_AdUnitId + " Show");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            Stubs.Engine.NextFrame(() =>
            {
                Debug.Log("[AdMob] Interstitial " + m_AdUnitId + " closed");
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Destroy()
        {
            if (m_Destroyed) return;
            m_Destroyed = true;
            m_Loaded = false;
            Debug.Log("[AdMob] Interstitial " + m_AdUnitId + " Destroy");
        }
    }
}
