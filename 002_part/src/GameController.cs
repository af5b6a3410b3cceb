/*
 * Runs one play session of a city-building tap game. Awake loads the save, caps every stored level
 * at its table maximum, caches the table rows for those levels and pushes their boost values into
 * the shared GameManager; Start then sets up the UI, the repeating coroutines and first-login
 * rewards. Each frame, Update turns manual or automatic taps into gold and population, runs the
 * time-reward and festival timers, and pays out pending tax. The upgrade methods spend gold or
 * revival points, move to the next row, schedule a save, and several of them roll the table-driven
 * ruin events. A ruin sets m_AlreadyDie, wipes the city through NexframePopImage and saves at
 * once; m_AlreadyDie and m_Netwoking both freeze Update. Captions, saves, ads, coupons, missions
 * and cloud storage run through string-named coroutines and EventDelegate callbacks into this
 * object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;

public class GameController : MonoBehaviour
{
    #region Public Variables
    /// <summary>
    /// Blocks of the city map. BuildingInit calls Init on each one, and BuildingUp activates the
    /// building whose number falls inside a block's m_FirstBuildGrade to m_LastBuildGrade range.
    /// </summary>
    public List<Block> m_BlockList;
    /// <summary>
    /// Seconds between tax payouts. Awake copies this value into m_CurrTaxCoinUpdateTime, and
    /// Update counts the copy down while m_TaxCoin is positive. With the default of 5, the tax
    /// collected over five seconds reaches TotalGold in one lump.
    /// </summary>
    public float m_TaxCoinUpdateTime = 5f;

    /// <summary>
    /// Cached table rows for the player's current level in each upgrade track. Awake fills them
    /// from UserInfo after clamping. Each upgrade method fetches its row again right after raising
    /// the level, so the next cost and requirement check reads the following step's row.
    /// </summary>
    private TBCityLevel m_tbUserCityLevel;
    private TBPRLevel m_tbUserPRLevel;
    private TBTapBoosterLevel m_tbUserTapBoostLevel;
    private TBTaxBoosterLevel m_tbUserTaxBoostLevel;
    private TBTimeResult m_tbUserTimeResult;
    private TBFestivalLevel m_tbFestivalLevel;
    /// <summary>
    /// Base gold of the running time-reward event, copied from the time-result row when the event
    /// starts. Each time it is read, GetTimeResultBoost of this value is added on top.
    /// </summary>
    private long m_TimeEventTargetGold;
    /// <summary>
    /// Gold not yet turned into population. PopulationUpdate converts whole multiples of the city
    /// row's CostCondition and keeps the remainder here between calls.
    /// </summary>
    private long m_AdditivePoint;
    /// <summary>
    /// Tax gold waiting to be paid out. While it is above zero, Update runs the tax timer, moves
    /// the whole amount into TotalGold when the timer expires, and then zeroes it.
    /// </summary>
    public long m_TaxCoin;
    private float m_CurrTaxCoinUpdateTime;
    /// <summary>
    /// Set when a ruin event fires or StopUpdate is called. It blocks Update, every further ruin
    /// check, the NPC notice loop, AutoSave and delayed saves. Nothing in this class sets it back
    /// to false.
    /// </summary>
    private bool m_AlreadyDie;
    /// <summary>
    /// Time-reward event state. StartTimeEvent raises the flag, and Update adds deltaTime to
    /// m_CurrTimeEventTime until it would pass m_TargetTimeEventTime, then pays out and resets.
    /// m_InTimeAudio holds the sound source that is stopped at the end.
    /// </summary>
    public bool m_StartTimeEvent;
    private float m_TargetTimeEventTime;
    private float m_CurrTimeEventTime;
    private AudioSource m_InTimeAudio;
    /// <summary>
    /// Festival state follows the same pattern. TryFestivalEvent raises the flag and rolls a
    /// duration; Update advances the current time and restores the normal ratio and music when the
    /// time runs out.
    /// </summary>
    public bool m_StartFestivalEvent;
    private float m_TargetFestivalTime;
    private float m_CurrentFestivalTime;
    /// <summary>
    /// Auto-touch timing. m_AutoTimeUnit is the number of seconds per automatic tap,
    /// m_AutoTimeUnitCurr collects deltaTime toward it, and m_FullAutoTime and m_CurrentAutoTime
    /// hold the session length and the time left.
    /// </summary>
    public bool m_StartAutoTouch;
    private float m_AutoTimeUnit;
    private float m_AutoTimeUnitCurr;
    private float m_FullAutoTime;
    private float m_CurrentAutoTime;
    /// <summary>
    /// World position of the auto-touch effect point and half of its world scale. Update scatters
    /// auto-tap coin particles uniformly within plus or minus this range around the position.
    /// </summary>
    private Vector3 m_AutoPos;
    private Vector3 m_AutoPosRange;
    /// <summary>
    /// When true, an auto-touch session that ends starts the next one at once, as long as AutoCount
    /// has charges left. SetAutoContinue toggles it.
    /// </summary>
    private bool m_AutoContinued;
    /// <summary>
    /// Number of taps needed to earn one free AutoCount, computed by SetAutoCondition, and the taps
    /// collected toward it so far. SaveImmediate stores the collected count in
    /// UserInfo.AutoCondition, and Start reads it back through SetAutoCondition(true).
    /// </summary>
    public long m_AutoItemGetCount;
    private long m_AutoItemGetCurrCount;
	public Camera m_UICamera;
	public Transform m_ParticleParent;
    /// <summary>
    /// Ruin event rows from the table. Each check method scans this list and reacts only to rows
    /// whose Effect string matches its own trigger.
    /// </summary>
    private List<TBEvent> m_EventList;
    private Ray m_Ray;
    private RaycastHit m_RayHit;
    /// <summary>
    /// Layer mask used by the tap raycast, so that only the TapBox and TapBlock layers can be hit.
    /// </summary>
    private int m_TapboxLayerMask;

    // gyro check
    private List<DateTime> m_GyroTimeList = new List<DateTime>();
    /// <summary>
    /// True when at least one Gyro ruin event can still fire. Start decides this once, and Update
    /// skips all accelerometer work when it is false. Detected shake times go into m_GyroTimeList,
    /// which GyroCheck reads and trims.
    /// </summary>
    private bool m_CheckGyro;
    /// <summary>
    /// Low-pass filter settings. A 1/60 s sample interval and a 1 s kernel give Awake a blend
    /// factor of about 0.0167, so m_LowPassValue follows slow tilt and the difference from it is
    /// treated as a shake.
    /// </summary>
    private float m_AccelerometerUpdateInterval = 1.0f / 60.0f;
    private float m_LowPassKernelWidthInSeconds = 1.0f;
    private float m_LowPassFilterFactor;
    private Vector3 m_LowPassValue = Vector3.zero;
    /// <summary>
    /// Awake squares this value, turning 2 into 4, so it can be compared with sqrMagnitude without
    /// taking a square root. A shake therefore needs a deviation of magnitude 2 or more.
    /// </summary>
    private float m_ShakeDetectionThreshold = 2.0f;
    private Vector3 m_Acceleration;
    private Vector3 m_DeltaAcceleration;

    /// <summary>
    /// Raised while a rewarded video plays. OnShowAds ignores requests while it is set, and both ad
    /// result handlers clear it.
    /// </summary>
    public bool m_IsOnAd;
    #endregion

    #region Private Variables

    /// <summary>
    /// Set while a cloud save or load is in progress. Update does nothing while it is true, so taps
    /// and timers stop until the cloud result clears it.
    /// </summary>
    private bool m_Netwoking;
    /// <summary>
    /// Current position in the caption rotation. NPCNoticeInit starts it at the smallest Order
    /// found, and NPCNotice moves it forward.
    /// </summary>
    private int m_CurrNoticeOrder;
    /// <summary>
    /// Wait before a delayed save, and the period of AutoSave. Both are used with WaitForSeconds,
    /// so they run in scaled time.
    /// </summary>
    private float m_SaveDelayedTime = 2.0f;
    private float m_AutoSaveTime = 60.0f;
    /// <summary>
    /// A forced caption jumps ahead of the rotation. SetByforceCaption stores the row and raises
    /// the flag; the next NPCNotice pass shows the caption and clears the flag.
    /// </summary>
    private bool m_ByForceCaption;
    private TBNPCCaption m_ByforceNPCCaption;
    /// <summary>
    /// Building numbers waiting for BuildingUp. BuildingInit fills the list with one entry per city
    /// level up to the current one, and CityLevelUp adds the new level's building. BuildingUp
    /// empties the list after applying it.
    /// </summary>
    private List<int> m_BuildReservationList = new List<int>();
    private List<TBNPCCaption> m_NPCCaptionList = new List<TBNPCCaption>();
    /// <summary>
    /// These start at opposite extremes so that the first caption read in NPCNoticeInit replaces
    /// both. With an empty caption list they stay at int.MaxValue and int.MinValue.
    /// </summary>
    private int m_MinNoticeOrder = int.MaxValue;
    private int m_MaxNoticeOrder = int.MinValue;

    /// <summary>
    /// True on the very first login while the game tip is shown. Update skips shakes, taps and
    /// every timer while it is set; only the Escape check still runs.
    /// </summary>
    public bool m_OnFirstGameTip;

    /// <summary>
    /// When set, every ruin check returns at once without rolling. festivalCountCheck returns true
    /// in that case, which still skips the festival mission check.
    /// </summary>
    [HideInInspector]
    public bool m_dieCheck;
    public bool m_PopDailyMission;
    /// <summary>
    /// Popup-count divisors read from the table in Awake. CheckAdPopup uses them to show the
    /// package shop or the full-screen ad on every Nth popup, and a value of 0 turns that offer
    /// off.
    /// </summary>
    private int m_PopupRatioAD;
    private int m_PopupRatioPackageShop;
    /// <summary>
    /// Purchase flags that Awake derives from UserInfo.SpecialItem. m_NoAd suppresses the banner,
    /// the full-screen ad and the popup ad; m_BoughtPackage01 suppresses the package shop popup.
    /// </summary>
    public bool m_NoAd;
    public bool m_BoughtPackage01;
    private bool m_FirstOutAd;
    /// <summary>
    /// Mission dialog state. m_MissionComplete is set when a completion dialog opens and cleared
    /// when its reward is paid, so a second confirm pays nothing. The index and start flag repeat
    /// the parameters bound to that dialog's OK delegate.
    /// </summary>
    public bool m_MissionComplete;
    public int m_MissionCompleteIdx;
    public bool m_MissionCompleteOnStart;

    /// <summary>
    /// Ensures RestartGame starts the scene loader only once per controller.
    /// </summary>
    private bool m_ScneLoad;
    /// <summary>
    /// Stays false until a save in DelayedQuit succeeds; until then OnApplicationQuit cancels
    /// quitting.
    /// </summary>
    private bool allowQuitting = false;
    /// <summary>
    /// Name of the music track that was stopped on pause, so resume can play it again.
    /// </summary>
    private string m_LastBGM;

    /// <summary>
    /// Review reward settings. The review prompt opens once, on reaching this city level, and
    /// confirming the reward dialog grants this many of this item.
    /// </summary>
    private int m_ReviewLevel = 30;
    private string m_ReviewRewardItem = "Ardor";
    private string m_ReviewRewardItemName = "Name_Ardor";
    private long m_ReviewRewardPoint = 20;
    #endregion

    #region MonoBehaviour Functions
    /// <summary>
    /// Prepares the scene before any Start runs. It registers itself with GameManager, loads the
    /// save and derives the purchase flags. A saved level above a table's highest row is brought
    /// back down before the rows are fetched. It then caches those rows, pushes the boosts,
    /// prepares the shake filter and raises the buildings already owned.
    /// </summary>
    void Awake()
    {
        // GameOver is cleared here and set again by SetResetDefault when a ruin wipes the city.
        SingletonMonoBehaviour<GameManager>.Instance.GameOver = false;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        SingletonMonoBehaviour<GameManager>.Instance.GameController = this;

        SingletonMonoBehaviour<GameManager>.Instance.InitGameScene();
        // The two layer bits are ORed together so the tap raycast in Update can hit both layers.
        // Update still pays out only when the hit object is named TapBox.
        m_TapboxLayerMask = 1 << LayerMask.NameToLayer ("TapBox") | 1 << LayerMask.NameToLayer ("TapBlock");
		// The save must be loaded before UserInfo is read below. The special items, levels and
		// flags that follow all come from it.
		Singleton<DataManager>.Instance.Load(string.Empty);
        
        // Scans the owned special items for the one-time package and the ad-removal item. A
        // duplicate entry only sets the same flag again.
        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.SpecialItem != null)
        {
            if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.SpecialItem.Count > 0)
            {
                for (int i = 0; i < SingletonMonoBehaviour<GameManager>.Instance.UserInfo.SpecialItem.Count; i++)
                {
                    if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.SpecialItem[i].Equals("onetime_set01"))
                    {
                        m_BoughtPackage01 = true;
                    }

                    if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.SpecialItem[i].Equals("ad_image_no"))
                    {
                        m_NoAd = true;
                    }
                }
            }
        }
		
		// Runs while CheckPayForRuby is still false and then sets it, so it happens once per save.
		// A player who owns the package but lacks the ad-removal item receives it here.
		if (!SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CheckPayForRuby)
        {
            if (m_BoughtPackage01 && !m_NoAd)
            {
                SingletonMonoBehaviour<GameManager>.Instance.UserInfo.SpecialItem.Add("ad_image_no");
                m_NoAd = true;
            }

            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CheckPayForRuby = true;
        }
		
		// Without ad removal, the banner is shown and a full-screen ad is loaded so CheckAdPopup
		// can show it later. With ad removal, the banner is closed.
		if (!m_NoAd)
        {
            SingletonMonoBehaviour<GameManager>.Instance.ShowBanner();
            SingletonMonoBehaviour<GameManager>.Instance.LoadFullScreenAd();
        }
        else
        {
            SingletonMonoBehaviour<GameManager>.Instance.CloseBanner();
        }
		
		// Test data is applied only when a GameManagerTest component exists and is enabled on the
		// active GameManager object. This runs before the clamps below, so test levels beyond
		// table range are clamped too.
		if(SingletonMonoBehaviour<GameManager>.Instance.gameObject.activeSelf &&
		   SingletonMonoBehaviour<GameManager>.Instance.GetComponent<GameManagerTest>() != null &&
		   SingletonMonoBehaviour<GameManager>.Instance.GetComponent<GameManagerTest>().enabled)
		{
			SingletonMonoBehaviour<GameManager>.Instance.GetComponent<GameManagerTest>().SetTestData();
		}
		
		// Each saved level is capped at the Idx of its table's last row. For example, a save with
		// CityLevel 250 and a city table whose last row has Idx 200 continues at level 200.
		if(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel > 
		   SingletonMonoBehaviour<TableManager>.Instance.GetMaxCityLevel().Idx)
		{
			SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel = 
				SingletonMonoBehaviour<TableManager>.Instance.GetMaxCityLevel().Idx;
		}
		
		if(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PRLevel > 
		   SingletonMonoBehaviour<TableManager>.Instance.GetMaxPRLevel().Idx)
		{
			SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PRLevel = 
				SingletonMonoBehaviour<TableManager>.Instance.GetMaxPRLevel().Idx;
		}
		
		if(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TapBoosLevel >
		   SingletonMonoBehaviour<TableManager>.Instance.GetMaxTapBoosterLevel().Idx)
		{
			SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TapBoosLevel =
				SingletonMonoBehaviour<TableManager>.Instance.GetMaxTapBoosterLevel().Idx;
		}
		
		if(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TaxBoosLevel >
		   SingletonMonoBehaviour<TableManager>.Instance.GetMaxTaxBoosterLevel().Idx)
		{
			SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TaxBoosLevel =
				SingletonMonoBehaviour<TableManager>.Instance.GetMaxTaxBoosterLevel().Idx;
		}
		
		if(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TimeResultLevel >
		   SingletonMonoBehaviour<TableManager>.Instance.GetMaxTimeResult().Idx)
		{
			SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TimeResultLevel =
				SingletonMonoBehaviour<TableManager>.Instance.GetMaxTimeResult().Idx;
		}

        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.FestivalLevel > SingletonMonoBehaviour<TableManager>.Instance.GetMaxFestivalLevel().Idx)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.FestivalLevel = SingletonMonoBehaviour<TableManager>.Instance.GetMaxFestivalLevel().Idx;
        }
		
		// Rows are fetched only after clamping. Every later cost and requirement check reads these
		// cached rows instead of querying the table again.
		m_tbUserCityLevel = SingletonMonoBehaviour<TableManager>.Instance.GetCityLevel(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel);
		m_tbUserPRLevel = SingletonMonoBehaviour<TableManager>.Instance.GetPRLevel(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PRLevel);
		m_tbUserTapBoostLevel = SingletonMonoBehaviour<TableManager>.Instance.GetTapBoosterLevel(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TapBoosLevel);
		m_tbUserTaxBoostLevel = SingletonMonoBehaviour<TableManager>.Instance.GetTaxBoosterLevel(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TaxBoosLevel);
		m_tbUserTimeResult = SingletonMonoBehaviour<TableManager>.Instance.GetTimeResult(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TimeResultLevel);
        m_tbFestivalLevel = SingletonMonoBehaviour<TableManager>.Instance.GetFestivalLevel(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.FestivalLevel);

        // Event rows read by loginCountCheck, LastConnectionCheck, festivalCountCheck, the gyro
        // checks, finalCheck and UpgradeFailCheck.
        m_EventList = SingletonMonoBehaviour<TableManager>.Instance.GetEventList();
		
		// BoostSet reads the rows cached just above, so it must stay after them.
		BoostSet();

        m_CurrTaxCoinUpdateTime = m_TaxCoinUpdateTime;
        // Blend factor for Vector3.Lerp in Update: (1/60) / 1 is about 0.0167. Each frame, the
        // filtered value therefore moves about 1.7% of the way toward the new reading.
        m_LowPassFilterFactor = m_AccelerometerUpdateInterval / m_LowPassKernelWidthInSeconds;
        m_ShakeDetectionThreshold *= m_ShakeDetectionThreshold;
        // Starting the filter at the current reading keeps the first frames from treating the
        // whole gravity vector as a shake.
        m_LowPassValue = Input.acceleration;

        // Runs last so that blocks and buildings match the clamped city level.
        BuildingInit();

        // int.Parse throws on a missing or non-numeric table value, so a bad PopupRatio entry
        // stops Awake at this point.
        m_PopupRatioAD = int.Parse(SingletonMonoBehaviour<TableManager>.Instance.GetBasic("PopupRatio_AD"));
        m_PopupRatioPackageShop = int.Parse(SingletonMonoBehaviour<TableManager>.Instance.GetBasic("PopupRatio_PackageShop"));
    }

    /// <summary>
    /// Resets every block, then queues one building number for each city level from 1 up to the
    /// current level. It raises them all in setup mode, which uses SetGrowUp instead of the
    /// GrowUpBuilding path a normal level-up takes.
    /// </summary>
    private void BuildingInit()
    {
        for (int i = 0; i < m_BlockList.Count; i++)
        {
            m_BlockList[i].Init();
        }

        // Clearing first means a repeated call does not queue the same buildings twice.
        if (m_BuildReservationList != null)
        {
            m_BuildReservationList.Clear();
        }

        // For example, at CityLevel 3 the queue holds the Building value of rows 1, 2 and 3.
        for (int i = 1; i <= SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel; i++)
        {
            m_BuildReservationList.Add(SingletonMonoBehaviour<TableManager>.Instance.GetCityLevel(i).Building);
        }

        if (m_BuildReservationList != null && m_BuildReservationList.Count > 0)
        {
            BuildingUp(true);
        }
    }

	/// <summary>
	/// Copies the boost values of the cached rows into GameManager.AdjustMent. It then caps each
	/// revival level at the highest TypeLevel of its revival type and copies that level's value.
	/// The cap has to come first so GetRevivalByType is asked for a level no higher than the type's
	/// last row.
	/// </summary>
	private void BoostSet()
	{
		SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.CityLevelTapBoost = m_tbUserCityLevel.TapBooster;
		SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.CityLevelTaxBoost = m_tbUserCityLevel.TaxBooster;
		SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.TapBoost = m_tbUserTapBoostLevel.Booster;
		SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.TaxBoost = m_tbUserTaxBoostLevel.Booster;

        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTapBoosterLevel > SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByTypeMax("TapBooster").TypeLevel)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTapBoosterLevel = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByTypeMax("TapBooster").TypeLevel;
        }

        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTaxBoosterLevel > SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByTypeMax("TaxBooster").TypeLevel)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTaxBoosterLevel = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByTypeMax("TaxBooster").TypeLevel;
        }

        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCityCostSaleLevel > SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByTypeMax("CityCostSale").TypeLevel)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCityCostSaleLevel = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByTypeMax("CityCostSale").TypeLevel;
        }

        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPRCostSaleLevel > SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByTypeMax("PrCostSale").TypeLevel)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPRCostSaleLevel = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByTypeMax("PrCostSale").TypeLevel;
        }

        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTimeResultLevel > SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByTypeMax("TimeResult").TypeLevel)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTimeResultLevel = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByTypeMax("TimeResult").TypeLevel;
        }

        // The Revival upgrade methods further down refresh these same five fields one at a time
        // after raising a level.
        SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.RevivalTapBoost = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("TapBooster", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTapBoosterLevel).Value;
        SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.RevivalTaxBoost = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("TaxBooster", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTaxBoosterLevel).Value;
        SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.RevivalCityCostSale = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("CityCostSale", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCityCostSaleLevel).Value;
        SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.RevivalPRCostSale = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("PrCostSale", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPRCostSaleLevel).Value;
        SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.RevivalTimeResult = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("TimeResult", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTimeResultLevel).Value;
    }

    /// <summary>
    /// Runs after every Awake. It refreshes the labels, places the camera and counts the login. It
    /// then either gives first-login rewards or starts the login ruin check. Finally it starts the
    /// repeating coroutines, sizes the auto-touch effect area and restores auto-touch progress.
    /// </summary>
    void Start()
    {
		SingletonMonoBehaviour<GameManager>.Instance.PopupCount = 0;
		SingletonMonoBehaviour<GameManager>.Instance.UIManager.TotalGoldLabelUpdate();
        SingletonMonoBehaviour<GameManager>.Instance.UIManager.UILabelUpdateEXP(m_tbUserCityLevel.Exp);

        // Passing true snaps the camera instead of moving it, and raises any queued buildings in
        // setup mode.
        SetCamera(true);

        SingletonMonoBehaviour<GameManager>.Instance.VehicleManager.m_isSpawn = true;
        // Tax left pending in an earlier scene is not carried over; the counter starts at zero.
        m_TaxCoin = 0;
        SingletonMonoBehaviour<GameManager>.Instance.UIManager.TaxCoinLabelUp(m_TaxCoin);
        SingletonMonoBehaviour<GameManager>.Instance.UIManager.SetUILabeCityLevel(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel);
        SingletonMonoBehaviour<GameManager>.Instance.UIManager.SetUILabelUserName(Singleton<GooglePlayManager>.Instance.GetName());
        SingletonMonoBehaviour<GameManager>.Instance.UIManager.SetUILabelRevivalCount(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount);

        // LoginCount is raised before the comparison, so the first launch of a fresh save reads 1.
        SingletonMonoBehaviour<GameManager>.Instance.UserInfo.LoginCount++;

        // First login: vehicle spawning is held off while the tip shows, and the starting
        // currencies are assigned from Global constants rather than added. No login ruin check
        // runs on this path.
        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.LoginCount == 1)
        {
            m_OnFirstGameTip = true;

            SingletonMonoBehaviour<GameManager>.Instance.VehicleManager.m_isSpawn = false;
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopGameTip();

            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby = Global.FirstLoginRewardRuby;
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AutoCount = Global.FirstLoginRewardAuto;
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.FestivalPoint = Global.FirstLoginRewardFestival;
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint = Global.FirstLoginRewardArdor;
        }
        else
        {
            // On later logins, LoginFailCheck records the login time and, after one second, rolls
            // the login, offline-time and final ruin checks.
            StartCoroutine("LoginFailCheck");
        }

        // NexframePopImage sets the Change flags after a ruin. The new start time is stamped here,
        // so the survival and challenge timers measure from this load.
        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ChangePlayLiveTime)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PlayLiveTime = UnbiasedTime.Instance.Now();
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ChangePlayLiveTime = false;
        }

        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ChangeChallangeTime)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ChallangeTime = UnbiasedTime.Instance.Now();
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ChangeChallangeTime = false;
        }

        SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("GameBGM");
        // Evaluated once per scene. If no Gyro event can fire, the per-frame accelerometer filter
        // is skipped for the whole scene.
        m_CheckGyro = CheckGyroUpdate();

        // NPCNoticeInit must run before the NPCNotice coroutine below, because the coroutine reads
        // the order range it sets.
        NPCNoticeInit();

        // AutoSave starts itself again every m_AutoSaveTime seconds until a ruin happens.
        StartCoroutine("AutoSave");

        // After a restart that asked for the fail message, a forced CityFail caption is queued
        // before the rotation starts.
        if (SingletonMonoBehaviour<GameManager>.Instance.ShowFailSimpleMessage)
        {
            SetByforceCaption("CityFail");
        }

        // Achievements that depend on stored state are registered on every start. MakeAchievement
        // ignores ids that are already present, so repeating the registration adds nothing.
        if (!SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Secretary.Equals("Npc01"))
        {
            MakeAchievement("CgkI1fqwjcAOEAIQAw");
        }

        // These revival thresholds are strict. A RevivalCount of 6 is the first value that
        // registers the first one, and 21 registers all four.
        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount > 5)
        {
            MakeAchievement("CgkI1fqwjcAOEAIQCw");
        }

        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount > 10)
        {
            MakeAchievement("CgkI1fqwjcAOEAIQDA");
        }

        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount > 15)
        {
            MakeAchievement("CgkI1fqwjcAOEAIQDQ");
        }

        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount > 20)
        {
            MakeAchievement("CgkI1fqwjcAOEAIQDg");
        }

        // Both coroutines start themselves again when they finish. They are started by name so
        // that StopCoroutine by name and the StopAllCoroutines in RestartGame can end them.
        StartCoroutine("NPCNotice");
        StartCoroutine("TryAcheivementComplete");
        m_AutoPos = SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_AutoTouchEffectPoint.position;
        // A temporary child with local scale one is created and then unparented. Unity keeps an
        // object's world transform when detaching it, so its local scale becomes the effect
        // point's world scale. The object is destroyed at once; only its scale is kept.
        GameObject _emptyObject = new GameObject("emptyObject");
        _emptyObject.transform.parent = SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_AutoTouchEffectPoint;
        _emptyObject.transform.localScale = Vector3.one;
        _emptyObject.transform.parent = null;
        Vector3 _effectPointScale = _emptyObject.transform.localScale;
        DestroyImmediate(_emptyObject);
        // Half of the world scale on x and y gives the jitter range for auto-tap particles, so
        // they stay inside the effect point's area.
        m_AutoPosRange = new Vector3(_effectPointScale.x * 0.5f, _effectPointScale.y * 0.5f, 1f);
        // Passing true turns off the active auto-touch indicator and loads the saved tap progress
        // before the progress bar is drawn.
        SetAutoCondition(true);

        // The AD cover object is kept active exactly when ads are removed, and toggled only when
        // its state differs.
        if (!m_NoAd)
        {
            if (SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_ADCover.activeSelf)
            {
                SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_ADCover.SetActive(false);
            }
        }
        else
        {
            if (!SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_ADCover.activeSelf)
            {
                SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_ADCover.SetActive(true);
            }
        }

        SingletonMonoBehaviour<GameManager>.Instance.OffLoadImage();

        SingletonMonoBehaviour<GameManager>.Instance.UIManager.UpdateMayorBank(false);
    }

    /// <summary>
    /// Works out how many taps earn one free auto-touch: the base condition, minus a fixed cut for
    /// each level above 1, minus a growing extra cut. For example, with base 100, step 5, additive
    /// 1 and level 4, the reduction is 5 × 3 = 15 and the extra is 1 × 1 + 1 × 2 = 3, giving 82
    /// taps.
    /// </summary>
    public void SetAutoCondition(bool start = false)
    {
        int _conditionValue = int.Parse(SingletonMonoBehaviour<TableManager>.Instance.GetBasic("Auto_ItemGetCondition"));
        int _conditionAdditive = int.Parse(SingletonMonoBehaviour<TableManager>.Instance.GetBasic("Auto_ConditionUp_ValueAdditive"));

        int _conditionReduction = 0;
        int _conditionReductionAdditive = 0;
        int _level = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AutoConditionLevel;

        // Level 1 gets no cut. Level 2 gets only the fixed step, because the extra-cut loop needs
        // a level above 2.
        if (_level > 1)
        {
            _conditionReduction = int.Parse(SingletonMonoBehaviour<TableManager>.Instance.GetBasic("Auto_ConditionUp_Value")) * (_level - 1);
            if (_level > 2)
            {
                for (int i = 1; i < (_level - 1); i++)
                {
                    _conditionReductionAdditive += (_conditionAdditive * i);
                }
            }
        }

        m_AutoItemGetCount = _conditionValue - _conditionReduction - _conditionReductionAdditive;

        // Only a start call restores progress from the save; other calls keep the count already
        // held in memory.
        if (start)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.AutoTouchActiveToggle(false);
            m_AutoItemGetCurrCount = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AutoCondition;
        }

        // The progress bar is redrawn only while no auto session runs, because during a session
        // Update shows the remaining time instead. For example, 30 of 82 taps shows about 0.366
        // with 52 taps remaining.
        if (!m_StartAutoTouch)
        {
            long _remain = m_AutoItemGetCount - m_AutoItemGetCurrCount;
            float _condition = ((float)m_AutoItemGetCurrCount / (float)m_AutoItemGetCount);
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.UpdateAutoSave(_condition, _remain);
        }
    }

    /// <summary>
    /// Registers the city-level achievements. The checks are independent, so one call can add
    /// several, and MakeAchievement skips ids that are already stored.
    /// </summary>
    void CheckAchievement()
    {
        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel >= 107)
        {
            MakeAchievement("CgkI1fqwjcAOEAIQBg");
        }

        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel >= 19)
        {
            MakeAchievement("CgkI1fqwjcAOEAIQBA");
        }

        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel >= 116)
        {
            MakeAchievement("CgkI1fqwjcAOEAIQBQ");
        }
    }

    /// <summary>
    /// Adds the id as pending, with the value false, for TryAcheivementComplete to report. An
    /// existing entry is left unchanged, whether it is pending or done.
    /// </summary>
    public void MakeAchievement(string name)
    {
        if (!SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Acheivement.ContainsKey(name))
        {
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Acheivement.Add(name, false);
        }
    }

    /// <summary>
    /// Every 7 seconds it reports at most one pending achievement: the first entry with a false
    /// value, in dictionary enumeration order. It then starts itself again by name. The break
    /// limits it to one call per pass.
    /// </summary>
    IEnumerator TryAcheivementComplete()
    {
        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Acheivement != null)
        {
            if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Acheivement.Count > 0)
            {
                foreach (KeyValuePair<string, bool> pair in SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Acheivement)
                {
                    if (!pair.Value)
                    {
                        Singleton<GooglePlayManager>.Instance.ActiveAchievements(pair.Key);
                        break;
                    }
                }
            }
        }

        yield return new WaitForSeconds(7f);

        StartCoroutine("TryAcheivementComplete");
    }

    public void SetUserName()
    {
        // This label update uses GetUserName, while Start fills the same label with GetName.
        SingletonMonoBehaviour<GameManager>.Instance.UIManager.SetUILabelUserName(Singleton<GooglePlayManager>.Instance.GetUserName());
    }

    #region Caption

    /// <summary>
    /// Loads the notice captions and finds the smallest and largest Order, so the rotation can
    /// start at the smallest and wrap around after the largest. For example, orders 3, 1, 7 and 3
    /// give a minimum of 1 and a maximum of 7.
    /// </summary>
    void NPCNoticeInit()
    {
        m_NPCCaptionList = SingletonMonoBehaviour<TableManager>.Instance.GetNPCCaptionNoticeList();
        for (int i = 0; i < m_NPCCaptionList.Count; i++)
        {
            if (m_NPCCaptionList[i].Order < m_MinNoticeOrder)
            {
                m_MinNoticeOrder = m_NPCCaptionList[i].Order;
            }

            if (m_NPCCaptionList[i].Order > m_MaxNoticeOrder)
            {
                m_MaxNoticeOrder = m_NPCCaptionList[i].Order;
            }
        }

        // Captions that share an Order form one slot in the rotation; one of them is picked at
        // random each time the slot comes up.
        m_CurrNoticeOrder = m_MinNoticeOrder;
    }

    /// <summary>
    /// Queues a caption of the given type to show ahead of the rotation. It restarts NPCNotice so
    /// that any pending 0.5 s wait is dropped and the caption appears on the coming pass. Index 0
    /// is read directly, so the list for the type must not be empty.
    /// </summary>
    void SetByforceCaption(string type)
    {
        m_ByForceCaption = true;

        List<TBNPCCaption> _list = SingletonMonoBehaviour<TableManager>.Instance.GetNPCCaptionListbyType(type);

        int _index = 0;
        // Random.value can return exactly 1.0, which would give an index equal to Count; that case
        // is pulled back to the last element. For example, 4 captions and a value of 0.6 give
        // index 2.
        if (_list.Count > 1)
        {
            _index = (int)(_list.Count * UnityEngine.Random.value);
            if (_index == _list.Count)
            {
                _index--;
            }
        }

        m_ByforceNPCCaption = _list[_index];
        // StopCoroutine by name ends the running NPCNotice chain before a new one starts, so only
        // one chain is ever running.
        StopCoroutine("NPCNotice");
        StartCoroutine("NPCNotice");
    }

    /// <summary>
    /// One pass of the caption loop. While an escapable popup is up, or the NPC animation flag is
    /// on with nothing forced, it waits 0.5 s and restarts. Otherwise it shows the forced caption
    /// if one is queued, or else a random caption of the current order, then moves the order
    /// forward. In both of those cases it restarts immediately.
    /// </summary>
    IEnumerator NPCNotice()
    {
        if(m_AlreadyDie)
        {
            yield return null;
        }

        // GetPopupEscape(true) is the same popup test Update uses to block taps, so captions and
        // taps pause under the same popups.
        if (!SingletonMonoBehaviour<GameManager>.Instance.UIManager.GetPopupEscape(true))
        {
            if (!m_ByForceCaption && !SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_NPCAnimIsOn)
            {
                // Collects every caption with the current order. The order only ever moves to
                // values taken from this list, so with a non-empty list at least one caption
                // matches.
                List<TBNPCCaption> _list = new List<TBNPCCaption>();
                for (int i = 0; i < m_NPCCaptionList.Count; i++)
                {
                    if (m_NPCCaptionList[i].Order == m_CurrNoticeOrder)
                    {
                        _list.Add(m_NPCCaptionList[i]);
                    }
                }

                int _index = 0;
                if (_list.Count > 1)
                {
                    _index = (int)(_list.Count * UnityEngine.Random.value);
                    if (_index == _list.Count)
                    {
                        _index--;
                    }
                }

                TBNPCCaption _value = _list[_index];
                SingletonMonoBehaviour<GameManager>.Instance.UIManager.SimpleMessage(GetNCPCaptionString(_value), _value.NoticeTime, false, _value.Delay);
                
                // Moves to the smallest Order greater than the current one, and wraps to the
                // minimum after the maximum. For example, with orders 1, 3 and 7 the sequence is 1
                // → 3 → 7 → 1.
                if (m_CurrNoticeOrder == m_MaxNoticeOrder)
                {
                    m_CurrNoticeOrder = m_MinNoticeOrder;
                }
                else
                {
                    int _miniValue = int.MaxValue;
                    for (int i = 0; i < m_NPCCaptionList.Count; i++)
                    {
                        if (m_NPCCaptionList[i].Order > m_CurrNoticeOrder && m_NPCCaptionList[i].Order < _miniValue)
                        {
                            _miniValue = m_NPCCaptionList[i].Order;
                        }
                    }

                    m_CurrNoticeOrder = _miniValue;
                }
            
                StartCoroutine("NPCNotice");
            }
            else if (m_ByForceCaption)
            {
                // A forced caption passes true as the third argument where the rotation passes
                // false. Clearing the flag lets the rotation continue on the next pass.
                SingletonMonoBehaviour<GameManager>.Instance.UIManager.SimpleMessage(GetNCPCaptionString(m_ByforceNPCCaption), m_ByforceNPCCaption.NoticeTime, true, m_ByforceNPCCaption.Delay);
                m_ByForceCaption = false;
                StartCoroutine("NPCNotice");
            }
            else
            {
                // Captions are held back while the NPC animation flag is on, checked again every
                // half second.
                yield return new WaitForSeconds(0.5f);
                StartCoroutine("NPCNotice");
            }
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            StartCoroutine("NPCNotice");
        }
    }

    /// <summary>
    /// Picks the caption column for the table's current language code. Any code not listed falls
    /// back to the US text.
    /// </summary>
    string GetNCPCaptionString(TBNPCCaption caption)
    {
        if (SingletonMonoBehaviour<TableManager>.Instance.Language == "KR")
        {
            return caption.KR;
        }
        else if (SingletonMonoBehaviour<TableManager>.Instance.Language == "US")
        {
            return caption.US;
        }
        else if (SingletonMonoBehaviour<TableManager>.Instance.Language == "JP")
        {
            return caption.JP;
        }
        else if (SingletonMonoBehaviour<TableManager>.Instance.Language == "CN")
        {
            return caption.CN;
        }
        else if (SingletonMonoBehaviour<TableManager>.Instance.Language == "TW")
        {
            return caption.TW;
        }
        else if (SingletonMonoBehaviour<TableManager>.Instance.Language == "VN")
        {
            return caption.VN;
        }
        else if (SingletonMonoBehaviour<TableManager>.Instance.Language == "ID")
        {
            return caption.ID;
        }
        else if (SingletonMonoBehaviour<TableManager>.Instance.Language == "TR")
        {
            return caption.TR;
        }
        else
        {
            return caption.US;
        }
    }

    #endregion

    /// <summary>
    /// Records this login time, waits one second, then runs the login-count, offline-time and final
    /// ruin checks in that order. Once one of them sets m_AlreadyDie, the ones after it do nothing.
    /// If no ruin fired, the automatic coupons are redeemed, and pending missions are checked only
    /// when no coupon dialog opened.
    /// </summary>
    IEnumerator LoginFailCheck()
    {
        // The time is added before loginCountCheck reads the list, so the current login counts as
        // the newest entry.
        SingletonMonoBehaviour<GameManager>.Instance.UserInfo.LoginTimeList.Add(UnbiasedTime.Instance.Now());

        yield return new WaitForSeconds(1.0f);

        // A ruin fired here starts NexframePopImage, which resets the city. The mission and coupon
        // step below is skipped in that case.
        loginCountCheck();
        LastConnectionCheck();
        finalCheck();

        // AutoCouponCheck returns true when it showed a reward dialog. That dialog's OK button
        // calls CheckMissionAtLogin itself, so it is not called here as well.
        if (!m_AlreadyDie && !AutoCouponCheck())
        {
            CheckMissionAtLogin();
        }
    }

    /// <summary>
    /// Shows the daily mission popup if requested, then tries the mission types in a fixed order
    /// and stops at the first that completes. It stops because CompleteMission opens a dialog whose
    /// reward step calls back here to try the next mission. The count shop may open only when no
    /// mission completes.
    /// </summary>
    void CheckMissionAtLogin()
    {
        if (m_PopDailyMission)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopMission();
        }

        // The && chain short-circuits, so at most one completion dialog opens per call, and the
        // order of the checks sets which mission is offered first.
        if (!CheckMission("RuinedCount", true) && !CheckCityLevelMission(true) && !CheckMission("ArdorShopBuy", true) && !CheckMission("FestivalCount", true) && !CheckMission("FundingCount", true) && !CheckMission("PrLvCount", true) && !CheckMission("TapCount", true))
        {
            // The count shop opens only when GameManager's ShowCountShop flag is set, which
            // NexframePopImage sets on a ruin, and only while the used count is below
            // CountShop_Limit.
            if (SingletonMonoBehaviour<GameManager>.Instance.ShowCountShop)
            {
                int _countShopLimit = int.Parse(SingletonMonoBehaviour<TableManager>.Instance.GetBasic("CountShop_Limit"));
                if (_countShopLimit > SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CountShopUsedCount)
                {
                    SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopAcountShop();
                }
            }
        }
    }

    /// <summary>
    /// Opens the completion dialog for mission slot idx and binds its OK button to
    /// GetMissionReward(idx, start) through an EventDelegate. The two parameters are filled by
    /// position, so they must match that method's signature: an int first, then a bool.
    /// </summary>
    void CompleteMission(int idx, bool start)
    {
        TBMission _mission = SingletonMonoBehaviour<TableManager>.Instance.GetMission(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionList[idx]);

        EventDelegate ok = new EventDelegate(this, "GetMissionReward");
        EventDelegate.Parameter tempIdx = new EventDelegate.Parameter();
        tempIdx.value = idx;
        tempIdx.expectedType = typeof(int);
        ok.parameters[0] = tempIdx;
        m_MissionCompleteIdx = idx;

        EventDelegate.Parameter tempStart = new EventDelegate.Parameter();
        tempStart.value = start;
        tempStart.expectedType = typeof(bool);
        ok.parameters[1] = tempStart;
        m_MissionCompleteOnStart = start;

        // Sends an analytics event with the mission's ETC text and the current city level. The
        // event name string is sent exactly as written.
        SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("미션완료", _mission.ETC, SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel.ToString(), 1);
        // Arms GetMissionReward so that the reward can be paid once for this dialog.
        m_MissionComplete = true;
        SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage
        (
            string.Empty,
            SingletonMonoBehaviour<TableManager>.Instance.GetCaption("UiMission_01") + SingletonMonoBehaviour<TableManager>.Instance.GetCaption("UiMission_03"),
            "[ffe400]" + SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_" + _mission.Reward) + " " + _mission.RewardValue.ToString() + "[-]",
            SingletonMonoBehaviour<TableManager>.Instance.GetCaption(_mission.Discription),
            "idle",
            ok
        );
    }

    /// <summary>
    /// Pays the reward for mission slot idx when the completion flag is armed. The Auto reward type
    /// is stored under the AutoTouch item code; other types pass their name straight to AddItem.
    /// The slot is marked complete and a save is scheduled. During the login flow, the next pending
    /// mission is then tried.
    /// </summary>
    public void GetMissionReward(int idx, bool start)
    {
        if (m_MissionComplete)
        {
            m_MissionComplete = false;
            TBMission _mission = SingletonMonoBehaviour<TableManager>.Instance.GetMission(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionList[idx]);

            // The mission table names this reward Auto, but the item is added under the code
            // AutoTouch.
            if (_mission.Reward == "Auto")
            {
                SingletonMonoBehaviour<GameManager>.Instance.AddItem("AutoTouch", _mission.RewardValue);
            }
            else
            {
                SingletonMonoBehaviour<GameManager>.Instance.AddItem(_mission.Reward, _mission.RewardValue);
            }

            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionCompleteList[idx] = true;

            SaveDelayed();
            // start is true only for dialogs opened from CheckMissionAtLogin, which keeps chaining
            // missions one dialog at a time.
            if (start)
            {
                CheckMissionAtLogin();
            }
        }
    }

    /// <summary>
    /// Adds one to the progress of every unfinished mission whose Effect matches. MissionList,
    /// MissionCompleteList and MissionEffectList are parallel lists indexed by slot, so they must
    /// stay the same length.
    /// </summary>
    public void UpdateMission(string Effect)
    {
        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionList.Count > 0)
        {
            for (int i = 0; i < SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionList.Count; i++)
            {
                TBMission _mission = SingletonMonoBehaviour<TableManager>.Instance.GetMission(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionList[i]);
                if (_mission.Effect.Equals(Effect) && !SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionCompleteList[i])
                {
                    SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionEffectList[i]++;
                }
            }
        }
    }

    /// <summary>
    /// Completes the first unfinished matching mission whose progress has reached its EffetValue,
    /// and returns true; later matches wait for another call. For example, with an EffetValue of
    /// 100, progress 100 completes the mission and 99 does not.
    /// </summary>
    public bool CheckMission(string Effect, bool start = false)
    {
        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionList.Count > 0)
        {
            for (int i = 0; i < SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionList.Count; i++)
            {
                TBMission _mission = SingletonMonoBehaviour<TableManager>.Instance.GetMission(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionList[i]);
                if (_mission.Effect.Equals(Effect) && !SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionCompleteList[i] && _mission.EffetValue <= SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionEffectList[i])
                {
                    CompleteMission(i, start);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// City-level missions store the current city level as their progress instead of counting
    /// events. Completed slots keep their last value.
    /// </summary>
    void UpdateMissionCityLevel()
    {
        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionList.Count > 0)
        {
            for (int i = 0; i < SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionList.Count; i++)
            {
                TBMission _mission = SingletonMonoBehaviour<TableManager>.Instance.GetMission(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionList[i]);
                if (_mission.Effect.Equals("CityLv") && !SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionCompleteList[i])
                {
                    SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionEffectList[i] = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel;
                }
            }
        }
    }

    /// <summary>
    /// Unlike CheckMission, this requires progress exactly equal to EffetValue. For example, a
    /// level-10 mission completes when its progress reads 10 right after the city reaches level 10.
    /// </summary>
    bool CheckCityLevelMission(bool Start = false)
    {
        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionList.Count > 0)
        {
            for (int i = 0; i < SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionList.Count; i++)
            {
                TBMission _mission = SingletonMonoBehaviour<TableManager>.Instance.GetMission(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionList[i]);
                if (_mission.Effect.Equals("CityLv") && !SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionCompleteList[i] && _mission.EffetValue == SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionEffectList[i])
                {
                    CompleteMission(i, Start);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Flips the continue flag and passes the new value to the UI toggle in the same expression.
    /// </summary>
    void SetAutoContinue()
    {
        SingletonMonoBehaviour<GameManager>.Instance.UIManager.AutoContinueToggle(m_AutoContinued = !m_AutoContinued);
    }

    /// <summary>
    /// Starts one auto-touch session if none is running and a charge is left, and spends one
    /// AutoCount at the start. The session length is the base keep time, plus a fixed step for each
    /// level above 1, plus a growing extra. For example, keep time 10, step 2 and additive 0.5 at
    /// level 3 give 10 + 2 × 2 + 0.5 = 14.5 seconds.
    /// </summary>
    void StartAutoTouch()
    {
        if (!m_StartAutoTouch && SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AutoCount > 0)
        {
            m_StartAutoTouch = true;

            // The values are parsed with InvariantCulture so that decimal points in the table read
            // the same on every device locale.
            float _keepTimeValue = float.Parse(SingletonMonoBehaviour<TableManager>.Instance.GetBasic("Auto_KeepTime"), CultureInfo.InvariantCulture);
            float _keepTimeAdditive = float.Parse(SingletonMonoBehaviour<TableManager>.Instance.GetBasic("Auto_TimeUp_ValueAdditive"), CultureInfo.InvariantCulture);

            float _validTimeResult = 0f;
            float _validTimeResultAdditive = 0f;
            int _level = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AutoTimeLevel;

            if (_level > 1)
            {
                _validTimeResult = float.Parse(SingletonMonoBehaviour<TableManager>.Instance.GetBasic("Auto_TimeUp_Value"), CultureInfo.InvariantCulture) * (_level - 1);
                if (_level > 2)
                {
                    for (int i = 1; i < (_level - 1); i++)
                    {
                        _validTimeResultAdditive += (_keepTimeAdditive * i);
                    }
                }
            }

            m_FullAutoTime = _keepTimeValue + _validTimeResult + _validTimeResultAdditive;

            m_CurrentAutoTime = m_FullAutoTime;

            // Seconds per automatic tap. For example, 5 clicks per second gives 0.2. The
            // accumulator starts at zero, so the first tap waits one full interval.
            m_AutoTimeUnit = 1f / float.Parse(SingletonMonoBehaviour<TableManager>.Instance.GetBasic("Auto_ClickPerSecond"), CultureInfo.InvariantCulture);
            m_AutoTimeUnitCurr = 0f;
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AutoCount--;
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.UpdateAutoLabel();
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.AutoTouchActiveToggle(true);
        }
    }

    /// <summary>
    /// Turns earned gold into population and EXP, one point of each per CostCondition gold, and
    /// carries the rest. For example, with CostCondition 50, a carry of 30 and a value of 80, the
    /// total is 110, both rise by 2 and 10 is carried. With CostCondition 0 or value 0, the gold is
    /// only added to the carry.
    /// </summary>
    void PopulationUpdate(long value)
    {
        m_AdditivePoint += value;

        if (m_tbUserCityLevel.CostCondition != 0 && value != 0)
        {
            long _value = m_tbUserCityLevel.CostCondition;
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Population += (m_AdditivePoint / _value);
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EXP += (m_AdditivePoint / _value);
            m_AdditivePoint = (m_AdditivePoint) % _value;
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.UILabelUpdateEXP(m_tbUserCityLevel.Exp);
        }
    }

    /// <summary>
    /// Per-frame loop. It stops completely while networking or after a ruin, and only the Escape
    /// check runs while the first-game tip is up. Otherwise it runs, in order: shake detection,
    /// either auto-tap or manual tap handling, the time-reward timer, the festival timer and the
    /// tax payout.
    /// </summary>
    void Update()
    {
        if (!m_Netwoking && !m_AlreadyDie)
        {
            bool _keyDown = Input.GetKeyDown(KeyCode.Escape);
            bool _popEscape = SingletonMonoBehaviour<GameManager>.Instance.UIManager.GetPopupEscape(true);

            // Escape opens the quit popup only when GetPopupEscape() reports no popup to close.
            // The same key press is then excluded from the tap handling below.
            if (_keyDown && !SingletonMonoBehaviour<GameManager>.Instance.UIManager.GetPopupEscape())
            {
                SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopQuit();
            }

            if (!m_OnFirstGameTip)
            {
                // Shakes are sampled only when no escapable popup is up and a Gyro event is live.
                // Each frame above the threshold adds one timestamp, so a long shake adds several.
                if (!_popEscape && m_CheckGyro)
                {
                    m_Acceleration = Input.acceleration;
                    m_LowPassValue = Vector3.Lerp(m_LowPassValue, m_Acceleration, m_LowPassFilterFactor);
                    m_DeltaAcceleration = m_Acceleration - m_LowPassValue;

                    if (m_DeltaAcceleration.sqrMagnitude >= m_ShakeDetectionThreshold)
                    {
                        m_GyroTimeList.Add(UnbiasedTime.Instance.Now());
                        GyroCheck();
                    }
                }

                if (m_StartAutoTouch)
                {
                    // At most one automatic tap fires per frame. Once the accumulator passes the
                    // interval, the modulo keeps only the leftover fraction; for example, an
                    // interval of 0.2 and an accumulator of 0.23 leave 0.03.
                    if (m_AutoTimeUnitCurr > m_AutoTimeUnit)
                    {
                        m_AutoTimeUnitCurr = m_AutoTimeUnitCurr % m_AutoTimeUnit;

                        // The tap value is the vehicle tap gold plus the tap boost, which is
                        // added. The festival boost's result then replaces the value.
                        long _value = SingletonMonoBehaviour<GameManager>.Instance.VehicleManager.GetTapGold();
						_value += SingletonMonoBehaviour<GameManager>.Instance.GetTapBoost(_value);
                        _value = SingletonMonoBehaviour<GameManager>.Instance.GetFestivalBoost(_value);

                        // The particle prefab is chosen by value band: 0 keeps Touch_Coin_0, 1–99
                        // uses _100, 100–299 uses _300, and so on up to 4000 and above, which uses
                        // _5000. For example, 250 picks Touch_Coin_300. The sound plays for any
                        // positive value.
                        string _particleName = "Touch_Coin_0";
                        if (_value > 0)
                        {
                            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("Touch");
                        }
                        if (_value > 0 && _value < 100)
                        {
                            _particleName = "Touch_Coin_100";
                        }
                        else if (_value >= 100 && _value < 300)
                        {
                            _particleName = "Touch_Coin_300";
                        }
                        else if (_value >= 300 && _value < 500)
                        {
                            _particleName = "Touch_Coin_500";
                        }
                        else if (_value >= 500 && _value < 700)
                        {
                            _particleName = "Touch_Coin_700";
                        }
                        else if (_value >= 700 && _value < 1000)
                        {
                            _particleName = "Touch_Coin_1000";
                        }
                        else if (_value >= 1000 && _value < 1500)
                        {
                            _particleName = "Touch_Coin_1500";
                        }
                        else if (_value >= 1500 && _value < 2000)
                        {
                            _particleName = "Touch_Coin_2000";
                        }
                        else if (_value >= 2000 && _value < 3000)
                        {
                            _particleName = "Touch_Coin_3000";
                        }
                        else if (_value >= 3000 && _value < 4000)
                        {
                            _particleName = "Touch_Coin_4000";
                        }
                        else if (_value >= 4000)
                        {
                            _particleName = "Touch_Coin_5000";
                        }

                        // The particle is spawned under m_ParticleParent with its scale reset to
                        // one, then placed at a random point in the auto-touch area. Init receives
                        // the pool name, a 1.5 s time and the parent.
                        DespawnReservation _particle = SingletonMonoBehaviour<SpawnManager>.Instance.Spawn("Particles", _particleName, DirectoryPath.Prefabs_Particle, m_ParticleParent).GetComponent<DespawnReservation>();
                        _particle.transform.localScale = Vector3.one;

                        _particle.transform.position = new Vector3(
                            m_AutoPos.x + UnityEngine.Random.Range(-m_AutoPosRange.x, m_AutoPosRange.x),
                            m_AutoPos.y + UnityEngine.Random.Range(-m_AutoPosRange.y, m_AutoPosRange.y),
                            m_AutoPos.z);

                        _particle.Init("Particles", 1.5f, m_ParticleParent);

                        // Automatic taps pay gold and population like manual taps, but they do not
                        // count toward the free-charge progress or the tap missions.
                        SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalGold += _value;

                        SingletonMonoBehaviour<GameManager>.Instance.UIManager.TotalGoldLabelUpdate();

                        SingletonMonoBehaviour<GameManager>.Instance.UIManager.CoinLabelUp(_value);
                        PopulationUpdate(_value);

                        // While a session runs, the auto bar shows the time left out of the full
                        // session time.
                        SingletonMonoBehaviour<GameManager>.Instance.UIManager.UpdateAutoUse(m_FullAutoTime, m_CurrentAutoTime);
                    }
                    else
                    {
                        m_AutoTimeUnitCurr += Time.deltaTime;
                    }

                    // The session ends when less than one frame's time remains. The labels reset
                    // and the tap progress bar comes back. If continuing is on and charges are
                    // left, the next session starts before the save is scheduled.
                    if (0f > m_CurrentAutoTime - Time.deltaTime)
                    {
                        SingletonMonoBehaviour<GameManager>.Instance.UIManager.UpdateAutoLabel();
                        SingletonMonoBehaviour<GameManager>.Instance.UIManager.AutoTouchActiveToggle(false);

                        float _condition = ((float)m_AutoItemGetCurrCount / (float)m_AutoItemGetCount);
                        long _remain = m_AutoItemGetCount - m_AutoItemGetCurrCount;
                        SingletonMonoBehaviour<GameManager>.Instance.UIManager.UpdateAutoSave(_condition, _remain);

                        m_StartAutoTouch = false;
                        m_CurrentAutoTime = 0f;
                        if (m_AutoContinued && SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AutoCount > 0)
                        {
                            SingletonMonoBehaviour<GameManager>.Instance.UIManager.AutoLabelAnim();
                            StartAutoTouch();
                        }
                        SaveDelayed();
                    }
                    else
                    {
                        m_CurrentAutoTime -= Time.deltaTime;
                    }
                }
                else if (!_keyDown && Input.anyKeyDown && !_popEscape)
                {
                    // Manual taps: any new press this frame other than Escape, with no escapable
                    // popup up. In the editor the mouse position is used; on a device the first
                    // touch in the Began phase is used, or touch 0 if none began.
                    int touchCount = Input.touchCount;
                    if (touchCount > 0 || Application.isEditor)
                    {
                        if (Application.isEditor)
                        {
                            m_Ray = m_UICamera.ScreenPointToRay(Input.mousePosition);
                        }
                        else
                        {
                            int _index = 0;
                            for (int i = 0; i < touchCount; i++)
                            {
                                if (Input.GetTouch(i).phase == TouchPhase.Began)
                                {
                                    _index = i;
                                    break;
                                }
                            }

                            m_Ray = m_UICamera.ScreenPointToRay(Input.touches[_index].position);
                        }

                        // The ray reaches up to 50 units against the two tap layers. Only a hit on
                        // an object named TapBox pays; a hit on anything else, such as a TapBlock
                        // collider in front, pays nothing.
                        if (Physics.Raycast(m_Ray, out m_RayHit, 50, m_TapboxLayerMask) && m_RayHit.transform.name.Equals("TapBox"))
                        {
                            // The value uses the same calculation and particle bands as an
                            // automatic tap.
                            long _value = SingletonMonoBehaviour<GameManager>.Instance.VehicleManager.GetTapGold();
                            _value += SingletonMonoBehaviour<GameManager>.Instance.GetTapBoost(_value);
                            _value = SingletonMonoBehaviour<GameManager>.Instance.GetFestivalBoost(_value);

                            string _particleName = "Touch_Coin_0";
                            if (_value > 0)
                            {
                                SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("Touch");
                            }
                            if (_value > 0 && _value < 100)
                            {
                                _particleName = "Touch_Coin_100";
                            }
                            else if (_value >= 100 && _value < 300)
                            {
                                _particleName = "Touch_Coin_300";
                            }
                            else if (_value >= 300 && _value < 500)
                            {
                                _particleName = "Touch_Coin_500";
                            }
                            else if (_value >= 500 && _value < 700)
                            {
                                _particleName = "Touch_Coin_700";
                            }
                            else if (_value >= 700 && _value < 1000)
                            {
                                _particleName = "Touch_Coin_1000";
                            }
                            else if (_value >= 1000 && _value < 1500)
                            {
                                _particleName = "Touch_Coin_1500";
                            }
                            else if (_value >= 1500 && _value < 2000)
                            {
                                _particleName = "Touch_Coin_2000";
                            }
                            else if (_value >= 2000 && _value < 3000)
                            {
                                _particleName = "Touch_Coin_3000";
                            }
                            else if (_value >= 3000 && _value < 4000)
                            {
                                _particleName = "Touch_Coin_4000";
                            }
                            else if (_value >= 4000)
                            {
                                _particleName = "Touch_Coin_5000";
                            }

                            DespawnReservation _particle = SingletonMonoBehaviour<SpawnManager>.Instance.Spawn("Particles", _particleName, DirectoryPath.Prefabs_Particle, m_ParticleParent).GetComponent<DespawnReservation>();
                            _particle.transform.localScale = Vector3.one;
                            // Manual tap particles appear at the hit point rather than inside the
                            // auto-touch area.
                            _particle.transform.position = m_RayHit.point;
                            _particle.Init("Particles", 1.5f, m_ParticleParent);

                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalGold += _value;

                            SingletonMonoBehaviour<GameManager>.Instance.UIManager.TotalGoldLabelUpdate();

                            SingletonMonoBehaviour<GameManager>.Instance.UIManager.CoinLabelUp(_value);
                            PopulationUpdate(_value);

							if (!m_StartAutoTouch)
							{
								m_AutoItemGetCurrCount++;
								// Each paid manual tap counts toward a free auto charge. On
								// reaching the count, the count is subtracted so that any excess
								// carries over. For example, with a count of 82, progress goes 81
								// → 82 → 0 and AutoCount rises by one.
								if (m_AutoItemGetCurrCount >= m_AutoItemGetCount)
								{
									m_AutoItemGetCurrCount -= m_AutoItemGetCount;
									SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AutoCount++;
									SingletonMonoBehaviour<GameManager>.Instance.UIManager.UpdateAutoLabel();
								}

								float _condition = ((float)m_AutoItemGetCurrCount / (float)m_AutoItemGetCount);
								long _remain = m_AutoItemGetCount - m_AutoItemGetCurrCount;
								SingletonMonoBehaviour<GameManager>.Instance.UIManager.UpdateAutoSave(_condition, _remain);

								// Tap missions advance and are checked on every paid manual tap.
								UpdateMission("TapCount");
								CheckMission("TapCount");
							}
                        }
                    }
                }

                // Time-reward progress. The label shows the boosted gold scaled by the elapsed
                // fraction; for example, 1000 boosted gold at 40% shows 400.
                if (m_StartTimeEvent)
                {
                    float _percent = m_CurrTimeEventTime / m_TargetTimeEventTime;
                    SingletonMonoBehaviour<GameManager>.Instance.UIManager.SetTimeEvent(_percent);

                    long _feverGold = (long)((m_TimeEventTargetGold + SingletonMonoBehaviour<GameManager>.Instance.GetTimeResultBoost(m_TimeEventTargetGold)) * _percent);
                    SingletonMonoBehaviour<GameManager>.Instance.UIManager.TimeresultCoinLabelUp(_feverGold);

                    // When the next frame would pass the target, the full boosted amount is added
                    // to TotalGold, the event sound stops, funding missions advance and a save is
                    // scheduled.
                    if (m_TargetTimeEventTime < m_CurrTimeEventTime + Time.deltaTime)
                    {
                        SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalGold += m_TimeEventTargetGold + SingletonMonoBehaviour<GameManager>.Instance.GetTimeResultBoost(m_TimeEventTargetGold);
                        SingletonMonoBehaviour<GameManager>.Instance.UIManager.TimeresultCoinLabelUp(m_TimeEventTargetGold + SingletonMonoBehaviour<GameManager>.Instance.GetTimeResultBoost(m_TimeEventTargetGold), true);

                        SingletonMonoBehaviour<SoundManager>.Instance.Stop(m_InTimeAudio);
                        SingletonMonoBehaviour<GameManager>.Instance.UIManager.TotalGoldLabelUpdate();
						
                        m_StartTimeEvent = false;
                        SingletonMonoBehaviour<GameManager>.Instance.UIManager.SetTimeEvent(1f, true);
                        m_CurrTimeEventTime = 0f;
                        UpdateMission("FundingCount");
                        CheckMission("FundingCount");
                        SaveDelayed();
                    }
                    else
                    {
                        m_CurrTimeEventTime += Time.deltaTime;
                    }
                }

                // Festival run. The progress bar shows elapsed time as a fraction of the rolled
                // duration.
                if (m_StartFestivalEvent)
                {
                    float _percent = m_CurrentFestivalTime / m_TargetFestivalTime;
                    SingletonMonoBehaviour<GameManager>.Instance.UIManager.SetFestivalEvent(_percent);

                    // When time is up, the music returns to GameBGM unless a popup is up, the
                    // level-up banner is hidden, the boost ratio goes back to 1 and FestivalCount
                    // rises.
                    if (m_TargetFestivalTime < m_CurrentFestivalTime + Time.deltaTime)
                    {
                        if (!_popEscape)
                        {
                            SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("GameBGM");
                        }

                        if (SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_FestivalLevelUp.activeSelf)
                        {
                            SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_FestivalLevelUp.SetActive(false);
                        }
                        SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.FestivalRatio = 1;
                        m_StartFestivalEvent = false;
                        SingletonMonoBehaviour<GameManager>.Instance.UIManager.SetFestivalEvent(1f, true);
                        m_CurrentFestivalTime = 0f;
                        SingletonMonoBehaviour<GameManager>.Instance.UserInfo.FestivalCount++;

                        // The thresholds use >=, so a count past several thresholds registers all
                        // of them; MakeAchievement skips ids already stored.
                        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.FestivalCount >= 10)
                        {
                            MakeAchievement("CgkI1fqwjcAOEAIQDw");
                        }

                        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.FestivalCount >= 50)
                        {
                            MakeAchievement("CgkI1fqwjcAOEAIQEA");
                        }

                        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.FestivalCount >= 100)
                        {
                            MakeAchievement("CgkI1fqwjcAOEAIQEQ");
                        }

                        UpdateMission("FestivalCount");

                        // festivalCountCheck may fire a ruin on this count. The mission check is
                        // skipped when it does, or when m_dieCheck is set.
                        if (!festivalCountCheck())
                        {
                            CheckMission("FestivalCount");
                        }
                        SingletonMonoBehaviour<GameManager>.Instance.UIManager.UpdateFestivalCount();
                        SaveDelayed();
                    }
                    else
                    {
                        m_CurrentFestivalTime += Time.deltaTime;
                    }
                }
			
				// Tax payout. The timer runs only while tax is pending and restarts from full
				// after each payout.
				if (m_TaxCoin > 0)
				{
					// While time remains, only the pending-tax label is refreshed.
					if (m_CurrTaxCoinUpdateTime - Time.deltaTime > 0)
					{
						m_CurrTaxCoinUpdateTime -= Time.deltaTime;
						SingletonMonoBehaviour<GameManager>.Instance.UIManager.TaxCoinLabelUp(m_TaxCoin);
					}
					else
					{
                        // Once the timer would reach zero, all pending tax moves into TotalGold
                        // and also feeds population through PopulationUpdate.
                        SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalGold += m_TaxCoin;
                        SingletonMonoBehaviour<GameManager>.Instance.UIManager.TotalGoldLabelUpdate();
						
						SingletonMonoBehaviour<GameManager>.Instance.UIManager.TaxCoinLabelUp(m_TaxCoin, true);
						PopulationUpdate(m_TaxCoin);
						m_TaxCoin = 0;
						
						m_CurrTaxCoinUpdateTime = m_TaxCoinUpdateTime;
					}
				}
				else
				{
					// With no tax pending the timer does not move; it stays full from the last
					// payout or from Awake.
					SingletonMonoBehaviour<GameManager>.Instance.UIManager.TaxCoinLabelUp(m_TaxCoin);
				}
            }
        }
    }

    /// <summary>
    /// Starts the time-reward countdown unless one is already running. The duration and base gold
    /// are copied from the cached time-result row, so an upgrade during the event does not change
    /// the running event.
    /// </summary>
    public void StartTimeEvent()
    {
        if (!m_StartTimeEvent)
        {
            m_InTimeAudio = SingletonMonoBehaviour<SoundManager>.Instance.FindAudioSource("InStockEvent");
            SingletonMonoBehaviour<SoundManager>.Instance.Play(m_InTimeAudio);

            m_TargetTimeEventTime = m_tbUserTimeResult.Time;
            m_TimeEventTargetGold = m_tbUserTimeResult.Result;
            m_StartTimeEvent = true;
        }
    }

    /// <summary>
    /// Spends one festival point to start a festival, adds one festival EXP, and levels up when the
    /// row's Exp is reached and a higher row exists. With zero points the festival popup opens
    /// instead, even while a festival runs; with points left, a running festival ignores the call.
    /// </summary>
    public void TryFestivalEvent()
    {
        if (!m_StartFestivalEvent && SingletonMonoBehaviour<GameManager>.Instance.UserInfo.FestivalPoint > 0)
        {
            m_StartFestivalEvent = true;
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.FestivalPoint--;
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.FestivalEXP++;

            // On a level-up the surplus EXP carries over. For example, a row Exp of 5 with
            // FestivalEXP reaching 5 levels up and leaves 0. At the last row, EXP keeps growing
            // without a level-up.
            if (m_tbFestivalLevel != null && m_tbFestivalLevel.Exp <= SingletonMonoBehaviour<GameManager>.Instance.UserInfo.FestivalEXP && m_tbFestivalLevel.Idx < SingletonMonoBehaviour<TableManager>.Instance.GetMaxFestivalLevel().Idx)
            {
                SingletonMonoBehaviour<GameManager>.Instance.UserInfo.FestivalEXP -= m_tbFestivalLevel.Exp;
                SingletonMonoBehaviour<GameManager>.Instance.UserInfo.FestivalLevel++;
                m_tbFestivalLevel = SingletonMonoBehaviour<TableManager>.Instance.GetFestivalLevel(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.FestivalLevel);

                SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_FestivalLevelUp.SetActive(true);
                SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("페스티벌레업", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.FestivalLevel.ToString(), SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount.ToString(), 1);
            }

            SingletonMonoBehaviour<GameManager>.Instance.UIManager.UpdateFestivalLevel();
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.UpdateFestivalCount();

            // The boost ratio and duration are rolled between the min and max of the row, which is
            // the new row if a level-up just happened.
            SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.FestivalRatio = MUtil.RandomInt(m_tbFestivalLevel.RatioMin, m_tbFestivalLevel.RatioMax);
            m_TargetFestivalTime = MUtil.RandomInt((int)m_tbFestivalLevel.TimeMin, (int)m_tbFestivalLevel.TimeMax);

            SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("FestivalBGM");
        }
        else if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.FestivalPoint == 0)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopFestival();
        }
    }

    /// <summary>
    /// Plays a rewarded video, preferring the Unity Ads rewardedVideo placement and falling back to
    /// Vungle. If neither has an ad ready, a limit message is shown. Calls while an ad is playing
    /// are ignored.
    /// </summary>
    public void OnShowAds()
    {
        if (!m_IsOnAd)
        {
            if (Advertisement.IsReady("rewardedVideo"))
            {
                UnityAds();
            }
            else if (Vungle.isAdvertAvailable())
            {
                VungleAds();
            }
            else
            {
                SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_AdViewLimit"));
            }
        }
    }

    #endregion

    #region Upgrade

    /// <summary>
    /// Applies a city level-up: spends the row's Exp and discounted cost, moves to the next row,
    /// queues the new building and updates the city boosts and labels. It then handles the one-time
    /// review prompt, achievements and analytics markers, schedules a save and refreshes the
    /// vehicle lanes. For example, a Cost of 1000 with a discount of 200 charges 800.
    /// </summary>
    void CityLevelUp()
    {
        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EXP - m_tbUserCityLevel.Exp >= 0
            && (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalGold) - (m_tbUserCityLevel.Cost - SingletonMonoBehaviour<GameManager>.Instance.GetCityUpDiscount(m_tbUserCityLevel.Cost)) >= 0
            && SingletonMonoBehaviour<TableManager>.Instance.GetCityLevel(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel + 1) != null)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EXP = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EXP - m_tbUserCityLevel.Exp;
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalGold -= (m_tbUserCityLevel.Cost - SingletonMonoBehaviour<GameManager>.Instance.GetCityUpDiscount(m_tbUserCityLevel.Cost));
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.TotalGoldLabelUpdate();

            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel++;
            // The row is fetched again after the increment, so m_tbUserCityLevel now holds the
            // next level's Exp and Cost.
            m_tbUserCityLevel = SingletonMonoBehaviour<TableManager>.Instance.GetCityLevel(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel);

            // The building is only queued here; BuildingUp raises queued buildings when it runs,
            // and SetCamera calls it.
            m_BuildReservationList.Add(m_tbUserCityLevel.Building);

            SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.CityLevelTapBoost = m_tbUserCityLevel.TapBooster;
            SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.CityLevelTaxBoost = m_tbUserCityLevel.TaxBooster;

            SingletonMonoBehaviour<GameManager>.Instance.UIManager.SetUILabeCityLevel(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel);
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.UILabelUpdateEXP(m_tbUserCityLevel.Exp);

            // The ReviewEvent flag makes the prompt a one-time event, even if the city is rebuilt
            // to this level after a ruin.
            if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel == m_ReviewLevel && !SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ReviewEvent)
            {
                SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ReviewEvent = true;
                ReviePopup();
            }

            // The thresholds use >=, so reaching a level past several thresholds registers all of
            // them.
            if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel >= 50)
            {
                MakeAchievement("CgkI1fqwjcAOEAIQBw");
            }

            if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel >= 100)
            {
                MakeAchievement("CgkI1fqwjcAOEAIQCA");
            }

            if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel >= 150)
            {
                MakeAchievement("CgkI1fqwjcAOEAIQCQ");
            }

            if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel >= 170)
            {
                MakeAchievement("CgkI1fqwjcAOEAIQCg");
            }

            // From level 45, a new best level sends the elapsed challenge time. For example, 26
            // hours 5 minutes is formatted as "26 : 5"; minutes are not zero-padded.
            if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel >= 45)
            {
                if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.LastMAXCityLevel < SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel)
                {
                    SingletonMonoBehaviour<GameManager>.Instance.UserInfo.LastMAXCityLevel = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel;
                    TimeSpan challangerTimeSpan = UnbiasedTime.Instance.Now() - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ChallangeTime;
                    string challangerTime = ((int)challangerTimeSpan.TotalHours).ToString() + " : " + challangerTimeSpan.Minutes.ToString();
                    SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("도시레벨갱신", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel.ToString(), challangerTime);
                }
            }

            // Each milestone is sent only once per save, because its marker is stored in
            // AnayticsEvent after sending. Since the checks use >=, a jump past several milestones
            // sends each one not yet sent.
            if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel >= 2)
            {
                if (!SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AnayticsEvent.Contains("도시레벨2"))
                {
                    SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("유저이탈체크", "도시레벨2");
                    SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AnayticsEvent.Add("도시레벨2");
                }
            }

            if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel >= 5)
            {
                if (!SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AnayticsEvent.Contains("도시레벨5"))
                {
                    SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("유저이탈체크", "도시레벨5");
                    SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AnayticsEvent.Add("도시레벨5");
                }
            }

            if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel >= 10)
            {
                if (!SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AnayticsEvent.Contains("도시레벨10"))
                {
                    SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("유저이탈체크", "도시레벨10");
                    SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AnayticsEvent.Add("도시레벨10");
                }
            }

            if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel >= 20)
            {
                if (!SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AnayticsEvent.Contains("도시레벨20"))
                {
                    SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("유저이탈체크", "도시레벨20");
                    SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AnayticsEvent.Add("도시레벨20");
                }
            }

            if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel >= 30)
            {
                if (!SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AnayticsEvent.Contains("도시레벨30"))
                {
                    SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("유저이탈체크", "도시레벨30");
                    SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AnayticsEvent.Add("도시레벨30");
                }
            }

            if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel >= 40)
            {
                if (!SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AnayticsEvent.Contains("도시레벨40"))
                {
                    SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("유저이탈체크", "도시레벨40");
                    SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AnayticsEvent.Add("도시레벨40");
                }
            }

            SaveDelayed();

            // Vehicle lanes are rebuilt from the new row.
            SingletonMonoBehaviour<GameManager>.Instance.VehicleManager.RefreshLanePoint(m_tbUserCityLevel);
        }
    }

    /// <summary>
    /// Spends the discounted PR cost, grants the row's CityExp toward the city level, advances PR,
    /// fetches the new row and schedules a save. The EXP label is redrawn against the city row's
    /// Exp, because that is the bar the granted EXP fills.
    /// </summary>
    void PRLevelUp()
    {
        if ((SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalGold) - (m_tbUserPRLevel.Cost - SingletonMonoBehaviour<GameManager>.Instance.GetPRUpDiscount(m_tbUserPRLevel.Cost)) >= 0
            && SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel - m_tbUserPRLevel.CityLevel >= 0
            && SingletonMonoBehaviour<TableManager>.Instance.GetPRLevel(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PRLevel + 1) != null)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalGold -= (m_tbUserPRLevel.Cost - SingletonMonoBehaviour<GameManager>.Instance.GetPRUpDiscount(m_tbUserPRLevel.Cost));
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.TotalGoldLabelUpdate();

            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EXP += m_tbUserPRLevel.CityExp;

            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PRLevel++;
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.UILabelUpdateEXP(m_tbUserCityLevel.Exp);
            m_tbUserPRLevel = SingletonMonoBehaviour<TableManager>.Instance.GetPRLevel(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PRLevel);
            SaveDelayed();
        }
    }

    /// <summary>
    /// Pushes the lane counts of the current city row to the vehicle manager and points the camera
    /// at the row's camera target. When SetTarget returns true, it updates the move points and
    /// either snaps the camera (setPos) or moves it. Queued buildings are then raised with the same
    /// setPos flag.
    /// </summary>
    public void SetCamera(bool setPos = false)
    {
        SingletonMonoBehaviour<GameManager>.Instance.VehicleManager.m_CarLaneNumber = m_tbUserCityLevel.Car;
        SingletonMonoBehaviour<GameManager>.Instance.VehicleManager.m_TrainLaneNumber = m_tbUserCityLevel.Train;
        SingletonMonoBehaviour<GameManager>.Instance.VehicleManager.m_ShipLaneNumber = m_tbUserCityLevel.Ship;
        SingletonMonoBehaviour<GameManager>.Instance.VehicleManager.m_HelicopterLaneNumber = m_tbUserCityLevel.Helicopter;
        SingletonMonoBehaviour<GameManager>.Instance.VehicleManager.m_LightPlaneLaneNumber = m_tbUserCityLevel.LightPlane;
        SingletonMonoBehaviour<GameManager>.Instance.VehicleManager.m_PlaneLaneNumber = m_tbUserCityLevel.Plane;

        if (SingletonMonoBehaviour<GameManager>.Instance.CameraController.SetTarget(m_tbUserCityLevel.Camera))
        {
            SingletonMonoBehaviour<GameManager>.Instance.VehicleManager.SetMovePointNumber(m_tbUserCityLevel.Camera);

            if(setPos)
            {
                SingletonMonoBehaviour<GameManager>.Instance.CameraController.SetCameraPos();
            }
            else
            {
                SingletonMonoBehaviour<GameManager>.Instance.CameraController.MoveCameraPos();
            }
        }    

        BuildingUp(setPos);
    }

    /// <summary>
    /// Applies the same three tests as TryCityLevelUp without changing anything.
    /// </summary>
    public bool GetPossibleCityUpgrade()
    {
        return SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EXP - m_tbUserCityLevel.Exp >= 0
            && (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalGold) - (m_tbUserCityLevel.Cost - SingletonMonoBehaviour<GameManager>.Instance.GetCityUpDiscount(m_tbUserCityLevel.Cost)) >= 0
            && SingletonMonoBehaviour<TableManager>.Instance.GetCityLevel(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel + 1, true) != null;
    }

    /// <summary>
    /// City upgrade triggered by the player. On success it levels up, sets city-level mission
    /// progress, grants Ardor, plays feedback, queues a forced caption and rolls the ruin checks.
    /// Otherwise it shows the first failing reason, in the order EXP, gold, maximum level.
    /// </summary>
    void TryCityLevelUp()
    {
        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EXP - m_tbUserCityLevel.Exp >= 0
            && (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalGold) - (m_tbUserCityLevel.Cost - SingletonMonoBehaviour<GameManager>.Instance.GetCityUpDiscount(m_tbUserCityLevel.Cost)) >= 0
            && SingletonMonoBehaviour<TableManager>.Instance.GetCityLevel(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel + 1, true) != null)
        {
            // CityLevelUp repeats the same tests before changing anything.
            CityLevelUp();
            UpdateMissionCityLevel();

            // Each owned Ardor bonus flag rolls its own table percentage for one extra point. For
            // example, a percentage of 20 gives weights 80 and 20, and a result of 1 is the bonus,
            // so the two flags together can add up to 2.
            long _bonusArdor = 0;
            if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ArdorAdditive)
            {
                float[] _percent = new float[2];
                float _ardorPercent = int.Parse(SingletonMonoBehaviour<TableManager>.Instance.GetBasic("Ardor_Acquirement_Percent"));
                _percent[0] = 100f - _ardorPercent;
                _percent[1] = _ardorPercent;

                int _answerIndex = MUtil.Choose(_percent);

                if (_answerIndex == 1)
                {
                    _bonusArdor++;
                }
            }

            if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ArdorAdditive2)
            {
                float[] _percent = new float[2];
                float _ardorPercent = int.Parse(SingletonMonoBehaviour<TableManager>.Instance.GetBasic("Ardor_Acquirement_Percent2"));
                _percent[0] = 100f - _ardorPercent;
                _percent[1] = _ardorPercent;

                int _answerIndex = MUtil.Choose(_percent);

                if (_answerIndex == 1)
                {
                    _bonusArdor++;
                }
            }

            // The base Ardor for the new level comes from Global.GetLevelUpAddArdorCount, and the
            // bonus points are added before it is credited.
            long _ardorCount = Global.GetLevelUpAddArdorCount(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel);
            _ardorCount += _bonusArdor; 
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint += _ardorCount;
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.AdditiveArdorPoint(_ardorCount);

            CheckAchievement();
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("UpgradeComplete");
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_UIUpgrade.Popup(true);

            // SetByforceCaption raises the same flag itself, picks a CityLv caption and restarts
            // the notice loop.
            m_ByForceCaption = true;
            SetByforceCaption("CityLv");

            // finalCheck runs first, and UpgradeFailCheck runs only if it did not fire. The
            // city-level mission is checked only when neither ruined the city, since a ruin resets
            // the level.
            if (!finalCheck() && !UpgradeFailCheck())
            {
                CheckCityLevelMission();
            }
        }
        else if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EXP - m_tbUserCityLevel.Exp < 0)
        {
            // The failure messages follow the order of the success test, so only the first unmet
            // requirement is reported.
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Short_EXP"));
        }
        else if ((SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalGold) - (m_tbUserCityLevel.Cost - SingletonMonoBehaviour<GameManager>.Instance.GetCityUpDiscount(m_tbUserCityLevel.Cost)) < 0)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Short_Gold"));
        }
        else if (SingletonMonoBehaviour<TableManager>.Instance.GetCityLevel(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel + 1, true) == null)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Level_Max"));
        }
    }

    /// <summary>
    /// Applies the same three tests as TryPRLevelUp without changing anything.
    /// </summary>
    public bool GetPossiblePRUpgrade()
    {
        return (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalGold) - (m_tbUserPRLevel.Cost - SingletonMonoBehaviour<GameManager>.Instance.GetPRUpDiscount(m_tbUserPRLevel.Cost)) >= 0
            && SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel - m_tbUserPRLevel.CityLevel >= 0
            && SingletonMonoBehaviour<TableManager>.Instance.GetPRLevel(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PRLevel + 1, true) != null;
    }

    /// <summary>
    /// PR upgrade triggered by the player, following the same pattern as the city upgrade. PR count
    /// missions advance even when the ruin roll fires, but they are checked only when it did not.
    /// </summary>
    void TryPRLevelUp()
    {
        if ((SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalGold) - (m_tbUserPRLevel.Cost - SingletonMonoBehaviour<GameManager>.Instance.GetPRUpDiscount(m_tbUserPRLevel.Cost)) >= 0
            && SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel - m_tbUserPRLevel.CityLevel >= 0
            && SingletonMonoBehaviour<TableManager>.Instance.GetPRLevel(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PRLevel + 1, true) != null)
        {
            PRLevelUp();
            CheckAchievement();

            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("UpgradeComplete");
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_UIUpgrade.Popup(true);
            SetByforceCaption("PrLv");
            UpdateMission("PrLvCount");
            bool _fail = UpgradeFailCheck();
            if (!_fail)
            {
                CheckMission("PrLvCount");
            }
        }
        else if ((SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalGold) - (m_tbUserPRLevel.Cost - SingletonMonoBehaviour<GameManager>.Instance.GetPRUpDiscount(m_tbUserPRLevel.Cost)) < 0)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Short_Gold"));
        }
        else if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel - m_tbUserPRLevel.CityLevel < 0)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Short_CityLV"));
        }
        else if (SingletonMonoBehaviour<TableManager>.Instance.GetPRLevel(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PRLevel + 1, true) == null)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Level_Max"));
        }
    }

    /// <summary>
    /// Tap booster upgrade. It charges the full table cost with no discount and needs both the
    /// row's city level and PR level. On success the new booster value goes straight into
    /// AdjustMent, and the ruin roll's result is not used afterwards.
    /// </summary>
    void TryTapBoostLevelUp()
    {
        if ((SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalGold) - m_tbUserTapBoostLevel.Cost >= 0
            && SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel - m_tbUserTapBoostLevel.CityLevel >= 0
            && SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PRLevel - m_tbUserTapBoostLevel.PRLevel >= 0
            && SingletonMonoBehaviour<TableManager>.Instance.GetTapBoosterLevel(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TapBoosLevel + 1, true) != null)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalGold -= m_tbUserTapBoostLevel.Cost;
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.TotalGoldLabelUpdate();
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EXP += m_tbUserTapBoostLevel.CityExp;

            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TapBoosLevel++;
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.UILabelUpdateEXP(m_tbUserCityLevel.Exp);
            m_tbUserTapBoostLevel = SingletonMonoBehaviour<TableManager>.Instance.GetTapBoosterLevel(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TapBoosLevel);
            // The boost takes effect on the next tap, because Update reads AdjustMent through
            // GetTapBoost.
            SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.TapBoost = m_tbUserTapBoostLevel.Booster;
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("UpgradeComplete");
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_UIUpgrade.Popup(true);
            SetByforceCaption("TapBoosterLv");
            UpgradeFailCheck();
            SaveDelayed();
        }
        else if ((SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalGold) - m_tbUserTapBoostLevel.Cost < 0)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Short_Gold"));
        }
        else if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel - m_tbUserTapBoostLevel.CityLevel < 0)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Short_CityLV"));
        }
        else if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PRLevel - m_tbUserTapBoostLevel.PRLevel < 0)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Short_PRLV"));
        }
        else if (SingletonMonoBehaviour<TableManager>.Instance.GetTapBoosterLevel(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TapBoosLevel + 1, true) == null)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Level_Max"));
        }
    }

    /// <summary>
    /// Tax booster upgrade, under the same rules as the tap booster. The new value is written to
    /// AdjustMent.TaxBoost.
    /// </summary>
    void TryTaxBoostLevelUp()
    {
        if ((SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalGold) - m_tbUserTaxBoostLevel.Cost >= 0
            && SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel - m_tbUserTaxBoostLevel.CityLevel >= 0
            && SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PRLevel - m_tbUserTaxBoostLevel.PRLevel >= 0
            && SingletonMonoBehaviour<TableManager>.Instance.GetTaxBoosterLevel(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TaxBoosLevel + 1, true) != null)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalGold -= m_tbUserTaxBoostLevel.Cost;
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.TotalGoldLabelUpdate();
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EXP += m_tbUserTaxBoostLevel.CityExp;

            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TaxBoosLevel++;
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.UILabelUpdateEXP(m_tbUserCityLevel.Exp);
            m_tbUserTaxBoostLevel = SingletonMonoBehaviour<TableManager>.Instance.GetTaxBoosterLevel(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TaxBoosLevel);
            SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.TaxBoost = m_tbUserTaxBoostLevel.Booster;
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("UpgradeComplete");
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_UIUpgrade.Popup(true);
            SetByforceCaption("TaxBoosterLv");
            UpgradeFailCheck();
            SaveDelayed();
        }
        else if ((SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalGold) - m_tbUserTaxBoostLevel.Cost < 0)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Short_Gold"));
        }
        else if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel - m_tbUserTaxBoostLevel.CityLevel < 0)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Short_CityLV"));
        }
        else if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PRLevel - m_tbUserTaxBoostLevel.PRLevel < 0)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Short_PRLV"));
        }
        else if (SingletonMonoBehaviour<TableManager>.Instance.GetTaxBoosterLevel(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TaxBoosLevel + 1, true) == null)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Level_Max"));
        }
    }

    /// <summary>
    /// Time-result upgrade, under the same rules. The new row takes effect the next time
    /// StartTimeEvent runs, not in an event that is already running.
    /// </summary>
    void TryTimeEventLevelUp()
    {
        if ((SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalGold) - m_tbUserTimeResult.Cost >= 0
            && SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel - m_tbUserTimeResult.CityLevel >= 0
            && SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PRLevel - m_tbUserTimeResult.PRLevel >= 0
            && SingletonMonoBehaviour<TableManager>.Instance.GetTimeResult(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TimeResultLevel + 1, true) != null)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalGold -= m_tbUserTimeResult.Cost;
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.TotalGoldLabelUpdate();
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EXP += m_tbUserTimeResult.CityExp;

            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TimeResultLevel++;
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.UILabelUpdateEXP(m_tbUserCityLevel.Exp);
            m_tbUserTimeResult = SingletonMonoBehaviour<TableManager>.Instance.GetTimeResult(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TimeResultLevel);
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_UIUpgrade.Popup(true);
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("UpgradeComplete");
            SetByforceCaption("TimeResult");
            UpgradeFailCheck();
            SaveDelayed();
        }
        else if ((SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalGold) - m_tbUserTimeResult.Cost < 0)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Short_Gold"));
        }
        else if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel - m_tbUserTimeResult.CityLevel < 0)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Short_CityLV"));
        }
        else if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PRLevel - m_tbUserTimeResult.PRLevel < 0)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Short_PRLV"));
        }
        else if (SingletonMonoBehaviour<TableManager>.Instance.GetTimeResult(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TimeResultLevel + 1, true) == null)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Level_Max"));
        }
    }

    /// <summary>
    /// Each revival upgrade costs one RevivalPoint and needs a next row for its type. For the two
    /// cost-sale types, the value read from the table is capped at 1.
    /// </summary>
    void RevivalUpCityLevel()
    {
        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint > 0
            && SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("CityCostSale", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCityCostSaleLevel + 1) != null)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint--;
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCityCostSaleLevel++;
            SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.RevivalCityCostSale = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("CityCostSale", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCityCostSaleLevel).Value;
            if (SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.RevivalCityCostSale > 1f)
            {
                SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.RevivalCityCostSale = 1f;
            }
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("UpgradeComplete");
            SaveDelayed();
        }
        else if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint <= 0)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Short_Point"));
        }
        else if (SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("CityCostSale", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCityCostSaleLevel + 1) == null)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Level_Max"));
        }
    }

    /// <summary>
    /// PR cost-sale version of RevivalUpCityLevel, with the same cap at 1.
    /// </summary>
    void RevivalUpPRLevel()
    {
        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint > 0
            && SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("PrCostSale", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPRCostSaleLevel + 1) != null)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint--;
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPRCostSaleLevel++;
            SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.RevivalPRCostSale = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("PrCostSale", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPRCostSaleLevel).Value;
            if (SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.RevivalPRCostSale > 1f)
            {
                SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.RevivalPRCostSale = 1f;
            }
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("UpgradeComplete");
            SaveDelayed();
        }
        else if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint <= 0)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Short_Point"));
        }
        else if (SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("PrCostSale", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPRCostSaleLevel + 1) == null)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Level_Max"));
        }
    }

    /// <summary>
    /// Tap booster revival upgrade. Unlike the cost-sale types, its value is not capped.
    /// </summary>
    void RevivalUpTapBoostLevel()
    {
        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint > 0
            && SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("TapBooster", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTapBoosterLevel + 1) != null)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint--;
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTapBoosterLevel++;
            SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.RevivalTapBoost = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("TapBooster", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTapBoosterLevel).Value;
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("UpgradeComplete");
            SaveDelayed();
        }
        else if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint <= 0)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Short_Point"));
        }
        else if (SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("TapBooster", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTapBoosterLevel + 1) == null)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Level_Max"));
        }
    }

    /// <summary>
    /// Tax booster revival upgrade, uncapped like the tap booster.
    /// </summary>
    void RevivalUpTaxBoostLevel()
    {
        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint > 0
            && SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("TaxBooster", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTaxBoosterLevel + 1) != null)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint--;
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTaxBoosterLevel++;
            SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.RevivalTaxBoost = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("TaxBooster", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTaxBoosterLevel).Value;
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("UpgradeComplete");
            SaveDelayed();
        }
        else if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint <= 0)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Short_Point"));
        }
        else if (SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("TaxBooster", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTaxBoosterLevel + 1) == null)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Level_Max"));
        }
    }

    /// <summary>
    /// Time-result revival upgrade, uncapped; the value feeds AdjustMent.RevivalTimeResult.
    /// </summary>
    void RevivalUpTimeResultLevel()
    {
        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint > 0
            && SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("TimeResult", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTimeResultLevel + 1) != null)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint--;
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTimeResultLevel++;
            SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.RevivalTimeResult = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("TimeResult", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTimeResultLevel).Value;
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("UpgradeComplete");
            SaveDelayed();
        }
        else if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint <= 0)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Short_Point"));
        }
        else if (SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("TimeResult", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTimeResultLevel + 1) == null)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_UPe_Level_Max"));
        }
    }

    #endregion

    #region Funcs

    /// <summary>
    /// Chooses FestivalBGM while a festival is running and GameBGM otherwise.
    /// </summary>
    public void PlayGameBGM()
    {
        if (m_StartFestivalEvent)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("FestivalBGM");
        }
        else
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("GameBGM");
        }
    }

    /// <summary>
    /// Wipes the run after a ruin. It stores the last level and population in GameManager, then
    /// resets city, PR, both boosters and time-result to level 1, and EXP, population and gold to
    /// 0. Festival level, revival levels and points, missions and currencies such as Ardor are left
    /// unchanged.
    /// </summary>
    void SetResetDefault()
    {
		SingletonMonoBehaviour<GameManager>.Instance.GameOver = true;

		m_TaxCoin = 0;

		// These values must be read before the resets below overwrite them.
		SingletonMonoBehaviour<GameManager>.Instance.LastLevel = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel;
		SingletonMonoBehaviour<GameManager>.Instance.LastPopulation = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Population;

		SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel = 1;
		SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PRLevel = 1;
		SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TapBoosLevel = 1;
		SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TaxBoosLevel = 1;
		SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EXP = 0;
		SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Population = 0;
		SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalGold = 0;
        SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TimeResultLevel = 1;
    }

    #region Revival Event Check

    /// <summary>
    /// Ruin check for too many logins in a short time. For each LoginCount event, EffectValue02 is
    /// the login count N and EffectValue01 the window in seconds; a roll happens when the Nth
    /// newest login is younger than the window. After the scan, the list is cut to the largest N so
    /// it does not keep growing.
    /// </summary>
    void loginCountCheck()
    {
        if (m_dieCheck)
        {
            return;
        }

        // maxTime collects the largest N across all LoginCount events and sets how many login
        // times are kept.
        int maxTime = 0;
        if (m_EventList != null)
        {
            if (m_EventList.Count > 0)
            {
                for (int i = 0, max = m_EventList.Count; i < max; i++)
                {
                    TBEvent _event = m_EventList[i];

                    if (!m_AlreadyDie && _event.Effect.Equals("LoginCount"))
                    {
                        // N is parsed for every LoginCount event, including those skipped below,
                        // so maxTime covers them all.
                        int _effectTime = int.Parse(_event.EffectValue02);
                        if (_effectTime > maxTime)
                        {
                            maxTime = _effectTime;
                        }

                        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel >= _event.CityLevel)
                        {
                            // Once progress reaches 1, only MinProbability is rolled, and a
                            // MinProbability of zero disables the event.
                            if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] >= 1f)
                            {
                                if (_event.MinProbability > 0f)
                                {
                                    List<DateTime> _timeList = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.LoginTimeList;

                                    // At least N logins must be stored; the index Count − N then
                                    // points at the Nth newest. For example, with N = 3 and five
                                    // stored logins, entry 2 is compared with now.
                                    if(_timeList.Count - _effectTime >= 0)
                                    {      
                                        TimeSpan _subTime = UnbiasedTime.Instance.Now() - _timeList[_timeList.Count - _effectTime];

                                        if (_subTime < TimeSpan.FromSeconds(double.Parse(_event.EffectValue01, CultureInfo.InvariantCulture)))
                                        {
                                            float[] _value = new float[2];
                                            _value[0] = 1f - _event.MinProbability;
                                            _value[1] = _event.MinProbability;

                                            // A result of 1 from MUtil.Choose over the weights [1
                                            // − p, p] counts as a hit. The break means only one
                                            // event can fire per scan.
                                            int _answer = MUtil.Choose(_value);

                                            if (_answer == 1)
                                            {
                                                m_AlreadyDie = true;
                                                SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] = 1f;
                                                SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount++;
                                                SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint += _event.RewardPoint;
                                                StartCoroutine(NexframePopImage(_event.Caption, _event.Discription, _event.Image, _event.Title, _event.Idx));
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                List<DateTime> _timeList = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.LoginTimeList;

                                if (_timeList.Count - _effectTime >= 0)
                                {
                                    TimeSpan _subTime = UnbiasedTime.Instance.Now() - _timeList[_timeList.Count - _effectTime];

                                    if (_subTime < TimeSpan.FromSeconds(double.Parse(_event.EffectValue01, CultureInfo.InvariantCulture)))
                                    {
                                        // Below full progress, the chance is Probability, or
                                        // ChallengeProbability once RevivalCount reaches
                                        // Challenge, scaled by 1 − progress. For example, 0.5 at
                                        // progress 0.4 gives 0.3.
                                        float _compareValue = _event.Probability;
                                        if (_event.Challenge > 0f && _event.Challenge <= SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount)
                                        {
                                            _compareValue = _event.ChallengeProbability;
                                        }

                                        float[] _value = new float[2];
                                        float _tempValue = (_compareValue * (1f - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx]));
                                        _value[0] = 1f - _tempValue;
                                        _value[1] = _tempValue;

                                        int _answer = MUtil.Choose(_value);

                                        if (_answer == 1)
                                        {
                                            m_AlreadyDie = true;
                                            // A hit adds Defence to the progress, capped at 1. For
                                            // example, 0.4 plus 0.3 gives 0.7, so the next chance
                                            // for this event is smaller.
                                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] += _event.Defence;
                                            if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] > 1f)
                                            {
                                                SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] = 1f;
                                            }
                                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount++;
                                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint += _event.RewardPoint;
                                            StartCoroutine(NexframePopImage(_event.Caption, _event.Discription, _event.Image, _event.Title, _event.Idx));
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Keeps only the newest maxTime logins by removing from the front. If no
                // LoginCount event exists, maxTime stays 0 and the list is emptied.
                if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.LoginTimeList.Count > maxTime)
                {
                    int _removeCount = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.LoginTimeList.Count - maxTime;
                    for (int i = 0, max = _removeCount; i < max; i++)
                    {
                        SingletonMonoBehaviour<GameManager>.Instance.UserInfo.LoginTimeList.RemoveAt(0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ruin check for a long absence. For each OutTime event, it rolls when the time since
    /// LastLogoutTime is greater than EffectValue01 seconds, using the same progress and
    /// probability rules as the login check. A LastLogoutTime of DateTime.MaxValue is treated as no
    /// recorded logout, and the whole check is skipped.
    /// </summary>
    void LastConnectionCheck()
    {
        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.LastLogoutTime != DateTime.MaxValue)
        {
            if (!m_AlreadyDie)
            {
                if (m_EventList != null)
                {
                    if (m_EventList.Count > 0)
                    {
                        for (int i = 0, max = m_EventList.Count; i < max; i++)
                        {
                            TBEvent _event = m_EventList[i];

                            if (_event.Effect.Equals("OutTime"))
                            {
                                if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel >= _event.CityLevel)
                                {
                                    if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] >= 1f)
                                    {
                                        if (_event.MinProbability > 0f)
                                        {
                                            TimeSpan _subTime = UnbiasedTime.Instance.Now() - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.LastLogoutTime;

                                            // Unlike the login check, this fires when the gap is
                                            // larger than the window, not smaller.
                                            if (_subTime > TimeSpan.FromSeconds(double.Parse(_event.EffectValue01, CultureInfo.InvariantCulture)))
                                            {
                                                float[] _value = new float[2];
                                                _value[0] = 1f - _event.MinProbability;
                                                _value[1] = _event.MinProbability;

                                                int _answer = MUtil.Choose(_value);

                                                if (_answer == 1)
                                                {
                                                    m_AlreadyDie = true;
                                                    SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] = 1f;
                                                    SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount++;
                                                    SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint += _event.RewardPoint;
                                                    StartCoroutine(NexframePopImage(_event.Caption, _event.Discription, _event.Image, _event.Title, _event.Idx));
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        TimeSpan _subTime = UnbiasedTime.Instance.Now() - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.LastLogoutTime;

                                        if (_subTime > TimeSpan.FromSeconds(double.Parse(_event.EffectValue01, CultureInfo.InvariantCulture)))
                                        {
                                            float _compareValue = _event.Probability;
                                            if (_event.Challenge > 0f && _event.Challenge <= SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount)
                                            {
                                                _compareValue = _event.ChallengeProbability;
                                            }

                                            float[] _value = new float[2];
                                            float _tempValue = (_compareValue * (1f - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx]));
                                            _value[0] = 1f - _tempValue;
                                            _value[1] = _tempValue;

                                            int _answer = MUtil.Choose(_value);

                                            if (_answer == 1)
                                            {
                                                m_AlreadyDie = true;
                                                SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] += _event.Defence;
                                                if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] > 1f)
                                                {
                                                    SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] = 1f;
                                                }
                                                SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount++;
                                                SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint += _event.RewardPoint;
                                                StartCoroutine(NexframePopImage(_event.Caption, _event.Discription, _event.Image, _event.Title, _event.Idx));
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Carries out a ruin over several frames: records the score and rewards, sends analytics,
    /// resets the city, saves at once and finally shows the event image. It saves only after
    /// SetResetDefault, so the stored game is the reset one. It uses SaveImmediate because delayed
    /// saves and AutoSave skip once m_AlreadyDie is set.
    /// </summary>
    IEnumerator NexframePopImage(string caption, string dscription, string image, string title = null, string index = "", bool quicklyRecord = false)
    {
        m_AlreadyDie = true;
        SingletonMonoBehaviour<GameManager>.Instance.ShowCountShop = true;
        // Ruin missions advance here, and the ShowCountShop flag lets CheckMissionAtLogin offer
        // the count shop later.
        UpdateMission("RuinedCount");
        // TotalLevel adds up the level reached in every ruined run.
        SingletonMonoBehaviour<GameManager>.Instance.UserInfo.TotalLevel += SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel;

        // The score adds 1 + 2 + … + CityLevel, that is CityLevel × (CityLevel + 1) / 2, to the
        // previous total. For example, level 10 adds 55.
        long _score = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.LastScore;
        for (int i = 1, max = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel; i <= max; i++)
        {
            _score += i;
        }
        SingletonMonoBehaviour<GameManager>.Instance.UserInfo.LastScore = _score;

        // The running total is submitted to the leaderboard before the city is reset.
        Singleton<GooglePlayManager>.Instance.SetScoreOnLeaderBoard(_score);
        // Mayor bank rewards depend on the level reached, so they are credited before the reset,
        // while CityLevel still holds that level.
        long _ardor = Global.GetMayorBankArdorCount(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel);
        long _auto = Global.GetMayorBankAutoCount(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel);
        long _festival = Global.GetMayorBankFestivalCount(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel);
        SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint += _ardor;
        SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AutoCount += _auto;
        SingletonMonoBehaviour<GameManager>.Instance.UserInfo.FestivalPoint += _festival;
        SingletonMonoBehaviour<GameManager>.Instance.UIManager.UpdateMayerorBank();

        // Final events also submit the survival time since PlayLiveTime, in milliseconds, to a
        // second leaderboard, and mark PlayLiveTime to be stamped again at the next Start.
        if (quicklyRecord)
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            TimeSpan _timeScore = UnbiasedTime.Instance.Now() - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PlayLiveTime;
            Singleton<GooglePlayManager>.Instance.SetScoreOnLeaderBoard((long)_timeScore.TotalMilliseconds, false);
            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ChangePlayLiveTime = true;
        }

        SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("망함", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount.ToString(), index);

        TimeSpan challangerTimeSpan = UnbiasedTime.Instance.Now() - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ChallangeTime;
        string challangerTime = ((int)challangerTimeSpan.TotalHours).ToString() + " : " + challangerTimeSpan.Minutes.ToString();
        SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("망한시간", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount.ToString(), challangerTime);

        // The challenge start time is stamped again at the next Start.
        SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ChangeChallangeTime = true;

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // SetResetDefault zeroes the level that the score, reward and analytics steps above read,
        // so it must come after them.
        SetResetDefault();

        // This immediate save is what keeps the ruin, because the later delayed and automatic
        // saves are skipped.
        SaveImmediate();
        
        yield return new WaitForEndOfFrame();
        
        // The image popup is shown last, after the save.
        SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopImageMessage(caption, dscription, image, title);
    }

    /// <summary>
    /// Festival ruin check, run when a festival ends. A FestivalCount event rolls when
    /// FestivalCount is a multiple of EffectValue01; for example, a value of 5 rolls at counts 5,
    /// 10 and 15. Returns true if a ruin fired or if m_dieCheck is set.
    /// </summary>
    bool festivalCountCheck()
    {
        if (m_dieCheck)
        {
            return true;
        }

        bool die = false;

        if (!m_AlreadyDie)
        {
            if (m_EventList != null)
            {
                if (m_EventList.Count > 0)
                {
                    for (int i = 0, max = m_EventList.Count; i < max; i++)
                    {
                        TBEvent _event = m_EventList[i];

                        if (_event.Effect.Equals("FestivalCount"))
                        {
                            if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel >= _event.CityLevel)
                            {
                                if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] >= 1f)
                                {
                                    // At full progress, only a positive MinProbability can still
                                    // fire the event, and only on a multiple of EffectValue01.
                                    if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.FestivalCount % int.Parse(_event.EffectValue01) == 0 && _event.MinProbability > 0f)
                                    {
                                        float[] _value = new float[2];
                                        _value[0] = 1f - _event.MinProbability;
                                        _value[1] = _event.MinProbability;

                                        int _answer = MUtil.Choose(_value);

                                        if (_answer == 1)
                                        {
                                            m_AlreadyDie = true;
                                            die = true;
                                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] = 1f;
                                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount++;
                                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint += _event.RewardPoint;
                                            StartCoroutine(NexframePopImage(_event.Caption, _event.Discription, _event.Image, _event.Title, _event.Idx));
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // Below full progress, the chance is scaled by 1 − progress,
                                    // as in the other checks.
                                    if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.FestivalCount % int.Parse(_event.EffectValue01) == 0)
                                    {
                                        float _compareValue = _event.Probability;
                                        if (_event.Challenge > 0f && _event.Challenge <= SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount)
                                        {
                                            _compareValue = _event.ChallengeProbability;
                                        }

                                        float[] _value = new float[2];
                                        float _tempValue = (_compareValue * (1f - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx]));
                                        _value[0] = 1f - _tempValue;
                                        _value[1] = _tempValue;

                                        int _answer = MUtil.Choose(_value);

                                        if (_answer == 1)
                                        {
                                            m_AlreadyDie = true;
                                            die = true;
                                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] += _event.Defence;
                                            if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] > 1f)
                                            {
                                                SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] = 1f;
                                            }
                                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount++;
                                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint += _event.RewardPoint;
                                            StartCoroutine(NexframePopImage(_event.Caption, _event.Discription, _event.Image, _event.Title, _event.Idx));
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }                    
                }
            }
        }

        // die is set only on a hit, so the caller's mission check runs whenever no ruin happened.
        return die;
    }

    /// <summary>
    /// Reports whether any Gyro event can still fire: one below full progress, or one at full
    /// progress with a positive MinProbability. A false result lets Update skip the accelerometer,
    /// and it is not evaluated again during the scene.
    /// </summary>
    bool CheckGyroUpdate()
    {
        if (m_dieCheck)
        {
            return false;
        }

        bool _value = false;

        if (m_EventList != null)
        {
            if (m_EventList.Count > 0)
            {
                for (int i = 0, max = m_EventList.Count; i < max; i++)
                {
                    TBEvent _event = m_EventList[i];

                    if (_event.Effect.Equals("Gyro"))
                    {
                        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] >= 1f)
                        {
                            if (_event.MinProbability > 0f)
                            {
                                _value = true;
                            }
                        }
                        else
                        {
                            _value = true;
                        }
                    }
                }
            }
        }

        return _value;
    }

    /// <summary>
    /// Called on each frame with a detected shake. For each Gyro event it needs more than N stored
    /// shakes, with N from EffectValue02, and rolls when the entry N back from the end is younger
    /// than EffectValue01 seconds. For example, N = 10 with 11 stored shakes compares entry 1 with
    /// now. A hit also registers the shake achievement.
    /// </summary>
    void GyroCheck()
    {
        if (m_dieCheck)
        {
            return;
        }

        if (!m_AlreadyDie)
        {
            if (m_EventList != null)
            {
                if (m_EventList.Count > 0)
                {
                    int maxTime = 0;
                    for (int i = 0, max = m_EventList.Count; i < max; i++)
                    {
                        TBEvent _event = m_EventList[i];

                        if (_event.Effect.Equals("Gyro"))
                        {
                            int _effectTime = int.Parse(_event.EffectValue02);
                            if (_effectTime > maxTime)
                            {
                                maxTime = _effectTime;
                            }

                            // This needs strictly more than N stored shakes, while the login check
                            // accepts exactly N.
                            if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel >= _event.CityLevel && m_GyroTimeList.Count - _effectTime > 0)
                            {
                                List<DateTime> _timeList = m_GyroTimeList;

                                TimeSpan _subTime = UnbiasedTime.Instance.Now() - _timeList[_timeList.Count - _effectTime];

                                // Here EffectValue01 is parsed as a whole number of seconds, not
                                // as a decimal.
                                if (_subTime < TimeSpan.FromSeconds(int.Parse(_event.EffectValue01)))
                                {
                                    if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] >= 1f)
                                    {
                                        if (_event.MinProbability > 0f)
                                        {
                                            float[] _value = new float[2];
                                            _value[0] = 1f - _event.MinProbability;
                                            _value[1] = _event.MinProbability;

                                            int _answer = MUtil.Choose(_value);

                                            if (_answer == 1)
                                            {
                                                m_AlreadyDie = true;
                                                SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] = 1f;
                                                SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount++;
                                                SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint += _event.RewardPoint;
                                                MakeAchievement("CgkI1fqwjcAOEAIQAg");
                                                StartCoroutine(NexframePopImage(_event.Caption, _event.Discription, _event.Image, _event.Title, _event.Idx));
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        float _compareValue = _event.Probability;
                                        if (_event.Challenge > 0f && _event.Challenge <= SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount)
                                        {
                                            _compareValue = _event.ChallengeProbability;
                                        }

                                        float[] _value = new float[2];
                                        float _tempValue = (_compareValue * (1f - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx]));
                                        _value[0] = 1f - _tempValue;
                                        _value[1] = _tempValue;

                                        int _answer = MUtil.Choose(_value);

                                        if (_answer == 1)
                                        {
                                            m_AlreadyDie = true;
                                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] += _event.Defence;
                                            if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] > 1f)
                                            {
                                                SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] = 1f;
                                            }
                                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount++;
                                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint += _event.RewardPoint;
                                            MakeAchievement("CgkI1fqwjcAOEAIQAg");
                                            StartCoroutine(NexframePopImage(_event.Caption, _event.Discription, _event.Image, _event.Title, _event.Idx));
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The shake list is cut back to maxTime only when it exceeds maxTime by two or
                    // more, so up to maxTime + 1 entries can remain between checks.
                    if (m_GyroTimeList.Count > maxTime)
                    {
                        int _removeCount = m_GyroTimeList.Count - maxTime;
                        if (_removeCount - 1 > 0)
                        {
                            for (int i = 0; i < _removeCount; i++)
                            {
                                m_GyroTimeList.RemoveAt(0);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ruin check for Final events, rolled at login and after each city level-up, under the same
    /// progress rules. A hit returns true at once and also records the survival-time leaderboard
    /// score. Returns false when nothing fired or when m_dieCheck is set.
    /// </summary>
    public bool finalCheck()
    {
        if (m_dieCheck)
        {
            return false;
        }

        if (!m_AlreadyDie)
        {
            if (m_EventList != null)
            {
                if (m_EventList.Count > 0)
                {
                    for (int i = 0, max = m_EventList.Count; i < max; i++)
                    {
                        TBEvent _event = m_EventList[i];

                        if (_event.Effect.Equals("Final"))
                        {
                            if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel >= _event.CityLevel)
                            {
                                if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] >= 1f)
                                {
                                    if (_event.MinProbability > 0f)
                                    {
                                        float[] _value = new float[2];
                                        _value[0] = 1f - _event.MinProbability;
                                        _value[1] = _event.MinProbability;

                                        int _answer = MUtil.Choose(_value);

                                        if (_answer == 1)
                                        {
                                            m_AlreadyDie = true;
                                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] = 1f;
                                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount += 1;
                                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint += _event.RewardPoint;
                                            // The final true argument makes NexframePopImage
                                            // submit the survival time.
                                            StartCoroutine(NexframePopImage(_event.Caption, _event.Discription, _event.Image, _event.Title, _event.Idx, true));
                                            return true;
                                        }
                                    }
                                }
                                else
                                {
                                    float _compareValue = _event.Probability;
                                    if (_event.Challenge > 0f && _event.Challenge <= SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount)
                                    {
                                        _compareValue = _event.ChallengeProbability;
                                    }

                                    float[] _value = new float[2];
                                    float _tempValue = (_compareValue * (1f - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx]));
                                    _value[0] = 1f - _tempValue;
                                    _value[1] = _tempValue;

                                    int _answer = MUtil.Choose(_value);

                                    if (_answer == 1)
                                    {
                                        m_AlreadyDie = true;
                                        SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] += _event.Defence;
                                        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] > 1f)
                                        {
                                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] = 1f;
                                        }
                                        SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount += 1;
                                        SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint += _event.RewardPoint;
                                        StartCoroutine(NexframePopImage(_event.Caption, _event.Discription, _event.Image, _event.Title, _event.Idx, true));
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Ruin check rolled after upgrades, covering both Percent and PercentNPC events. A PercentNPC
    /// hit also clears the UI NPC and, when EffectValue01 is "nowNPC", sets the Secretary to
    /// EffectValue02. Returns true on a hit.
    /// </summary>
    public bool UpgradeFailCheck()
    {
        if (m_dieCheck)
        {
            return false;
        }

        if (!m_AlreadyDie)
        {
            if (m_EventList != null)
            {
                if (m_EventList.Count > 0)
                {
                    for (int i = 0, max = m_EventList.Count; i < max; i++)
                    {
                        TBEvent _event = m_EventList[i];

                        if (_event.Effect.Equals("PercentNPC") || _event.Effect.Equals("Percent"))
                        {
                            if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel >= _event.CityLevel)
                            {
                                if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] >= 1f)
                                {
                                    if (_event.MinProbability > 0f)
                                    {
                                        float[] _value = new float[2];
                                        _value[0] = 1f - _event.MinProbability;
                                        _value[1] = _event.MinProbability;

                                        int _answer = MUtil.Choose(_value);

                                        if (_answer == 1)
                                        {
                                            m_AlreadyDie = true;

                                            // The NPC change is applied before the progress update
                                            // and the reset, so the new Secretary is part of the
                                            // immediate save.
                                            if (_event.Effect.Equals("PercentNPC"))
                                            {
                                                 SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_NPC = null;

                                                if (_event.EffectValue01.Equals("nowNPC"))
                                                {
                                                    SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Secretary = _event.EffectValue02;
                                                }
                                            }
								
                                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] = 1f;
                                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount += 1;
                                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint += _event.RewardPoint;
                                            StartCoroutine(NexframePopImage(_event.Caption, _event.Discription, _event.Image, _event.Title, _event.Idx));
                                            return true;
                                        }
                                    }
                                }
                                else
                                {
                                    float _compareValue = _event.Probability;
                                    if (_event.Challenge > 0f && _event.Challenge <= SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount)
                                    {
                                        _compareValue = _event.ChallengeProbability;
                                    }

                                    float[] _value = new float[2];
                                    float _tempValue = (_compareValue * (1f - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx]));
                                    _value[0] = 1f - _tempValue;
                                    _value[1] = _tempValue;

                                    int _answer = MUtil.Choose(_value);

                                    if (_answer == 1)
                                    {
                                        m_AlreadyDie = true;

                                        if (_event.Effect.Equals("PercentNPC"))
                                        {
                                            SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_NPC = null;

                                            if (_event.EffectValue01.Equals("nowNPC"))
                                            {
                                                SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Secretary = _event.EffectValue02;
                                            }
                                        }
                                        SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] += _event.Defence;
                                        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] > 1f)
                                        {
                                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.EventProgress[_event.Idx] = 1f;
                                        }
                                        SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount += 1;
                                        SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint += _event.RewardPoint;
                                        StartCoroutine(NexframePopImage(_event.Caption, _event.Discription, _event.Image, _event.Title, _event.Idx));
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    #endregion

    /// <summary>
    /// Reloads the Game scene once. It stores whether the next scene should show the fail caption,
    /// stops all sound and every coroutine on this object, then starts the loader.
    /// </summary>
    public void RestartGame(bool showFialSimpleMessage = false)
    {
        SingletonMonoBehaviour<GameManager>.Instance.ShowFailSimpleMessage = showFialSimpleMessage;
        if (!m_ScneLoad)
        {
            m_ScneLoad = true;

            SingletonMonoBehaviour<SoundManager>.Instance.StopAllSound();

            // This also ends the caption loop, the achievement poller, AutoSave and any save
            // scheduled by SaveDelayed that has not yet run.
            StopAllCoroutines();

            StartCoroutine("OnLoadLevel", "Game");
        }
    }

    /// <summary>
    /// Shows the loading image, resets scene state and pooled objects, waits 4 scaled seconds, then
    /// loads the scene asynchronously and yields each frame until it finishes.
    /// </summary>
    IEnumerator OnLoadLevel(string level)
    {
        SingletonMonoBehaviour<GameManager>.Instance.OnLoadImage();
        SingletonMonoBehaviour<GameManager>.Instance.InitSceneLoad();
        SingletonMonoBehaviour<SpawnManager>.Instance.Init();
        SingletonMonoBehaviour<SpawnManager>.Instance.ForceDestroy();
        yield return new WaitForSeconds(4f);

        AsyncOperation async = Application.LoadLevelAsync(level);

        while (!async.isDone)
        {
            yield return true;
        }
    }

    #region Building
    /// <summary>
    /// Raises every queued building. For each block whose grade range contains a queued number, the
    /// building with that number is activated, then set to full size in setup mode or grown
    /// otherwise. For example, a block with grades 5–9 and queued numbers 3 and 7 raises building 7
    /// in that block.
    /// </summary>
    public void BuildingUp(bool setup = false)
    {
        List<Building> _value = new List<Building>();
        if (m_BlockList != null && m_BlockList.Count > 0)
        {
            if (m_BuildReservationList != null && m_BuildReservationList.Count > 0)
            {
                for (int i = 0; i < m_BlockList.Count; i++)
                {
                    for (int j = 0; j < m_BuildReservationList.Count; j++)
                    {
                        // A number can match several blocks whose ranges overlap, and each
                        // matching building is raised.
                        if (m_BlockList[i].m_FirstBuildGrade <= m_BuildReservationList[j] && m_BlockList[i].m_LastBuildGrade >= m_BuildReservationList[j] && m_BlockList[i].m_BuilingList != null)
                        {
                            if (m_BlockList[i].m_BuilingList.Count > 0)
                            {
                                _value = m_BlockList[i].m_BuilingList;
                                for (int k = 0; k < _value.Count; k++)
                                {
                                    if (_value[k].m_BuildingNumber == m_BuildReservationList[j])
                                    {
                                        _value[k].SetActive(true);
                                        if (setup)
                                        {
                                            _value[k].SetGrowUp(true);
                                        }
                                        else
                                        {
                                            _value[k].GrowUpBuilding(true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The queue is cleared afterwards, so a number that matched no building is dropped
                // rather than retried.
                m_BuildReservationList.Clear();
            }
        }
    }
    #endregion

    /// <summary>
    /// The first quit is cancelled and DelayedQuit saves. After one second DelayedQuit calls back
    /// here, and quitting goes ahead only once a save has reported success. A failing save keeps
    /// retrying every second.
    /// </summary>
    void OnApplicationQuit()
    {
        if(!allowQuitting)
        {
            Application.CancelQuit();
            StartCoroutine("DelayedQuit");
        } else
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// Stores the save result in allowQuitting, then calls OnApplicationQuit again after one
    /// second.
    /// </summary>
    IEnumerator DelayedQuit()
    {
        allowQuitting = SaveImmediate();
        yield return new WaitForSeconds( 1f );
        OnApplicationQuit();
    }

    #region Advertiment
    /// <summary>
    /// Shows the rewarded video with time slowed to 0.001 rather than stopped, so coroutines that
    /// wait in scaled seconds nearly halt. HandleShowResult restores normal speed.
    /// </summary>
    public void UnityAds()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            Time.timeScale = 0.001f;
            m_IsOnAd = true;
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    /// <summary>
    /// Counts completed ad views and registers the 25-view and 50-view achievements.
    /// </summary>
    public void CheckAdsViewAchivement()
    {
        SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ShowAdsCount++;

        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ShowAdsCount >= 25)
        {
            MakeAchievement("CgkI1fqwjcAOEAIQEg");
        }

        if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ShowAdsCount >= 50)
        {
            MakeAchievement("CgkI1fqwjcAOEAIQEw");
        }
    }

    /// <summary>
    /// Any result clears the ad flag and restores time. Only a finished view grants festival
    /// points, closes the festival popup and counts the view.
    /// </summary>
    private void HandleShowResult(ShowResult result)
    {
        m_IsOnAd = false;
        Time.timeScale = 1f;
        switch (result)
        {
            case ShowResult.Finished:
                {
                    AddFestivalPoint();
                    SingletonMonoBehaviour<GameManager>.Instance.UIManager.CloseFestival();
                    CheckAdsViewAchivement();
                    break;
                }
            case ShowResult.Skipped:
                {
                    break;
                }
            case ShowResult.Failed:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Vungle fallback. It subscribes the finish handler before playing, and slows time the same
    /// way UnityAds does.
    /// </summary>
    public void VungleAds()
    {
        if (Vungle.isAdvertAvailable())
        {
            Time.timeScale = 0.001f;
            m_IsOnAd = true;
            Vungle.onAdFinishedEvent += OnVungleFinishedEvent;

            Dictionary<string, object> options = new Dictionary<string, object>();

            options.Add("orientation", true);
            options.Add("large", false);
            Vungle.playAdWithOptions(options);
        }
    }

    /// <summary>
    /// The handler removes itself after each ad, so repeated plays do not stack handlers and pay
    /// more than once.
    /// </summary>
    private void OnVungleFinishedEvent(AdFinishedEventArgs arg)
    {
        m_IsOnAd = false;
        Time.timeScale = 1f;

        if (arg.IsCompletedView)
        {
            AddFestivalPoint();
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.CloseFestival();
            CheckAdsViewAchivement();
        }

        Vungle.onAdFinishedEvent -= OnVungleFinishedEvent;
    }

    /// <summary>
    /// Grants a random number of festival points between the current festival row's
    /// ADResultCountMin and ADResultCountMax, and logs the event.
    /// </summary>
    void AddFestivalPoint()
    {
        SingletonMonoBehaviour<GameManager>.Instance.AddItem("FestivalPoint", MUtil.RandomInt(m_tbFestivalLevel.ADResultCountMin, m_tbFestivalLevel.ADResultCountMax));
        SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("광고보기", "페스티벌획득", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount.ToString());
    }

    #endregion

    #region AD Popup Check

    /// <summary>
    /// Counts a popup and decides whether to interrupt with an offer. The package shop is tried
    /// first and the full-screen ad second; a zero ratio disables its offer. Returns true if
    /// something was shown.
    /// </summary>
    public bool CheckAdPopup()
    {
        SingletonMonoBehaviour<GameManager>.Instance.PopupCount++;

        // For example, with ratios 5 and 3, popup 5 is a shop turn and popups 3, 6 and 9 are ad
        // turns. Analytics is sent on every shop turn, but the shop opens only if the package is
        // not owned and ShowPackageShopPerDay is still false.
        if (m_PopupRatioPackageShop > 0 && SingletonMonoBehaviour<GameManager>.Instance.PopupCount % m_PopupRatioPackageShop == 0)
        {
			SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("팝업_패키지", m_BoughtPackage01 ? "구매" : "비구매", SingletonMonoBehaviour<GameManager>.Instance.PopupCount.ToString());
            if (!m_BoughtPackage01 && !SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ShowPackageShopPerDay)
            {
                SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopPackageShop();
				SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ShowPackageShopPerDay = true;
				SaveDelayed();
                return true;
            }
        }

        // The full-screen ad needs ad removal to be absent and an ad already loaded, which Awake
        // requested.
        if (m_PopupRatioAD > 0 && SingletonMonoBehaviour<GameManager>.Instance.PopupCount % m_PopupRatioAD == 0)
        {
			SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("팝업_전면광고", m_NoAd ? "구매" : "비구매", SingletonMonoBehaviour<GameManager>.Instance.PopupCount.ToString());
            if (!m_NoAd && SingletonMonoBehaviour<GameManager>.Instance.m_FullScreenAd.IsLoaded())
            {
                SingletonMonoBehaviour<GameManager>.Instance.m_FullScreenAd.Show();
                return true;
            }
        }

        return false;
    }

    #endregion

    /// <summary>
    /// Schedules a save every m_AutoSaveTime seconds and starts itself again; after a ruin the
    /// chain stops.
    /// </summary>
    IEnumerator AutoSave()
    {
        yield return new WaitForSeconds(m_AutoSaveTime);

        if (!m_AlreadyDie)
        {
            SaveDelayed();
            StartCoroutine("AutoSave");
        }
    }

    /// <summary>
    /// Stores the in-memory auto-touch tap progress and the current time as the last logout in
    /// UserInfo, then saves and returns DataManager's result. LastConnectionCheck reads that logout
    /// time at the next login, so every save also moves the start of the offline timer.
    /// </summary>
    public bool SaveImmediate()
    {
        SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AutoCondition = m_AutoItemGetCurrCount;
        SingletonMonoBehaviour<GameManager>.Instance.UserInfo.LastLogoutTime = UnbiasedTime.Instance.Now();
        return Singleton<DataManager>.Instance.Save();
    }

    /// <summary>
    /// Debounced save. Each call restarts a 2-second timer by name, so a burst of calls within 2
    /// seconds ends in a single save. The names here must match the coroutine method's name.
    /// </summary>
    public void SaveDelayed()
    {
        StopCoroutine("SaveDelayIenum");
        StartCoroutine("SaveDelayIenum");
    }

    /// <summary>
    /// The save is skipped after a ruin, because NexframePopImage has already saved the reset
    /// state.
    /// </summary>
    IEnumerator SaveDelayIenum()
    {
        yield return new WaitForSeconds(m_SaveDelayedTime);

        if (!m_AlreadyDie)
        {
            SaveImmediate();
        }
    }

    #region GooglePlay Load / Save
    /// <summary>
    /// Asks for confirmation: OK runs AgreeCloudSave and Cancel closes the message.
    /// </summary>
    public void SaveCloud()
    {
        EventDelegate ok = new EventDelegate(this, "AgreeCloudSave");
        EventDelegate cancel = new EventDelegate(SingletonMonoBehaviour<GameManager>.Instance.UIManager, "CloseTextMessage");

        SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Cloud_Save"), "Message", string.Empty, string.Empty, "idle", ok, true, cancel);
    }

    /// <summary>
    /// Works only when the network is reachable. It shows the networking overlay and sets
    /// m_Netwoking, which freezes Update until the result clears it.
    /// </summary>
    void AgreeCloudSave()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.Networking(true);
            m_Netwoking = true;
            StartCoroutine("StartCloudSave");
        }
        else
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Error_Internet"));
        }
    }

    /// <summary>
    /// Saves locally first, waits 1.5 seconds, then starts the cloud save. If the cloud save cannot
    /// start, the flag and overlay are cleared and an error is shown; when it does start,
    /// CloudSaveResponse clears them.
    /// </summary>
    IEnumerator StartCloudSave()
    {
        Singleton<DataManager>.Instance.Save();
        yield return new WaitForSeconds(1.5f);
        if (!Singleton<GooglePlayManager>.Instance.SaveToCloud())
        {
            m_Netwoking = false;
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.Networking(false);
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Error_Internet"));
        }
    }

    /// <summary>
    /// Result handler for a cloud save. It clears the networking state and shows either the success
    /// caption or the failure caption followed by the message.
    /// </summary>
    public void CloudSaveResponse(bool complete, string msg = "")
    {
        SingletonMonoBehaviour<GameManager>.Instance.UIManager.Networking(false);
        m_Netwoking = false;
        if (complete)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Cloud_SaveComplete"));
        }
        else
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Cloud_SaveFail") + "\n" + msg);
        }
    }

    /// <summary>
    /// Asks for confirmation: OK runs AgreeCloudLoad and Cancel closes the message.
    /// </summary>
    public void LoadCloud()
    {
        EventDelegate ok = new EventDelegate(this, "AgreeCloudLoad");
        EventDelegate cancel = new EventDelegate(SingletonMonoBehaviour<GameManager>.Instance.UIManager, "CloseTextMessage");

        SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Cloud_Load"), "Message", string.Empty, string.Empty, "idle", ok, true, cancel);
    }

    /// <summary>
    /// Starts a cloud load when online and signed in, and clears the overlay if the load fails to
    /// start. When not signed in, it starts sign-in and reports a load failure at once; when
    /// offline, it shows the network error.
    /// </summary>
    void AgreeCloudLoad()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (Singleton<GooglePlayManager>.Instance.bLogin)
            {
                SingletonMonoBehaviour<GameManager>.Instance.UIManager.Networking(true);
                m_Netwoking = true;
                if (!Singleton<GooglePlayManager>.Instance.LoadFromCloud())
                {
                    m_Netwoking = false;
                    SingletonMonoBehaviour<GameManager>.Instance.UIManager.Networking(false);
                    SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Error_Internet"));
                }
            }
            else
            {
                // The load is not retried after Init; the player has to confirm the load again.
                Singleton<GooglePlayManager>.Instance.Init();
                LoadFail();
            }
        }
        else
        {
            m_Netwoking = false;
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.Networking(false);
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Error_Internet"));
        }
    }

    /// <summary>
    /// Clears the networking state and shows the load failure caption.
    /// </summary>
    public void LoadFail()
    {
        m_Netwoking = false;
        SingletonMonoBehaviour<GameManager>.Instance.UIManager.Networking(false);
        SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Cloud_LoadFail"));
    }

    /// <summary>
    /// Calls SaveToCloud with true; every other cloud save call in this class passes no argument.
    /// </summary>
    public void ClearCloud()
    {
        Singleton<GooglePlayManager>.Instance.SaveToCloud(true);
    }

    /// <summary>
    /// Redeems every automatic coupon that is unused and inside its start–end window, with both
    /// ends exclusive. It adds up what each item code granted and shows one combined dialog, titled
    /// with the caption of the redeemed coupon with the highest CaptionOrder. Returns true when
    /// anything was granted; the dialog's OK then runs the login mission check.
    /// </summary>
    public bool AutoCouponCheck()
    {
        bool _value = false;
        List<TBCoupon> _list = SingletonMonoBehaviour<TableManager>.Instance.GetCouponList();
        if (_list != null)
        {
            if (_list.Count > 0) 
            {
                string _goldString = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Gold") + " : ";
                long _goldValue = 0;

                string _festivalString = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Festival") + " " + SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Point") + " : ";
                long _festivalPointValue = 0;

                string _ardorString = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Ardor") + " : ";
                long _ardorValue = 0;

                string _autoString = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Auto") + " : ";
                long _autoValue = 0;

				// The title starts as "Message" with order −1, so the first redeemed coupon always
				// replaces it.
				string _caption = "Message";
				int _captionOrder = -1;

                for (int i = 0; i < _list.Count; i++)
                {
                    TBCoupon _coupon = _list[i];
                    // Only Item coupons with one of the four known item codes are granted and
                    // marked used; any other coupon stays unused.
                    if (_coupon.CouponType == "Auto" && !(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CouponUseage[_coupon.CouponCode]))
                    {
                        DateTime _currDate = UnbiasedTime.Instance.Now();
                        if (_coupon.StartTime < _currDate && _currDate < _coupon.EndTime)
                        {
                            if (_coupon.ItemType == "Item")
                            {
                                if (_coupon.ItemCode == "FestivalPoint")
                                {
                                    _festivalPointValue += _coupon.ItemValue;
                                    SingletonMonoBehaviour<GameManager>.Instance.AddItem(_coupon.ItemCode, _coupon.ItemValue);
                                    SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CouponUseage[_coupon.CouponCode] = true;

                                    // For example, redeemed coupons with CaptionOrder 2 and 5
                                    // leave the order-5 caption as the title.
                                    if (_coupon.CaptionOrder > _captionOrder)
                                    {
                                        _captionOrder = _coupon.CaptionOrder;
                                        _caption = _coupon.Caption;
                                    }
                                }

                                if (_coupon.ItemCode == "Gold")
                                {
                                    _goldValue += _coupon.ItemValue;
                                    SingletonMonoBehaviour<GameManager>.Instance.AddItem(_coupon.ItemCode, _coupon.ItemValue);
                                    SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CouponUseage[_coupon.CouponCode] = true;

                                    if (_coupon.CaptionOrder > _captionOrder)
                                    {
                                        _captionOrder = _coupon.CaptionOrder;
                                        _caption = _coupon.Caption;
                                    }
                                }

                                if (_coupon.ItemCode == "Ardor")
                                {
                                    _ardorValue += _coupon.ItemValue;
                                    SingletonMonoBehaviour<GameManager>.Instance.AddItem(_coupon.ItemCode, _coupon.ItemValue);
                                    SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CouponUseage[_coupon.CouponCode] = true;

                                    if (_coupon.CaptionOrder > _captionOrder)
                                    {
                                        _captionOrder = _coupon.CaptionOrder;
                                        _caption = _coupon.Caption;
                                    }
                                }

                                if (_coupon.ItemCode == "AutoTouch")
                                {
                                    _autoValue += _coupon.ItemValue;
                                    SingletonMonoBehaviour<GameManager>.Instance.AddItem(_coupon.ItemCode, _coupon.ItemValue);
                                    SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CouponUseage[_coupon.CouponCode] = true;

                                    if (_coupon.CaptionOrder > _captionOrder)
                                    {
                                        _captionOrder = _coupon.CaptionOrder;
                                        _caption = _coupon.Caption;
                                    }
                                }
                            }
                        }
                    }
                }

                // A save is scheduled whenever the coupon list is non-empty, even if nothing was
                // redeemed.
                SaveDelayed();
                string _captionValue = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Coupon_ReceiveItem");
                string _messageValue = string.Empty;
                // Lines are joined with newlines in the order gold, festival points, Ardor, auto;
                // _plus records whether a line already exists. For example, 100 gold and 2 auto
                // give two lines.
                bool _plus = false;

                if (_goldValue != 0)
                {
                    _messageValue += (_goldString + _goldValue.ToString());
                    _value = true;
                    _plus = true;
                }

                if(_festivalPointValue != 0)
                {
                    if(_plus)
                    {
                        _messageValue += "\n";
                    }
                    _messageValue += (_festivalString + _festivalPointValue.ToString());
                    _value = true;
                    _plus = true;
                }

                if (_ardorValue != 0)
                {
                    if (_plus)
                    {
                        _messageValue += "\n";
                    }
                    _messageValue += (_ardorString + _ardorValue.ToString());
                    _value = true;
                    _plus = true;
                }

                if (_autoValue != 0)
                {
                    if (_plus)
                    {
                        _messageValue += "\n";
                    }
                    _messageValue += (_autoString + _autoValue.ToString());
                    _value = true;
                    _plus = true;
                }

                // The OK delegate continues into CheckMissionAtLogin, which LoginFailCheck skips
                // when this method returns true.
                if (_value)
                {
					EventDelegate ok = new EventDelegate(this, "CheckMissionAtLogin");
                    SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(string.Empty, _caption, _messageValue, _captionValue, "idle", ok);
                }
            }
        }
        return _value;
    }

    /// <summary>
    /// Redeems a typed coupon code of type Input after checking whether it was used, its date
    /// window and its item type, with a separate error message for each failure. A code not found
    /// while the coupon table is not loaded shows the network error and, when online, requests the
    /// table again. A found coupon of another type reports not found.
    /// </summary>
    public void InputCoupon(string code)
    {
        TBCoupon _coupon = SingletonMonoBehaviour<TableManager>.Instance.GetCouponByCouponCode(code);

        if (_coupon != null && _coupon.CouponType == "Input")
        {
            if (!(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CouponUseage[_coupon.CouponCode]))
            {
                DateTime _currDate = UnbiasedTime.Instance.Now();
                if (_coupon.StartTime < _currDate && _currDate < _coupon.EndTime)
                {
                    if (_coupon.ItemType == "Item")
                    {
                        string _string = string.Empty;
                        string _caption = "Message";
                        // The title falls back to "Message" when the coupon's caption is empty.
                        if (_coupon.ItemCode == "FestivalPoint")
                        {
                            _string = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Festival") + " " + SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Point") + " : ";

                            if (!_coupon.Caption.Equals(string.Empty))
                            {
                                _caption = _coupon.Caption;
                            }

                            SingletonMonoBehaviour<GameManager>.Instance.AddItem(_coupon.ItemCode, _coupon.ItemValue);
                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CouponUseage[_coupon.CouponCode] = true;
                        }

                        if (_coupon.ItemCode == "Gold")
                        {
                            _string = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Gold") + " : ";

                            if (!_coupon.Caption.Equals(string.Empty))
                            {
                                _caption = _coupon.Caption;
                            }

                            SingletonMonoBehaviour<GameManager>.Instance.AddItem(_coupon.ItemCode, _coupon.ItemValue);
                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CouponUseage[_coupon.CouponCode] = true;
                        }

                        if (_coupon.ItemCode == "Ardor")
                        {
                            _string = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Ardor") + " : ";

                            if (!_coupon.Caption.Equals(string.Empty))
                            {
                                _caption = _coupon.Caption;
                            }

                            SingletonMonoBehaviour<GameManager>.Instance.AddItem(_coupon.ItemCode, _coupon.ItemValue);
                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CouponUseage[_coupon.CouponCode] = true;
                        }

                        if (_coupon.ItemCode == "AutoTouch")
                        {
                            _string = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Auto") + " : ";

                            if (!_coupon.Caption.Equals(string.Empty))
                            {
                                _caption = _coupon.Caption;
                            }

                            SingletonMonoBehaviour<GameManager>.Instance.AddItem(_coupon.ItemCode, _coupon.ItemValue);
                            SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CouponUseage[_coupon.CouponCode] = true;
                        }

                        // The save is scheduled even when the item code was unknown; in that case
                        // nothing was granted and not found is shown.
                        SaveDelayed();
                        if (!string.IsNullOrEmpty(_string))
                        {
                            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(string.Empty, _caption, _string + _coupon.ItemValue.ToString(), SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Coupon_ReceiveItem"));
                        }
                        else
                        {
                            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Coupon_E_NotFound"));
                        }
                    }
                    else
                    {
                        SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Coupon_E_NotFound"));
                    }
                }
                else
                {
                    SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Coupon_E_DateRange"));
                }
            }
            else
            {
                SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Coupon_E_Useage"));
            }
        }
        else if (_coupon == null)
        {
            // The table request is made only when the table is not loaded and the network is
            // reachable; the typed code is not retried afterwards.
            if (!SingletonMonoBehaviour<GameManager>.Instance.LoadCouponTable)
            {
                SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Error_Internet"));

                if (!SingletonMonoBehaviour<GameManager>.Instance.LoadCouponTable && Application.internetReachability != NetworkReachability.NotReachable)
                {
                    GoSheets.GetGoogleDocText(SingletonMonoBehaviour<GameManager>.Instance.CouponURL, "Coupon");
                }
            }
            else
            {
                SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Coupon_E_NotFound"));
            }
        }
        else
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Coupon_E_NotFound"));
        }
    }

    /// <summary>
    /// Opens the platform achievement screen only for an authenticated Play Games user, after
    /// closing the festival popup.
    /// </summary>
    public void ShowAcheivement()
    {
        if (GooglePlayGames.PlayGamesPlatform.Instance.localUser.authenticated)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.CloseFestival();
            GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI();
        }
    }

    /// <summary>
    /// Opens the weekly leaderboard screen under the same conditions.
    /// </summary>
    public void ShowLeaderboad()
    {
        if (GooglePlayGames.PlayGamesPlatform.Instance.localUser.authenticated)
        {
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.CloseFestival();
            GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUIForWeek();
        }
    }

    #endregion

    #region Reward

    /// <summary>
    /// Offers the review; OK runs GotoReview.
    /// </summary>
    void ReviePopup()
    {
        EventDelegate ok = new EventDelegate(this, "GotoReview");
        SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_GoReview"), "Message", string.Empty, string.Empty, "idle", ok, true);
    }

    /// <summary>
    /// Opens the store page and, whether or not a review is written, offers the reward after a
    /// short delay.
    /// </summary>
    public void GotoReview()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.citygame");
        StartCoroutine(OnReviewReward());
    }

    /// <summary>
    /// Waits one frame and two scaled seconds, then shows the reward dialog with the item name and
    /// amount filled into the caption's format string.
    /// </summary>
    IEnumerator OnReviewReward()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(2.0f);

        EventDelegate okEvent = new EventDelegate(this, "GetReviewReward");

        SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_ReviewReward"), SingletonMonoBehaviour<TableManager>.Instance.GetCaption(m_ReviewRewardItemName), m_ReviewRewardPoint), "Message", string.Empty, string.Empty, "idle", okEvent);
    }

    /// <summary>
    /// Grants the fixed review reward; each confirm of the dialog adds it once.
    /// </summary>
    public void GetReviewReward()
    {
        SingletonMonoBehaviour<GameManager>.Instance.AddItem(m_ReviewRewardItem, m_ReviewRewardPoint);
    }

    #endregion

    /// <summary>
    /// Sets the same flag a ruin sets, which halts Update, the caption loop, AutoSave and delayed
    /// saves.
    /// </summary>
    public void StopUpdate()
    {
        m_AlreadyDie = true;
    }

    #region OnApplication Pause / Quit

    /// <summary>
    /// On pause, it saves at once so the last logout time is current, pauses sounds and remembers
    /// the stopped music track. On resume, it plays that track again and resumes sounds. Vungle is
    /// told about both changes.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            SaveImmediate();
            SingletonMonoBehaviour<SoundManager>.Instance.Pause();
            m_LastBGM = SingletonMonoBehaviour<SoundManager>.Instance.StopBGM();
            Vungle.onPause();
        }
        else
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(m_LastBGM);
            SingletonMonoBehaviour<SoundManager>.Instance.Resum();
            Vungle.onResume();
        }
    }

    #endregion

    #region Shop Badge

    /// <summary>
    /// True when at least one Car entry in the Ardor vehicle shop is not in the owned list, is
    /// bought with Ardor, and costs no more than the current PassionPoint.
    /// </summary>
    public bool GetPossibleBuyCar()
    {
        List<string> _vList = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ArdorCarList;
        List<TBArdorVehicle> _list = SingletonMonoBehaviour<TableManager>.Instance.GetArdorShopVehicleList();
        for (int i = 0; i < _list.Count; i++)
        {
            bool _see = true;
            if (_list[i].Type == "Car")
            {
                for (int j = 0; j < _vList.Count; j++)
                {
                    if (_list[i].Idx == _vList[j])
                    {
                        _see = false;
                        break;
                    }
                }
            }
            else
            {
                _see = false;
            }

            if (_see)
            {
                if (_list[i].BuyType == "Ardor")
                {
                    if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint >= _list[i].BuyCost)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Same test for every vehicle type other than Car.
    /// </summary>
    public bool GetPossibleBuyEtcVehicle()
    {
        List<string> _vList = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ArdorCarList;
        List<TBArdorVehicle> _list = SingletonMonoBehaviour<TableManager>.Instance.GetArdorShopVehicleList();
        for (int i = 0; i < _list.Count; i++)
        {
            bool _see = true;
            if (_list[i].Type != "Car")
            {
                for (int j = 0; j < _vList.Count; j++)
                {
                    if (_list[i].Idx == _vList[j])
                    {
                        _see = false;
                        break;
                    }
                }
            }
            else
            {
                _see = false;
            }

            if (_see)
            {
                if (_list[i].BuyType == "Ardor")
                {
                    if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint >= _list[i].BuyCost)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    #endregion
    #endregion
}
