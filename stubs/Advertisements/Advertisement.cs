// Stand-in for the Unity Ads package (UnityEngine.Advertisements): every placement has an ad ready, and each ad shown is watched to the end on the next frame.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Finished, Skipped, Failed }

    public class ShowOptions
    {
        /// <summary>Called with the ad's outcome once it closes.</summary>
        public Action<ShowResult> resultCallback { get; set; }
    }

    /// <summary>The ads service; each call is logged as one "[Ads]" line.</summary>
    public static class Advertisement
    {
        /// <summary>Whether the placement (the default one when null) has an ad to show: always.</summary>
        public static bool IsReady(string placement = null) { return true; }

        /// <summary>Shows an ad; on the next frame it has been watched and the callback gets Finished.</summary>
        public static void Show(string placement = null, ShowOptions options = null)
        {
            string name = placement ?? "default";
            Debug.Log("[Ads] Show " + name);
            Stubs.Engine.NextFrame(() =>
            {
                Debug.Log("[Ads] " + name + " " + ShowResult.Finished);
                options?.resultCallback?.Invoke(ShowResult.Finished);
            });
        }
    }
}
