// Stand-in for the Unbiased Time plug-in (UnbiasedTime): the device clock, read as local time.
using System;

/// <summary>The cheat-resistant clock; here the device's own local time.</summary>
public class UnbiasedTime
{
    static readonly UnbiasedTime s_Instance = new UnbiasedTime();

    public static UnbiasedTime Instance { get { return s_Instance; } }

    /// <summary>The current local date and time.</summary>
    public DateTime Now() { return DateTime.Now; }
}
