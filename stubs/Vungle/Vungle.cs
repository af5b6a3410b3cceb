// Stand-in for the Vungle ads plug-in (Vungle, AdFinishedEventArgs): an ad is always available, and each ad played is watched to the end on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AdFinishedEventArgs : EventArgs
{
    /// <summary>Whether the player watched the ad to the end.</summary>
    public bool IsCompletedView { get; set; }
}

/// <summary>The Vungle ads service; each call is logged as one "[Vungle]" line.</summary>
public static class Vungle
{
    static Vungle()
    {
        Stubs.Engine.ResetHooks += () => onAdFinishedEvent = null;
    }

    /// <summary>Raised when an ad closes, with how it was watched.</summary>
    public static event Action<AdFinishedEventArgs> onAdFinishedEvent;

    /// <summary>Whether an ad is downloaded and ready to play: always.</summary>
    public static bool isAdvertAvailable() { return true; }

    /// <summary>Plays an ad with the given settings; it is watched to the end and onAdFinishedEvent is raised on the next frame.</summary>
    public static void playAdWithOptions(Dictionary<string, object> options)
    {
        string settings = options == null ? string.Empty : " " + string.Join(" ", options.Select(o => o.Key + "=" + o.Value));
        Debug.Log("[Vungle] playAdWithOptions" + settings);
        Stubs.Engine.NextFrame(() =>
        {
            AdFinishedEventArgs args = new AdFinishedEventArgs { IsCompletedView = true };
            Debug.Log("[Vungle] ad finished: completed view");
            onAdFinishedEvent?.Invoke(args);
        });
    }

    public static void onPause() { Debug.Log("[Vungle] onPause"); }

    public static void onResume() { Debug.Log("[Vungle] onResume"); }
}
