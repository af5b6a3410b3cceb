/*
 * Field initializers set a fresh player's state: every level starts at 1, counts and amounts at 0,
 * and every list and dictionary starts empty. Other classes read these fields directly.
 * VehicleManager polls PRLevel and ArdorCarList each frame to queue new vehicles. UIUpgrade reads
 * the five level fields to fill its rows.
 */
using System;
using System.Collections.Generic;

/// <summary>The player's save, written and read as JSON over its public fields.</summary>
public class UserInfo
{
    public int CityLevel = 1;
    public int LastMAXCityLevel = 0;
    public long TotalLevel = 0;
    public long EXP = 0;
    public long Population = 0;
    public long TotalGold = 0;
    public long LastScore = 0;

    /// <summary>
    /// UIUpgrade fetches the table row whose index is each level and checks level + 1 to decide
    /// Max, so these must stay valid row indexes.
    /// </summary>
    public int PRLevel = 1;
    public int TapBoosLevel = 1;
    public int TaxBoosLevel = 1;
    public int TimeResultLevel = 1;

    public int RevivalCount = 1;
    public int RevivalPoint = 0;
    public int RevivalTapBoosterLevel = 1;
    public int RevivalTaxBoosterLevel = 1;
    public int RevivalCityCostSaleLevel = 1;
    public int RevivalPRCostSaleLevel = 1;
    public int RevivalTimeResultLevel = 1;

    public long Ruby = 0;
    public long PassionPoint = 0;
    public bool ArdorAdditive = false;
    public bool ArdorAdditive2 = false;
    /// <summary>
    /// VehicleManager rescans this list whenever its Count differs from the keys it has taken in;
    /// it only ever adds new keys and never drops removed ones.
    /// </summary>
    public List<string> ArdorCarList = new List<string>();

    public long AutoCount = 0;
    public long AutoCondition = 0;
    public int AutoConditionLevel = 1;
    public int AutoTimeLevel = 1;

    public int FestivalLevel = 1;
    public long FestivalEXP = 0;
    public long FestivalPoint = 0;
    public int FestivalCount = 0;

    public string Secretary = "Npc01";

    public int LoginCount = 0;
    public List<DateTime> LoginTimeList = new List<DateTime>();
    public DateTime LastLogoutTime = DateTime.MaxValue;
    public DateTime PlayLiveTime = DateTime.MinValue;
    public bool ChangePlayLiveTime = true;
    public DateTime ChallangeTime = DateTime.MinValue;
    public bool ChangeChallangeTime = true;
    public DateTime AdViewArdorGetTime = DateTime.MinValue;
    public DateTime AdViewRubyGetTime = DateTime.MinValue;

    public Dictionary<string, float> EventProgress = new Dictionary<string, float>();
    public Dictionary<string, bool> CouponUseage = new Dictionary<string, bool>();
    public Dictionary<string, bool> Acheivement = new Dictionary<string, bool>();
    public List<string> AnayticsEvent = new List<string>();
    public List<string> SpecialItem = new List<string>();

    public List<int> MissionList = new List<int>();
    public List<bool> MissionCompleteList = new List<bool>();
    public List<long> MissionEffectList = new List<long>();
    public DateTime MissionGivenDay = DateTime.MinValue;

    public int CountShopUsedCount = 0;
    public int ShowAdsCount = 0;
    public bool ShowPackageShopPerDay = false;
    public bool CheckPayForRuby = false;
    public bool ReviewEvent = false;
}
