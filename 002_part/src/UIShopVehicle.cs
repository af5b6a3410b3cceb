/*
 * Builds and runs a four-tab shop screen: vehicles bought with ardor or rubies, other vehicles
 * gated by city level, an ETC tab of auto-tap items and ardor upgrades, and a ruby tab of store
 * products and rewarded ads. Init spawns every row once from the table data and binds each click
 * to a method given by name. SetToggle shows one tab and calls SetButtonLabel, which recomputes
 * prices, red shortage colouring and owned or max states from the user's current balances. Each
 * purchase is split into a Try method that checks and opens a confirm popup, and an Agree method
 * that checks again before it changes balances, saves and refreshes the tab. Update drives the ad
 * cooldown countdowns, and Popup rebuilds the ruby list and the notice markers each time the
 * screen opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 프로그램 개요 :
// 해당 프로그램은 UIShopVehicle 전체를 관리한다.

public class UIShopVehicle : UIMenu
{
    // 해당 UI
    public GameObject m_CarParent = null;

    /// <summary>
    /// Parent grid for the vehicle rows whose Type is exactly "Car"; SetArdorCarList spawns them
    /// here and SetArdorCarButton later redraws them through m_ArdorVehicleTrList.
    /// </summary>
    public UIGrid m_UIGridCar = null;

    /// <summary>
    /// Tab button for page 1. Init binds it to SetToggle with the argument 1, and SetToggle
    /// disables it while page 1 is the visible tab so the active tab cannot be clicked again.
    /// </summary>
    public UIButton m_UIButtonCar = null;

    /// <summary>
    /// Shown while page 1 is the active tab. m_CarOff is its counterpart, and every SetToggle
    /// branch sets the two to opposite states; the ETC, TSP and Ruby pairs below follow the same
    /// rule.
    /// </summary>
    public GameObject m_CarOn = null;

    public GameObject m_CarOff = null;

    /// <summary>
    /// Root object of page 3, the ETC tab. SetToggle activates it only for index 3, and all of the
    /// page 3 rows live under m_UIGridETC inside it.
    /// </summary>
    public GameObject m_ETCParent = null;

    /// <summary>
    /// Parent for every ETC row: the ardor ad button, the auto-tap items, the two auto upgrades,
    /// the two ardor-rate upgrades and the random ardor items, spawned in that order by Init.
    /// </summary>
    public UIGrid m_UIGridETC = null;

    public UIButton m_UIButtonETC = null;

    public GameObject m_ETCOn = null;

    public GameObject m_ETCOff = null;

    /// <summary>
    /// Root object of page 2, which holds every shop vehicle whose Type is anything other than
    /// "Car".
    /// </summary>
    public GameObject m_TSPParent = null;

    public UIGrid m_UIGridTSP = null;

    public UIButton m_UIButtonTSP = null;

    public GameObject m_TSPOn = null;

    public GameObject m_TSPOff = null;

    /// <summary>
    /// Root object of page 4. ButtonRemove reads its activeSelf and only hides the remove-ad button
    /// while this root is the active tab.
    /// </summary>
    public GameObject m_RubyParent = null;

    /// <summary>
    /// Parent for the remove-ad button, the ruby ad button and one row per ruby store product.
    /// </summary>
    public UIGrid m_UIGridRuby = null;

    public UIButton m_UIButtonRuby = null;

    public GameObject m_RubyOn = null;

    public GameObject m_RubyOff = null;

    /// <summary>
    /// Init binds this to the UIManager's CloseShopVehicle, so the close action does not go through
    /// any method of this class.
    /// </summary>
    public Transform m_CloseButton;

    /// <summary>
    /// Tab index passed to SetToggle from Init and Popup, using the same numbering as SetToggle: 1
    /// car, 2 TSP, 3 ETC, 4 Ruby.
    /// </summary>
    private int m_ActiveTab = 1;

    /// <summary>
    /// ETC row for the auto condition upgrade, returned by SpawnAuto and redrawn by SetAutoButton
    /// with the key ConditionUp.
    /// </summary>
    public Transform m_AutoCondition = null;

    /// <summary>
    /// Ardor price of the next condition level. Only SetAutoButton writes it, so it stays 0 until
    /// page 3 has been refreshed once; TryAutoConditionUpgrade and AgreeBuyCondition both compare
    /// PassionPoint against it.
    /// </summary>
    private long m_AutoConditionUpNeedPoint = 0;

    /// <summary>
    /// Level cap parsed from Auto_ConditionUp_MaxLevel in Init; a user level equal to or above it
    /// counts as maxed in the Try and Agree methods.
    /// </summary>
    private int m_AutoConditionMaxLevel = 0;

    public Transform m_AutoTime = null;

    /// <summary>
    /// Same role as m_AutoConditionUpNeedPoint for the TimeUp upgrade, written by SetAutoButton
    /// when it runs with the key TimeUp.
    /// </summary>
    private long m_AutoTimeUpNeedPoint = 0;

    /// <summary>
    /// Cap for AutoTimeLevel, parsed once in Init from Auto_TimeUp_MaxLevel.
    /// </summary>
    private int m_AutoTimeUpMaxLevel = 0;

    /// <summary>
    /// Auto-tap item rows keyed by shop Idx, filled by BuyAutoItemButtonSet. AutoItemButtonCostSet
    /// recolours only rows found here. Dictionary.Add throws on a repeated key, so the qualifying
    /// Idx values in the shop table must be unique.
    /// </summary>
    private Dictionary<string, Transform> m_AutoTrList = new Dictionary<string, Transform>();

    /// <summary>
    /// ETC row for the first ardor-rate upgrade, whose table keys carry no suffix and whose owned
    /// flag is UserInfo.ArdorAdditive.
    /// </summary>
    public Transform m_AdorGetPercent = null;

    /// <summary>
    /// Ardor cost of the first rate upgrade, parsed once in SpawnPoint and never recomputed
    /// afterwards, unlike the auto upgrade prices.
    /// </summary>
    private long m_ArdorUpNeedPoint = 0;

    /// <summary>
    /// ETC row for the second rate upgrade, whose table keys end in 2 and whose owned flag is
    /// UserInfo.ArdorAdditive2.
    /// </summary>
    public Transform m_AdorGetPercent2 = null;

    private long m_ArdorUpNeedPoint2 = 0;

    /// <summary>
    /// Random ardor item rows keyed by shop Idx, filled by BuyRandomArdorButtonSet and recoloured
    /// by ArdorItemButtonCostSet; the same unique-key rule as m_AutoTrList applies.
    /// </summary>
    private Dictionary<string, Transform> m_ArdorTrList = new Dictionary<string, Transform>();

    /// <summary>
    /// Rewarded ad button that grants ardor. It is the first ETC row and starts disabled until
    /// Update sees that the cooldown has passed.
    /// </summary>
    public Transform m_AdViewGetArdor = null;

    /// <summary>
    /// Ardor granted per completed ad, parsed from Ardor_AdViewGetCount and also shown on the
    /// button as its value.
    /// </summary>
    private long m_AdViewGetArdorPoint = 0;

    /// <summary>
    /// Countdown label inside the ardor ad button. Update runs the ardor countdown and the button
    /// enabling only while this label is active and enabled.
    /// </summary>
    private UILabel m_UILabelAdViewArdorTimer = null;

    /// <summary>
    /// Cooldown in seconds between ardor ad rewards, measured from UserInfo.AdViewArdorGetTime both
    /// in TryAdview and in Update.
    /// </summary>
    private int m_AdViewArdorTime = 0;

    /// <summary>
    /// Count of ETC rows spawned so far in Init. The ardor ad button is placed at zero and then
    /// bumps the count to 1; every later row takes the current value as its y coordinate and
    /// increments it, so rows get 1, 2, 3 and so on in spawn order.
    /// </summary>
    private int m_etcListCount = 0;

    /// <summary>
    /// Rewarded ad button that grants rubies, placed under the ruby grid.
    /// </summary>
    public Transform m_AdViewGetRuby = null;

    /// <summary>
    /// Rubies granted per completed ad, parsed from Ruby_AdViewGetCount.
    /// </summary>
    private long m_AdViewGetRubyPoint = 0;

    /// <summary>
    /// Countdown label of the ruby ad button; like the ardor label it gates Update's ruby
    /// countdown.
    /// </summary>
    private UILabel m_UILabelAdViewRubyTimer = null;

    /// <summary>
    /// Cooldown in seconds between ruby ad rewards, measured from UserInfo.AdViewRubyGetTime.
    /// </summary>
    private int m_AdViewRubyTime = 0;

    /// <summary>
    /// Number of ruby product rows spawned. Once it is above zero, SetRubyList returns early, so
    /// reopening the shop does not spawn the rows a second time.
    /// </summary>
    private int m_RubylistCount = 0;

    /// <summary>
    /// Remove-ad row spawned in Init under the ruby grid. SetRubyList fills its price and click
    /// handler, and ButtonRemove hides it once ads are turned off.
    /// </summary>
    private Transform m_RemoveAdButton = null; 

    /// <summary>
    /// Shop vehicles as loaded by SetArdorCarList, reordered so all Car entries come first in table
    /// order and the other vehicles follow sorted by CityLevel.
    /// </summary>
    private List<TBArdorVehicle> m_ArdorVehicleList = new List<TBArdorVehicle>();

    /// <summary>
    /// One spawned row per vehicle, added in the same order as m_ArdorVehicleList. Each row's name
    /// is the vehicle Idx, which SetArdorCarButton uses as its lookup key.
    /// </summary>
    private List<Transform> m_ArdorVehicleTrList = new List<Transform>();

    /// <summary>
    /// Tint for the vehicle sprite of owned vehicles; SetArdorCarButton applies it, and the next
    /// field is used for vehicles not yet owned.
    /// </summary>
    public Color m_UIColorNormalArdorSpriteTint;

    public Color m_UIColorInvisibleArdorSpriteTint;

    /// <summary>
    /// Title background tints, chosen by ownership in the same way as the sprite tints.
    /// </summary>
    public Color m_UIColorNormalTitleBG;

    public Color m_UIColorInvisibleTitleBG;

    /// <summary>
    /// Notice marker on the car tab, shown when GameController.GetPossibleBuyCar is true when the
    /// shop opens and again 0.1 seconds later.
    /// </summary>
    public GameObject CarNotice;

    /// <summary>
    /// Notice marker on the other-vehicle tab, driven by GameController.GetPossibleBuyEtcVehicle.
    /// </summary>
    public GameObject EtcVehicleNotice;

    private void Start()
    {
    }

    // UI 초기화
    public override void Init()
    {
        // Each tab binds by method name with an int argument, so SetToggle receives 1 to 4;
        // renaming SetToggle means changing these strings as well.
        MUtil.AddNGUIButtonOnClickEvent(m_UIButtonCar, this, "SetToggle", typeof(int), 1, false);
        MUtil.AddNGUIButtonOnClickEvent(m_UIButtonTSP, this, "SetToggle", typeof(int), 2, false);
        MUtil.AddNGUIButtonOnClickEvent(m_UIButtonETC, this, "SetToggle", typeof(int), 3, false);
        MUtil.AddNGUIButtonOnClickEvent(m_UIButtonRuby, this, "SetToggle", typeof(int), 4, false);

        // int.Parse throws if the table value is missing or not a number, which would end Init
        // before any row has been spawned.
        m_AutoConditionMaxLevel = int.Parse(TableManager.Instance.GetBasic("Auto_ConditionUp_MaxLevel"));

        m_AutoTimeUpMaxLevel = int.Parse(TableManager.Instance.GetBasic("Auto_TimeUp_MaxLevel"));

        // 광고 보고 열정 얻기
        m_AdViewArdorTime = int.Parse(TableManager.Instance.GetBasic("Ardor_AdviewTime"));

        // The ardor ad button is spawned first so it leads the ETC rows; the counter is bumped
        // only after its labels are set up.
        m_AdViewGetArdor = SpawnManager.Instance.Spawn("UI", "UIButton_AD_Ardor", DirectoryPath.Prefabs_UI, m_UIGridETC.transform);

        m_AdViewGetArdor.position = Vector3.zero;

        m_AdViewGetArdor.localScale = Vector3.one;

        m_AdViewGetArdorPoint = long.Parse(TableManager.Instance.GetBasic("Ardor_AdViewGetCount"));

        MUtil.FindChildCompoenet<UILabel>(m_AdViewGetArdor, "UILabelTitle").text = TableManager.Instance.GetCaption("Name_Free", string.Empty);

        MUtil.FindChildCompoenet<UILabel>(m_AdViewGetArdor, "UILabelDiscription").text = TableManager.Instance.GetCaption("AdView_GetArdor", string.Empty);

        // Kept as a field so Update can write the countdown every frame without searching the
        // button's children again.
        m_UILabelAdViewArdorTimer = MUtil.FindChildCompoenet<UILabel>(m_AdViewGetArdor, "UILabelCountDown");

        MUtil.FindChildCompoenet<UILabel>(m_AdViewGetArdor, "UILabelCostPoint").text = m_AdViewGetArdorPoint.ToString();

        // The click goes through TryAdview with the string ardor, which checks the cooldown again
        // before any ad is requested.
        MUtil.AddNGUIButtonOnClickEvent(m_AdViewGetArdor, this, "TryAdview",typeof(string),"ardor", false);

        // Starts disabled. Update enables it once the cooldown has passed, and only while its
        // countdown label is active, so only while page 3 is visible.
        m_AdViewGetArdor.GetComponent<UIButton>().isEnabled = false;

        m_etcListCount++;

        // 오토 버튼 구매 아이템 추가, 리스트
        BuyAutoItemButtonSet();

        // 도구 상점 버튼 세팅
        // 오토 조건 완화
        m_AutoCondition = SpawnAuto(m_etcListCount++, "ConditionUp");

        // 오토 버튼 간격 감소
        m_AutoTime = SpawnAuto(m_etcListCount++, "TimeUp");

        // 열정획득률 증가
        m_AdorGetPercent = SpawnPoint(m_etcListCount++, string.Empty);

        // Second rate upgrade row: the suffix 2 selects its table keys and binds it to
        // TryArdorAdditive with the value 2.
        m_AdorGetPercent2 = SpawnPoint(m_etcListCount++, "2");

        // 열정 삽입 아이템 추가, 리스트
        BuyRandomArdorButtonSet();

        // 차량 상점 토글 세팅
        SetToggle(m_ActiveTab = 1);

        // 열정 차량 상점 세팅
        SetArdorCarList();

        //광고 제거
        m_RemoveAdButton = SpawnManager.Instance.Spawn("UI", "UIButtonNoAd", DirectoryPath.Prefabs_UI, m_UIGridRuby.transform);

        // The remove-ad button must exist before SetRubyList runs below, because SetRubyList and
        // ButtonRemove both dereference m_RemoveAdButton.
        m_RemoveAdButton.position = Vector3.zero;

        m_RemoveAdButton.localScale = Vector3.one;
        
        MUtil.FindChildCompoenet<UILabel>(m_RemoveAdButton, "UILabelTitle").text = TableManager.Instance.GetCaption("RemoveAd_Title", string.Empty);
        
        MUtil.FindChildCompoenet<UILabel>(m_RemoveAdButton, "UILabelDescription").text = TableManager.Instance.GetCaption("RemoveAd_Description", string.Empty);

        // 광고보고 루비 얻기
        m_AdViewRubyTime = int.Parse(TableManager.Instance.GetBasic("Ruby_AdviewTime"));

        // Unlike the ardor button this one is not disabled here; Update sets its state on the
        // first frame its countdown label is active.
        m_AdViewGetRuby = SpawnManager.Instance.Spawn("UI", "UIButton_AD_Ruby", DirectoryPath.Prefabs_UI, m_UIGridRuby.transform);

        m_AdViewGetRuby.position = new Vector3(0, 1, 0);

        m_AdViewGetRuby.localScale = Vector3.one;

        m_AdViewGetRubyPoint = long.Parse(TableManager.Instance.GetBasic("Ruby_AdViewGetCount"));

        MUtil.FindChildCompoenet<UILabel>(m_AdViewGetRuby, "UILabelTitle").text = TableManager.Instance.GetCaption("Name_Free", string.Empty);

        MUtil.FindChildCompoenet<UILabel>(m_AdViewGetRuby, "UILabelDiscription").text = TableManager.Instance.GetCaption("AdView_GetRuby", string.Empty);

        m_UILabelAdViewRubyTimer = MUtil.FindChildCompoenet<UILabel>(m_AdViewGetRuby, "UILabelCountDown");

        MUtil.FindChildCompoenet<UILabel>(m_AdViewGetRuby, "UILabelCostPoint").text = m_AdViewGetRubyPoint.ToString();

        // Routed through TryAdview with the string ruby, which applies the ruby cooldown.
        MUtil.AddNGUIButtonOnClickEvent(m_AdViewGetRuby, this, "TryAdview",typeof(string), "ruby", false);

        // 루비 상점 세팅
        SetRubyList();

        MUtil.AddNGUIButtonOnClickEvent(m_CloseButton, GameManager.Instance.UIManager, "CloseShopVehicle");

        // The screen is left inactive once every row is built; all later refreshes happen through
        // Popup and SetToggle.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Routes an ad button click by target. The time since the last reward of that kind, taken from
    /// UnbiasedTime, must reach the table cooldown; otherwise no ad is shown and the button is
    /// disabled. Example: cooldown 300 and last reward 120 seconds ago gives 120 below 300, so the
    /// click only disables the button. Any target other than ardor or ruby does nothing.
    /// </summary>
    private void TryAdview(string target)
    {
        if(target == "ardor")
        {
            if ((UnbiasedTime.Instance.Now() - GameManager.Instance.UserInfo.AdViewArdorGetTime).TotalSeconds >= m_AdViewArdorTime)
            {
                UnityAdsArdor();
            }
            else
            {
                // Disabling here covers a click that arrives before Update has caught up; Update
                // enables the button again once the time has passed.
                m_AdViewGetArdor.GetComponent<UIButton>().isEnabled = false;
            }
        }
        else if (target == "ruby")
        {
            if ((UnbiasedTime.Instance.Now() - GameManager.Instance.UserInfo.AdViewRubyGetTime).TotalSeconds >= m_AdViewRubyTime)
            {
                UnityAdsRuby();
            }
            else
            {
                m_AdViewGetRuby.GetComponent<UIButton>().isEnabled = false;
            }
        }
    }

    // 해당 UI 유니티 광고 보여주기
    public void UnityAdsArdor()
    {
        //광고 갔다와도 게임 계속됨 방지
        if (GameManager.Instance.GameController.m_IsOnAd == false)
        {
            // Unity Ads is tried first with the rewardedVideo placement and Vungle is the
            // fallback; when neither has an ad ready the user only sees the Msg_AdViewLimit
            // message. Nothing happens at all while m_IsOnAd is already set.
            if (UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo"))
            {
                // Time scale is set close to zero rather than to zero while the ad plays, and
                // m_IsOnAd blocks another ad request; ArdorCallBack undoes both for every result.
                Time.timeScale = 0.001f;
                GameManager.Instance.GameController.m_IsOnAd = true;

                // The result callback receives Finished, Skipped or Failed, and only Finished
                // grants the reward.
                var options = new UnityEngine.Advertisements.ShowOptions { resultCallback = ArdorCallBack };

                UnityEngine.Advertisements.Advertisement.Show("rewardedVideo", options);
            }
            else if (Vungle.isAdvertAvailable()) //Vungle Ads 
            {
                //광고 갔다와도 게임 계속됨 방지
                Time.timeScale = 0.001f;
                GameManager.Instance.GameController.m_IsOnAd = true;

                // The handler is added just before playing, and OnVungleFinishedEventArdor removes
                // itself afterwards, so one Vungle ad grants at most one ardor reward.
                Vungle.onAdFinishedEvent += OnVungleFinishedEventArdor;

                Dictionary<string, object> options = new Dictionary<string, object>();
                options.Add("orientation", true);
                options.Add("large", false);

                Vungle.playAdWithOptions(options);
            }
            else
            {
                // Neither network is ready, so no time scale or m_IsOnAd change is made.
                GameManager.Instance.UIManager.PopTextMessage(TableManager.Instance.GetCaption("Msg_AdViewLimit", string.Empty), string.Empty, string.Empty, string.Empty, "idle");
            }
        }
    }
    /// <summary>
    /// Unity Ads result handler for the ardor ad. It restores normal time and clears m_IsOnAd for
    /// every result, so a skipped or failed ad also resumes the game. On Finished it stamps the
    /// reward time first, which restarts the cooldown, then adds the ardor, disables the button,
    /// checks the ad-view achievement and sends the analytics event.
    /// </summary>
    private void ArdorCallBack(UnityEngine.Advertisements.ShowResult result)
    {
        GameManager.Instance.GameController.m_IsOnAd = false; //광고 다시 봐도 게임 계속됨 방지
        Time.timeScale = 1f;
        switch (result)
        {
            case UnityEngine.Advertisements.ShowResult.Finished:
                GameManager.Instance.UserInfo.AdViewArdorGetTime = UnbiasedTime.Instance.Now();
                GameManager.Instance.AddItem("Ardor", m_AdViewGetArdorPoint);
                // Disabled right away; Update keeps it disabled until the cooldown stamped above
                // has run out.
                m_AdViewGetArdor.GetComponent<UIButton>().isEnabled = false;
                GameManager.Instance.GameController.CheckAdsViewAchivement();
                // The third argument is RevivalCount minus one as text, the same pattern used by
                // every analytics call in this class.
                AnalyticsManager.Instance.SendEvent("광고보기", "열정획득", (GameManager.Instance.UserInfo.RevivalCount - 1).ToString(), 1, false, "0");
                break;
            case UnityEngine.Advertisements.ShowResult.Failed:
                break;
            case UnityEngine.Advertisements.ShowResult.Skipped:
                break;           
        }
    }
    /// <summary>
    /// Vungle counterpart of ArdorCallBack: a completed view grants the same reward and starts the
    /// same cooldown, while any other outcome only restores time and clears m_IsOnAd.
    /// </summary>
    private void OnVungleFinishedEventArdor(AdFinishedEventArgs arg)
    {
        GameManager.Instance.GameController.m_IsOnAd = false; //광고 다시 봐도 게임 계속됨 방지
        Time.timeScale = 1f;
        if (arg.IsCompletedView)
        {
            GameManager.Instance.UserInfo.AdViewArdorGetTime = UnbiasedTime.Instance.Now();
            GameManager.Instance.AddItem("Ardor", m_AdViewGetArdorPoint);
            m_AdViewGetArdor.GetComponent<UIButton>().isEnabled = false;
            GameManager.Instance.GameController.CheckAdsViewAchivement();
            AnalyticsManager.Instance.SendEvent("광고보기", "열정획득", (GameManager.Instance.UserInfo.RevivalCount - 1).ToString(), 1, false, "0");
        }
        // Removing the handler whatever the outcome keeps later Vungle ads, including ruby ones,
        // from also granting ardor.
        Vungle.onAdFinishedEvent -= OnVungleFinishedEventArdor;
    }

    // 해당 UI 유니티 광고 보여주기
    public void UnityAdsRuby()
    {
        // Same flow as UnityAdsArdor, with RubyCallBack and OnVungleFinishedEventRuby as the
        // result handlers and the same time scale and m_IsOnAd guard.
        if (GameManager.Instance.GameController.m_IsOnAd == false)
        {
            if (UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo"))
            {
                Time.timeScale = 0.001f;
                GameManager.Instance.GameController.m_IsOnAd = true;

                var options = new UnityEngine.Advertisements.ShowOptions { resultCallback = RubyCallBack };

                UnityEngine.Advertisements.Advertisement.Show("rewardedVideo", options);
            }
            else if (Vungle.isAdvertAvailable()) //Vungle Ads 
            {
                //광고 갔다와도 게임 계속됨 방지
                Time.timeScale = 0.001f;
                GameManager.Instance.GameController.m_IsOnAd = true;

                // Subscribed only for this ad; OnVungleFinishedEventRuby removes it again when the
                // ad ends.
                Vungle.onAdFinishedEvent += OnVungleFinishedEventRuby;

                Dictionary<string, object> options = new Dictionary<string, object>();
                options.Add("orientation", true);
                options.Add("large", false);

                Vungle.playAdWithOptions(options);
            }
            else
            {
                GameManager.Instance.UIManager.PopTextMessage(TableManager.Instance.GetCaption("Msg_AdViewLimit", string.Empty), string.Empty, string.Empty, string.Empty, "idle");
            }
        }
    }

    // 토글 페이지에 따라 버튼 정보 세팅하기
    private void SetButtonLabel(int page)
    {
        // Refresh for the page just shown. Pages 1 and 2 share SetArdorCarButton, which redraws
        // car and TSP rows alike. Page 3 recomputes the auto prices, the rate-upgrade states and
        // the item cost colours from current balances. Page 4 needs nothing here because the ruby
        // rows are rebuilt in Popup.
        switch (page)
        {
            case 1:
                SetArdorCarButton();
                break;
            case 2:
                SetArdorCarButton();
                break;
            case 3:
                // 오토 버튼 세팅 (조건완화, 간격감소)
                SetAutoButton(m_AutoCondition, "ConditionUp");

                SetAutoButton(m_AutoTime, "TimeUp");

                // 열정획득률 증가
                SetPointButton(m_AdorGetPercent, GameManager.Instance.UserInfo.ArdorAdditive, m_ArdorUpNeedPoint);

                // The owned flags choose between the owned label and a priced button; the prices
                // are the fields SpawnPoint set when the rows were built.
                SetPointButton(m_AdorGetPercent2, GameManager.Instance.UserInfo.ArdorAdditive2, m_ArdorUpNeedPoint2);

                // Recolours the auto-tap item costs against the ruby balance as it is now.
                AutoItemButtonCostSet();

                // 열정 획득 버튼 세팅
                ArdorItemButtonCostSet();
                break;
            case 4:
                break;
        }
    }

    /// <summary>
    /// Ruby counterpart of ArdorCallBack: it restores time and clears m_IsOnAd on every result, and
    /// only when the ad finished does it stamp AdViewRubyGetTime to start the next cooldown and
    /// grant m_AdViewGetRubyPoint rubies.
    /// </summary>
    private void RubyCallBack(UnityEngine.Advertisements.ShowResult result)
    {
        GameManager.Instance.GameController.m_IsOnAd = false; //광고 다시 봐도 게임 계속됨 방지
        Time.timeScale = 1f;
        switch (result)
        {
            case UnityEngine.Advertisements.ShowResult.Finished:
                GameManager.Instance.UserInfo.AdViewRubyGetTime = UnbiasedTime.Instance.Now();
                GameManager.Instance.AddItem("Ruby", m_AdViewGetRubyPoint);
                m_AdViewGetRuby.GetComponent<UIButton>().isEnabled = false;
                GameManager.Instance.GameController.CheckAdsViewAchivement();
                AnalyticsManager.Instance.SendEvent("광고보기", "루비획득", (GameManager.Instance.UserInfo.RevivalCount - 1).ToString(), 1, false, "0");
                break;
            case UnityEngine.Advertisements.ShowResult.Failed:
                break;
            case UnityEngine.Advertisements.ShowResult.Skipped:
                break;            
        }
    }
    /// <summary>
    /// Vungle counterpart of RubyCallBack; a completed view grants the rubies and the handler
    /// unsubscribes itself whatever the outcome.
    /// </summary>
    private void OnVungleFinishedEventRuby(AdFinishedEventArgs arg)
    {
        GameManager.Instance.GameController.m_IsOnAd = false; //광고 다시 봐도 게임 계속됨 방지
        Time.timeScale = 1f;
        if (arg.IsCompletedView)
        {
            GameManager.Instance.UserInfo.AdViewRubyGetTime = UnbiasedTime.Instance.Now();
            GameManager.Instance.AddItem("Ruby", m_AdViewGetRubyPoint);
            m_AdViewGetRuby.GetComponent<UIButton>().isEnabled = false;
            GameManager.Instance.GameController.CheckAdsViewAchivement();
            AnalyticsManager.Instance.SendEvent("광고보기", "루비획득", (GameManager.Instance.UserInfo.RevivalCount - 1).ToString(), 1, false, "0");
        }
        Vungle.onAdFinishedEvent -= OnVungleFinishedEventRuby;
    }

    // 오토 버튼 구매하기 UI 생성
    private void BuyAutoItemButtonSet()
    {
        // Spawns one ETC row per shop entry whose Item is Auto, whose Value is not zero and whose
        // Idx is not count_Auto01. Each row shows Value as the item count and Cost in rubies, and
        // stores the row in m_AutoTrList under its Idx.
        List<TBShop> shopList = TableManager.Instance.GetShopTableList();

        int shopCount = shopList.Count;

        if(shopCount > 0)
        {
            for (int i = 0; i < shopCount; i++)
            {
                if(shopList[i].Item.Equals("Auto"))
                {
                    if(shopList[i].Value != 0)
                    {
                        if(shopList[i].Idx!="count_Auto01")
                        {
                            Transform tr = SpawnManager.Instance.Spawn("UI", "UIButtonArdorAutoBuy", DirectoryPath.Prefabs_UI, m_UIGridETC.transform);

                            // Takes the next ETC slot as its y coordinate; the post-increment
                            // leaves the counter ready for the following row.
                            tr.localPosition = new Vector3(0, m_etcListCount++, 0);

                            tr.localScale = Vector3.one;

                            MUtil.FindChildCompoenet<UILabel>(tr, "UILabelTitle").text = TableManager.Instance.GetCaption("Ruby_Buy_Auto", string.Empty);

                            MUtil.FindChildCompoenet<UILabel>(tr, "UILabelButtonName").text = TableManager.Instance.GetCaption("Name_Auto_English", string.Empty);

                            MUtil.FindChildCompoenet<UILabel>(tr, "UILabelButtonNameSmall").text = TableManager.Instance.GetCaption("Name_Auto_English", string.Empty);

                            MUtil.FindChildCompoenet<UILabel>(tr, "UILabelItemCount").text = shopList[i].Value.ToString();

                            string buycolor = string.Empty;

                            // [ff0000] is an NGUI colour tag placed before the number so the cost
                            // renders red when rubies are short; an empty prefix keeps the
                            // prefab's colour.
                            if(GameManager.Instance.UserInfo.Ruby < shopList[i].Cost)
                            {
                                buycolor = "[ff0000]";
                            }

                            MUtil.FindChildCompoenet<UILabel>(tr, "UILabelCostPoint").text = buycolor + shopList[i].Cost.ToString();

                            // The row's Idx is the click argument, so TryBuyAutoItem looks up the
                            // same table row when the button is pressed.
                            MUtil.AddNGUIButtonOnClickEvent(tr, this, "TryBuyAutoItem", typeof(string), shopList[i].Idx, false);

                            m_AutoTrList.Add(shopList[i].Idx, tr);
                        }
                    }
                }
            }
        }
    }

    // 오토 버튼 구매하기 가격 비교
    private void AutoItemButtonCostSet()
    {
        // Walks the shop table again with the same Auto and Value filters and only touches rows
        // present in m_AutoTrList, so the excluded count_Auto01 entry is skipped. Only the cost
        // text changes. Example: Cost 50 with 30 rubies gives [ff0000]50, with 60 rubies plain 50.
        List<TBShop> shopList = TableManager.Instance.GetShopTableList();

        int shopCount = shopList.Count;

        for (int i = 0; i < shopCount; i++)
        {
            if (shopList[i].Item.Equals("Auto"))
            {
                if (shopList[i].Value != 0)
                {
                    if (m_AutoTrList.ContainsKey(shopList[i].Idx))
                    {
                        string buycolor = string.Empty;

                        if (GameManager.Instance.UserInfo.Ruby < shopList[i].Cost)
                        {
                            buycolor = "[ff0000]";
                        }

                        MUtil.FindChildCompoenet<UILabel>(m_AutoTrList[shopList[i].Idx], "UILabelCostPoint").text = buycolor + shopList[i].Cost.ToString();
                    }
                }
            }
        }
    }

    // 오토 버튼 구매하기 클릭 시
    private void TryBuyAutoItem(string idx)
    {
        // First step of an auto-tap purchase: a missing table row or too few rubies shows a
        // message and stops; otherwise a confirm popup opens whose agree button calls
        // AgreeBuyAutoItem with the same Idx.
        TBShop tableShop = TableManager.Instance.GetShop(idx);

        if(tableShop == null)
        {
            GameManager.Instance.UIManager.PopTextMessage(TableManager.Instance.GetCaption("Msg_NotFoundItem", string.Empty), string.Empty, string.Empty, string.Empty, "idle");

            return;
        }

        if(GameManager.Instance.UserInfo.Ruby < tableShop.Cost)
        {
            // The shortage message receives the missing amount; for example Cost 50 with 30 rubies
            // puts 20 into the text.
            var lackCount = tableShop.Cost - GameManager.Instance.UserInfo.Ruby;
            GameManager.Instance.UIManager.PopTextMessage(string.Format(TableManager.Instance.GetCaption("Msg_Ruby_E_Shortage", string.Empty), lackCount), string.Empty, string.Empty, string.Empty, "idle");

            return;
        }

        // The agree delegate names its target by string and parameters[0] is filled with the Idx,
        // so AgreeBuyAutoItem has to keep a single string parameter.
        EventDelegate agreeDelegate = new EventDelegate(this, "AgreeBuyAutoItem");

        EventDelegate.Parameter paramIdx = new EventDelegate.Parameter();

        paramIdx.value = idx;

        paramIdx.expectedType = typeof(string);

        agreeDelegate.parameters[0] = paramIdx;

        // Cancelling only closes the message through the UIManager; no state changes.
        EventDelegate popupDelegate = new EventDelegate(GameManager.Instance.UIManager, "CloseTextMessage");

        GameManager.Instance.UIManager.PopTextMessage(string.Empty, TableManager.Instance.GetCaption("Msg_Title_ItemBuy", string.Empty), string.Format(TableManager.Instance.GetCaption("Msg_Ruby_Buy", string.Empty), tableShop.Cost), TableManager.Instance.GetCaption("Name_Auto", string.Empty) + tableShop.Value.ToString(), "idle", agreeDelegate, true, popupDelegate);
    }

    // 오토 버튼 구매하기 확인에서 사용
    private void AgreeBuyAutoItem(string idx)
    {
        // Runs when the confirm popup is accepted, which can be after balances changed, so it
        // repeats the lookup and the ruby check before changing any value.
        TBShop tableShop = TableManager.Instance.GetShop(idx);

        if (tableShop == null)
        {
            GameManager.Instance.UIManager.PopTextMessage(TableManager.Instance.GetCaption("Msg_NotFoundItem", string.Empty), string.Empty, string.Empty, string.Empty, "idle");

            return;
        }

        if (GameManager.Instance.UserInfo.Ruby < tableShop.Cost)
        {
            var lackCount = tableShop.Cost - GameManager.Instance.UserInfo.Ruby;
            GameManager.Instance.UIManager.PopTextMessage(string.Format(TableManager.Instance.GetCaption("Msg_Ruby_E_Shortage", string.Empty), lackCount), string.Empty, string.Empty, string.Empty, "idle");

            return;
        }

        // Grants AutoTouch first and then takes the rubies; both go through GameManager.AddItem,
        // with the cost passed as a negative amount.
        GameManager.Instance.AddItem("AutoTouch", tableShop.Value);

        GameManager.Instance.AddItem("Ruby", -tableShop.Cost);

        // SaveDelayed comes after both balance changes so the purchase is part of the next save.
        GameManager.Instance.GameController.SaveDelayed();

        SoundManager.Instance.PlayOneShot("UpgradeComplete");

        GameManager.Instance.GameController.UpdateMission("ArdorShopBuy");

        AnalyticsManager.Instance.SendEvent("오토구매", tableShop.Value.ToString(), (GameManager.Instance.UserInfo.RevivalCount - 1).ToString(), 1, false, "0");

        GameManager.Instance.UIManager.PopTextMessage(string.Empty, TableManager.Instance.GetCaption("Msg_Title_ItemBuy", string.Empty), string.Format(TableManager.Instance.GetCaption("Msg_ItemBuy", string.Empty), TableManager.Instance.GetCaption("Name_Auto", string.Empty), tableShop.Value.ToString()), string.Empty, "idle");

        // Refreshes page 3 so every cost colour reflects the reduced ruby balance.
        SetButtonLabel(3);
    }

    // 열정 삽입 버튼 구매하기 UI 생성
    private void BuyRandomArdorButtonSet()
    {
        // Spawns one ETC row per shop entry whose Item is Ardor and whose Min and Max are both
        // non-zero, showing the range and the ruby cost, and stores each row in m_ArdorTrList
        // under its Idx.
        List<TBShop> shopList = TableManager.Instance.GetShopTableList();

        int shopCount = shopList.Count;

        if (shopCount > 0)
        {
            for (int i = 0; i < shopCount; i++)
            {
                if (shopList[i].Item.Equals("Ardor"))
                {
                    if (shopList[i].Min != 0 && shopList[i].Max != 0)
                    {
                        Transform tr = SpawnManager.Instance.Spawn("UI", "UIButtonArdorPointPluck", DirectoryPath.Prefabs_UI, m_UIGridETC.transform);

                        tr.localPosition = new Vector3(0, m_etcListCount++, 0);

                        tr.localScale = Vector3.one;

                        MUtil.FindChildCompoenet<UILabel>(tr, "UILabelTitle").text = TableManager.Instance.GetCaption("Ruby_Buy_Ardor", string.Empty);

                        MUtil.FindChildCompoenet<UILabel>(tr, "UILabelDiscription").text = TableManager.Instance.GetCaption("Name_GetRandom", string.Empty);

                        MUtil.FindChildCompoenet<UILabel>(tr, "UILabelMinValue").text = shopList[i].Min.ToString();

                        MUtil.FindChildCompoenet<UILabel>(tr, "UILabelMaxValue").text = shopList[i].Max.ToString();

                        string buycolor = string.Empty;

                        if (GameManager.Instance.UserInfo.Ruby < shopList[i].Cost)
                        {
                            buycolor = "[ff0000]";
                        }

                        MUtil.FindChildCompoenet<UILabel>(tr, "UILabelCostPoint").text = buycolor + shopList[i].Cost.ToString();

                        // The Idx is passed to TryBuyArdorPoint so the click works from the same
                        // table row.
                        MUtil.AddNGUIButtonOnClickEvent(tr, this, "TryBuyArdorPoint", typeof(string), shopList[i].Idx, false);

                        m_ArdorTrList.Add(shopList[i].Idx, tr);
                    }
                }
            }
        }
    }

    // 열정 삽입 버튼 구매하기 가격 비교
    private void ArdorItemButtonCostSet()
    {
        // Same recolouring as AutoItemButtonCostSet for the random ardor rows, using the Item and
        // Min and Max filter that created them.
        List<TBShop> shopList = TableManager.Instance.GetShopTableList();

        int shopCount = shopList.Count;

        for (int i = 0; i < shopCount; i++)
        {
            if (shopList[i].Item.Equals("Ardor"))
            {
                if (shopList[i].Min != 0 && shopList[i].Max != 0)
                {
                    if (m_ArdorTrList.ContainsKey(shopList[i].Idx))
                    {
                        string buycolor = string.Empty;

                        if (GameManager.Instance.UserInfo.Ruby < shopList[i].Cost)
                        {
                            buycolor = "[ff0000]";
                        }

                        MUtil.FindChildCompoenet<UILabel>(m_ArdorTrList[shopList[i].Idx], "UILabelCostPoint").text = buycolor + shopList[i].Cost.ToString();
                    }
                }
            }
        }
    }

    // 열정 삽입 버튼 구매하기 클릭 시
    private void TryBuyArdorPoint(string idx)
    {
        // First step of a random ardor purchase. After the lookup and ruby checks it opens a
        // confirm popup that shows the range as Min~Max and whose agree button calls
        // AgreeBuyArdorItem with the Idx.
        TBShop tableShop = TableManager.Instance.GetShop(idx);

        if (tableShop == null)
        {
            GameManager.Instance.UIManager.PopTextMessage(TableManager.Instance.GetCaption("Msg_NotFoundItem", string.Empty), string.Empty, string.Empty, string.Empty, "idle");

            return;
        }

        if (GameManager.Instance.UserInfo.Ruby < tableShop.Cost)
        {
            var lackCount = tableShop.Cost - GameManager.Instance.UserInfo.Ruby;
            GameManager.Instance.UIManager.PopTextMessage(string.Format(TableManager.Instance.GetCaption("Msg_Ruby_E_Shortage", string.Empty), lackCount), string.Empty, string.Empty, string.Empty, "idle");

            return;
        }

        EventDelegate agreeDelegate = new EventDelegate(this, "AgreeBuyArdorItem");

        EventDelegate.Parameter paramIdx = new EventDelegate.Parameter();

        paramIdx.value = idx;

        paramIdx.expectedType = typeof(string);

        agreeDelegate.parameters[0] = paramIdx;

        EventDelegate popupDelegate = new EventDelegate(GameManager.Instance.UIManager, "CloseTextMessage");

        GameManager.Instance.UIManager.PopTextMessage(string.Empty, TableManager.Instance.GetCaption("Msg_Title_ItemBuy", string.Empty), string.Format(TableManager.Instance.GetCaption("Msg_Ruby_Buy", string.Empty), tableShop.Cost), TableManager.Instance.GetCaption("Name_Ardor", string.Empty) + tableShop.Min.ToString() + "~" + tableShop.Max.ToString(), "idle", agreeDelegate, true, popupDelegate);
    }

    // 열정 버튼 구매하기 확인에서 사용
    private void AgreeBuyArdorItem(string idx)
    {
        // Repeats the lookup and ruby checks, then draws an amount from Min and Max through
        // MUtil.RandomLong, grants it as ardor and takes the ruby cost.
        TBShop tableShop = TableManager.Instance.GetShop(idx);

        if (tableShop == null)
        {
            GameManager.Instance.UIManager.PopTextMessage(TableManager.Instance.GetCaption("Msg_NotFoundItem", string.Empty), string.Empty, string.Empty, string.Empty, "idle");

            return;
        }

        if (GameManager.Instance.UserInfo.Ruby < tableShop.Cost)
        {
            var lackCount = tableShop.Cost - GameManager.Instance.UserInfo.Ruby;
            GameManager.Instance.UIManager.PopTextMessage(string.Format(TableManager.Instance.GetCaption("Msg_Ruby_E_Shortage", string.Empty), lackCount), string.Empty, string.Empty, string.Empty, "idle");

            return;
        }

        // The drawn amount is kept so the result popup shows exactly what was granted.
        long plusardor = MUtil.RandomLong(tableShop.Min, tableShop.Max);

        GameManager.Instance.AddItem("Ardor", plusardor);

        GameManager.Instance.AddItem("Ruby", -tableShop.Cost);

        GameManager.Instance.GameController.SaveDelayed();

        SoundManager.Instance.PlayOneShot("UpgradeComplete");

        GameManager.Instance.GameController.UpdateMission("ArdorShopBuy");

        // The analytics label records the range, not the amount actually drawn.
        AnalyticsManager.Instance.SendEvent("열정구매", tableShop.Min.ToString() + "~" + tableShop.Max.ToString(), (GameManager.Instance.UserInfo.RevivalCount - 1).ToString(), 1, false, "0");

        GameManager.Instance.UIManager.PopTextMessage(string.Empty, TableManager.Instance.GetCaption("Msg_Title_ItemBuy", string.Empty), string.Format(TableManager.Instance.GetCaption("Msg_ItemPluck", string.Empty), TableManager.Instance.GetCaption("Name_Ardor", string.Empty), plusardor.ToString()), string.Empty, "idle");

        SetButtonLabel(3);
    }

    // 루비 상점 세팅
    private void SetRubyList()
    {
        // ButtonRemove runs on every call, before the early returns, so the remove-ad button is
        // hidden whenever ads are already off and the ruby tab is the active one.
        ButtonRemove();

        // Ruby rows are spawned only once; after the first successful build only the ButtonRemove
        // check above repeats.
        if (m_RubylistCount > 0)
        {
            return;
        }

        // Without an InAppManager nothing is built, and the next Popup tries again because
        // m_RubylistCount is still 0.
        if (GameManager.Instance.InAppManager == null)
        {
            return;
        }

        List<string> productlist = GameManager.Instance.InAppManager.m_ProductList;

        if(productlist.Count > 0)
        {
            for (int i = 0; i < productlist.Count; i++)
            {
                // A product needs a non-empty id and must be reported as existing by
                // GetProductExtis; an empty price string sends it to the else branch below
                // instead.
                if (productlist[i] != string.Empty && GameManager.Instance.InAppManager.GetProductExtis(productlist[i]))
                {
                    string price = GameManager.Instance.InAppManager.GetProductPrice(productlist[i]);

                    if (price != string.Empty)
                    {
                        // The store product id doubles as the TBShop Idx, so the store catalogue
                        // and the shop table must use the same ids.
                        TBShop tableShop = TableManager.Instance.GetShop(productlist[i]);
                        
                        // The remove-ad entry is hidden when m_NoAd is set; otherwise it receives
                        // the store price and the RemoveAd click handler.
                        if (tableShop.Item.Equals("RemoveAD"))
                        {
                            if (GameManager.Instance.GameController.m_NoAd)
                            {
                                m_RemoveAdButton.gameObject.SetActive(false);
                            }
                            else
                            {
                                MUtil.FindChildCompoenet<UILabel>(m_RemoveAdButton, "UILabelCostPoint").text = price;
                                MUtil.AddNGUIButtonOnClickEvent(m_RemoveAdButton, this, "RemoveAd");
                            }
                        }

                        // Ruby rows need Item Ruby and an Idx whose first four characters are
                        // ruby.
                        if (tableShop.Item.Equals("Ruby") && tableShop.Idx.Substring(0, 4).Equals("ruby"))
                        {
                            Transform tr = SpawnManager.Instance.Spawn("UI", "UIButtonBuyRuby", DirectoryPath.Prefabs_UI, m_UIGridRuby.transform);

                            // The y coordinate is the product's index in the store list plus one.
                            tr.localPosition = new Vector3(0, i + 1, 0);

                            tr.localScale = Vector3.one;

                            MUtil.FindChildCompoenet<UILabel>(tr, "UILabelTitle").text = TableManager.Instance.GetCaption("Name_BuyRuby", string.Empty);

                            MUtil.FindChildCompoenet<UILabel>(tr, "UILabelValue").text = tableShop.Value.ToString();

                            MUtil.FindChildCompoenet<UILabel>(tr, "UILabelCostPoint").text = price;

                            // The product id is the click argument handed to TryBuyRuby.
                            MUtil.AddNGUIButtonOnClickEvent(tr, this, "TryBuyRuby", typeof(string), productlist[i], false);

                            m_RubylistCount++;
                        }
                       
                    }
                    else
                    {
                        // With no price the table row is still read, and an entry whose Item is
                        // RemoveAd hides the remove-ad button.
                        TBShop tableShop = TableManager.Instance.GetShop(productlist[i]);

                        if (tableShop.Item.Equals("RemoveAd"))
                        {
                            m_RemoveAdButton.gameObject.SetActive(false);
                        }
                    }
                }
            }
        } 
    }

    // 광고제거 버틀 체크
    public void ButtonRemove()
    {
        // Hides the remove-ad button only when the ruby page root is active, ads are off and the
        // button is still visible, so repeated calls change nothing once it is hidden.
        if (m_RubyParent.activeSelf)
        {
            if (GameManager.Instance.GameController.m_NoAd)
            {
                if (m_RemoveAdButton.gameObject.activeSelf)
                {
                    m_RemoveAdButton.gameObject.SetActive(false);
                    // The ruby grid is laid out again after one of its children was deactivated.
                    m_UIGridRuby.Reposition();
                }
            }
        }
    }

    // 광고제거 클릭
    public void RemoveAd()
    {
        // Starts the store purchase for the fixed product id ad_image_no; this method changes no
        // state in this class.
        GameManager.Instance.InAppManager.BuyProductID("ad_image_no");
    }

    // 루비 상점 구매 버튼 클릭 시
    private void TryBuyRuby(string idx)
    {
        // The table lookup only confirms the id is known; the purchase itself is delegated to
        // InAppManager.BuyProductID, and nothing in this class credits rubies.
        TBShop tableShop = TableManager.Instance.GetShop(idx);

        if (tableShop == null)
        {
            GameManager.Instance.UIManager.PopTextMessage(TableManager.Instance.GetCaption("Msg_NotFoundItem", string.Empty), string.Empty, string.Empty, string.Empty, "idle");

            return;
        }

        GameManager.Instance.InAppManager.BuyProductID(idx);
    }

    // 열정 차량 상점 세팅
    private void SetArdorCarList()
    {
        // Loads the shop vehicle list, splits it into Car and everything else, sorts the second
        // group by CityLevel and rebuilds m_ArdorVehicleList as cars followed by the rest. Each
        // vehicle becomes a row under the car or TSP grid, named after its Idx and bound to
        // TryArdorCarBuy.
        m_ArdorVehicleList = TableManager.Instance.GetArdorShopVehicleList();

        List<TBArdorVehicle> ardorVehicleListCar = new List<TBArdorVehicle>();

        List<TBArdorVehicle> ardorVehicleListTsp = new List<TBArdorVehicle>();

        for (int i = 0; i < m_ArdorVehicleList.Count; i++)
        {
            if (m_ArdorVehicleList[i].Type == "Car")
            {
                ardorVehicleListCar.Add(m_ArdorVehicleList[i]);
            }
            else
            {
                ardorVehicleListTsp.Add(m_ArdorVehicleList[i]);
            }
        }

        // Only the non-car group is sorted. List.Sort is not stable, so entries with the same
        // CityLevel may swap places, while cars keep table order.
        ardorVehicleListTsp.Sort(SortCompareLevelLimt);

        m_ArdorVehicleList.Clear();

        m_ArdorVehicleList.AddRange(ardorVehicleListCar);

        m_ArdorVehicleList.AddRange(ardorVehicleListTsp);

        int itemCount = m_ArdorVehicleList.Count;

        if(itemCount > 0)
        {
            for (int i = 0; i < itemCount; i++)
            {
                string prefabName = "UIButtonArdorCar";

                Transform parent = m_UIGridCar.transform;

                if (m_ArdorVehicleList[i].Type != "Car")
                {
                    prefabName = "UIButtonArdorTSP";

                    parent = m_UIGridTSP.transform;
                }

                Transform tr = SpawnManager.Instance.Spawn("UI", prefabName, DirectoryPath.Prefabs_UI, parent);


                // The loop index sets the y coordinate, so a row's value follows its place in the
                // combined list rather than within its own grid.
                tr.position = new Vector3(0, i, 0);

                tr.localScale = Vector3.one;

                // The row name is the vehicle Idx; SetArdorCarButton reads it back for the
                // ownership check and the table lookup, so it must stay equal to Idx.
                tr.name = m_ArdorVehicleList[i].Idx;

                MUtil.FindChildCompoenet<UILabel>(tr, "UILabelTitle").text = TableManager.Instance.GetCaption(m_ArdorVehicleList[i].NameCaption, string.Empty);

                MUtil.FindChildCompoenet<UISprite>(tr, "UISpriteVehicle").spriteName = m_ArdorVehicleList[i].Icon;

                MUtil.FindChildCompoenet<UILabel>(tr, "UILabelTapName").text = TableManager.Instance.GetCaption("Name_Tap", string.Empty);

                MUtil.FindChildCompoenet<UILabel>(tr, "UILabelTapPoint").text = m_ArdorVehicleList[i].TapMargin.ToString();

                MUtil.FindChildCompoenet<UILabel>(tr, "UILabelTaxName").text = TableManager.Instance.GetCaption("Name_Tax", string.Empty);

                MUtil.FindChildCompoenet<UILabel>(tr, "UILabelTaxPoint").text = m_ArdorVehicleList[i].TaxMargin.ToString();

                MUtil.FindChildCompoenet<UILabel>(tr, "UILabelMax").text = TableManager.Instance.GetCaption("Name_Possession", string.Empty);

                MUtil.FindChildCompoenet<UILabel>(tr, "UILabelCostPoint").text = m_ArdorVehicleList[i].BuyCost.ToString();

                // Only non-car rows get the city level limit caption and the CityLevel value
                // filled in.
                if (m_ArdorVehicleList[i].Type != "Car")
                {
                    MUtil.FindChildCompoenet<UILabel>(tr, "UILabelCityLevelLimit").text = TableManager.Instance.GetCaption("ArdorShop_Vehicles_LevelLimit", string.Empty);

                    MUtil.FindChildCompoenet<UILabel>(tr, "UILabelCityLevelLimitPoint").text = m_ArdorVehicleList[i].CityLevel.ToString();
                }

                // BuyType picks which currency icon shows; any other BuyType leaves both icons as
                // the prefab has them.
                if (m_ArdorVehicleList[i].BuyType.Equals("Ardor"))
                {
                    MUtil.FindChild(tr, "Buy_Icon_Ruby").gameObject.SetActive(false);

                    MUtil.FindChild(tr, "Buy_Icon_Ardor").gameObject.SetActive(true);
                }
                else if(m_ArdorVehicleList[i].BuyType.Equals("Ruby"))
                {
                    MUtil.FindChild(tr, "Buy_Icon_Ruby").gameObject.SetActive(true);

                    MUtil.FindChild(tr, "Buy_Icon_Ardor").gameObject.SetActive(false);
                }

                MUtil.AddNGUIButtonOnClickEvent(tr, this, "TryArdorCarBuy", typeof(string), m_ArdorVehicleList[i].Idx, false);

                m_ArdorVehicleTrList.Add(tr);
            }
        }
    }

    /// <summary>
    /// Orders vehicles by CityLevel, lowest first: it returns 1 when x needs the higher level, -1
    /// when the lower one and 0 when they are equal. Example: CityLevel 5 against 3 returns 1, so
    /// the level 3 vehicle comes first.
    /// </summary>
    private int SortCompareLevelLimt(TBArdorVehicle x, TBArdorVehicle y)
    {
        if (x.CityLevel > y.CityLevel)
        {
            return 1;
        }
        else if (x.CityLevel < y.CityLevel)
        {
            return -1;
        }

        return 0;
    }

    // 해당 차량 구매, 조건 체크
    private void TryArdorCarBuy(string idx)
    {
        // First step of a vehicle purchase. It stops with a message if the vehicle is unknown,
        // already in UserInfo.ArdorCarList, or its balance is short: ardor vehicles compare
        // PassionPoint and ruby vehicles compare Ruby. A BuyType that is neither skips the balance
        // check.
        TBArdorVehicle tableArdorVehicle = TableManager.Instance.GetArdorShopVehicle(idx);

        if (tableArdorVehicle == null)
        {
            GameManager.Instance.UIManager.PopTextMessage(TableManager.Instance.GetCaption("Msg_NotFoundItem", string.Empty), string.Empty, string.Empty, string.Empty, "idle");

            return;
        }

        if(GameManager.Instance.UserInfo.ArdorCarList.Contains(idx))
        {
            GameManager.Instance.UIManager.PopTextMessage(TableManager.Instance.GetCaption("Msg_Ardor_E_AlreadyBuy", string.Empty), string.Empty, string.Empty, string.Empty, "idle");

            return;
        }

        if(tableArdorVehicle.BuyType.Equals("Ardor"))
        {
            if(GameManager.Instance.UserInfo.PassionPoint < tableArdorVehicle.BuyCost)
            {
                // The message receives the missing amount; for example BuyCost 500 with
                // PassionPoint 320 puts 180 into the text.
                GameManager.Instance.UIManager.PopTextMessage(string.Format(TableManager.Instance.GetCaption("Msg_Ardor_E_Shortage", string.Empty), tableArdorVehicle.BuyCost - GameManager.Instance.UserInfo.PassionPoint), string.Empty, string.Empty, string.Empty, "idle");

                return;
            }
        }
        else if(tableArdorVehicle.BuyType.Equals("Ruby"))
        {
            if(GameManager.Instance.UserInfo.Ruby < tableArdorVehicle.BuyCost)
            {
                GameManager.Instance.UIManager.PopTextMessage(string.Format(TableManager.Instance.GetCaption("Msg_Ruby_E_Shortage", string.Empty), tableArdorVehicle.BuyCost - GameManager.Instance.UserInfo.Ruby), string.Empty, string.Empty, string.Empty, "idle");

                return;
            }
        }

        EventDelegate agreeDelegate = new EventDelegate(this, "AgreeBuyVehicle");

        EventDelegate.Parameter paramIdx = new EventDelegate.Parameter();

        paramIdx.value = idx;

        paramIdx.expectedType = typeof(string);

        agreeDelegate.parameters[0] = paramIdx;

        EventDelegate popupDelegate = new EventDelegate(GameManager.Instance.UIManager, "CloseTextMessage");

        // The confirm text key follows the currency: Msg_Ardor_Buy by default and Msg_Ruby_Buy for
        // ruby vehicles.
        string titleBuyMsg = "Msg_Ardor_Buy";

        if(tableArdorVehicle.BuyType.Equals("Ruby"))
        {
            titleBuyMsg = "Msg_Ruby_Buy";
        }

        GameManager.Instance.UIManager.PopTextMessage(string.Empty, TableManager.Instance.GetCaption("Msg_Title_ItemBuy", string.Empty), string.Format(TableManager.Instance.GetCaption(titleBuyMsg, string.Empty), tableArdorVehicle.BuyCost), TableManager.Instance.GetCaption(tableArdorVehicle.NameCaption, string.Empty), "idle", agreeDelegate, true, popupDelegate);
    }

    // 실제 구매 처리
    private void AgreeBuyVehicle(string idx)
    {
        // Repeats every check from TryArdorCarBuy, because the confirm may arrive after balances
        // or ownership changed.
        TBArdorVehicle tableArdorVehicle = TableManager.Instance.GetArdorShopVehicle(idx);

        if (tableArdorVehicle == null)
        {
            GameManager.Instance.UIManager.PopTextMessage(TableManager.Instance.GetCaption("Msg_NotFoundItem", string.Empty), string.Empty, string.Empty, string.Empty, "idle");

            return;
        }

        if(GameManager.Instance.UserInfo.ArdorCarList.Contains(idx))
        {
            GameManager.Instance.UIManager.PopTextMessage(TableManager.Instance.GetCaption("Msg_Ardor_E_AlreadyBuy", string.Empty), string.Empty, string.Empty, string.Empty, "idle");

            return;
        }

        if(tableArdorVehicle.BuyType.Equals("Ardor"))
        {
            if (GameManager.Instance.UserInfo.PassionPoint < tableArdorVehicle.BuyCost)
            {
                GameManager.Instance.UIManager.PopTextMessage(string.Format(TableManager.Instance.GetCaption("Msg_Ardor_E_Shortage", string.Empty), tableArdorVehicle.BuyCost - GameManager.Instance.UserInfo.PassionPoint), string.Empty, string.Empty, string.Empty, "idle");

                return;
            }
        }
        else if(tableArdorVehicle.BuyType.Equals("Ruby"))
        {
            if (GameManager.Instance.UserInfo.Ruby < tableArdorVehicle.BuyCost)
            {
                GameManager.Instance.UIManager.PopTextMessage(string.Format(TableManager.Instance.GetCaption("Msg_Ruby_E_Shortage", string.Empty), tableArdorVehicle.BuyCost - GameManager.Instance.UserInfo.Ruby), string.Empty, string.Empty, string.Empty, "idle");

                return;
            }
        }

        // Ownership is recorded and VehicleManager.UpdateArdorCarList is called before the cost is
        // taken; the same BuyType branches then deduct from ardor or rubies.
        GameManager.Instance.UserInfo.ArdorCarList.Add(idx);

        GameManager.Instance.VehicleManager.UpdateArdorCarList();

        if (tableArdorVehicle.BuyType.Equals("Ardor"))
        {
            GameManager.Instance.AddItem("Ardor", -tableArdorVehicle.BuyCost);
        }
        else if(tableArdorVehicle.BuyType.Equals("Ruby"))
        {
            GameManager.Instance.AddItem("Ruby", -tableArdorVehicle.BuyCost);
        }

        GameManager.Instance.GameController.SaveDelayed();

        SoundManager.Instance.PlayOneShot("UpgradeComplete");

        GameManager.Instance.GameController.UpdateMission("ArdorShopBuy");

        // Analytics reads the caption with the KR argument, while the on-screen texts pass an
        // empty string.
        AnalyticsManager.Instance.SendEvent("차량구매", TableManager.Instance.GetCaption(tableArdorVehicle.NameCaption, "KR"), (GameManager.Instance.UserInfo.RevivalCount - 1).ToString(), 1, false, "0");

        GameManager.Instance.UIManager.PopTextMessage(string.Empty, TableManager.Instance.GetCaption("Msg_Title_ItemBuy", string.Empty), string.Format(TableManager.Instance.GetCaption("Msg_ItemBuy", string.Empty), TableManager.Instance.GetCaption(tableArdorVehicle.NameCaption, string.Empty), string.Empty), string.Empty, "idle");

        // Refreshes the vehicle rows so the bought one shows as owned; pages 1 and 2 use the same
        // refresh.
        SetButtonLabel(1);
    }

    // 오토 버튼 만들기
    private Transform SpawnAuto(int pos, string middle)
    {
        // Builds one auto upgrade row. The middle string, ConditionUp or TimeUp, forms the caption
        // and table keys, such as Auto_ConditionUp_Name and Auto_ConditionUp_MaxLevel.
        Transform tr = SpawnManager.Instance.Spawn("UI", "UIButtonArdorAuto", DirectoryPath.Prefabs_UI, m_UIGridETC.transform);

        tr.position = new Vector3(0, pos, 0);
        
        tr.localScale = Vector3.one;

        MUtil.FindChildCompoenet<UILabel>(tr, "UILabelButtonName").text = TableManager.Instance.GetCaption("Name_Auto_English", string.Empty);

        MUtil.FindChildCompoenet<UILabel>(tr, "UILabelTitle").text = TableManager.Instance.GetCaption("Auto_" + middle + "_Name", string.Empty);

        MUtil.FindChildCompoenet<UILabel>(tr, "UILabelDiscription").text = TableManager.Instance.GetCaption("Auto_" + middle + "_Discription", string.Empty);

        // The max level is shown as the raw table string, without parsing.
        MUtil.FindChildCompoenet<UILabel>(tr, "UILabelMaxLevel").text = TableManager.Instance.GetBasic("Auto_" + middle + "_MaxLevel");

        // Only ConditionUp and TimeUp get a click handler; any other middle string gives a row
        // that does nothing when pressed.
        if (middle.Equals("ConditionUp"))
        {
            MUtil.AddNGUIButtonOnClickEvent(tr, this, "TryAutoConditionUpgrade");
        }
        else if (middle.Equals("TimeUp"))
        {
            MUtil.AddNGUIButtonOnClickEvent(tr, this, "TryAutoTimeUpgrade");
        }

        return tr;
    }

    /// <summary>
    /// Opens the confirm popup only when the level is below the cap and PassionPoint covers the
    /// current price. Otherwise the max message takes priority over the shortage message. The price
    /// is m_AutoConditionUpNeedPoint as computed by SetAutoButton on the last page 3 refresh.
    /// </summary>
    private void TryAutoConditionUpgrade()
    {
        if (m_AutoConditionMaxLevel > GameManager.Instance.UserInfo.AutoConditionLevel
            && GameManager.Instance.UserInfo.PassionPoint >= m_AutoConditionUpNeedPoint)
        {
            EventDelegate agreeDelegate = new EventDelegate(this, "AgreeBuyCondition");

            EventDelegate popupDelegate = new EventDelegate(GameManager.Instance.UIManager, "CloseTextMessage");

            GameManager.Instance.UIManager.PopTextMessage(string.Empty, TableManager.Instance.GetCaption("Msg_Title_ItemBuy", string.Empty), string.Format(TableManager.Instance.GetCaption("Msg_Ardor_Buy", string.Empty), m_AutoConditionUpNeedPoint), TableManager.Instance.GetCaption("Auto_ConditionUp_Name", string.Empty), "idle", agreeDelegate, true, popupDelegate);
        }
        else if (m_AutoConditionMaxLevel <= GameManager.Instance.UserInfo.AutoConditionLevel)
        {
            GameManager.Instance.UIManager.PopTextMessage(TableManager.Instance.GetCaption("Msg_Ardor_E_AlreadyMax", string.Empty), string.Empty, string.Empty, string.Empty, "idle");
        }
        else if (GameManager.Instance.UserInfo.PassionPoint < m_AutoConditionUpNeedPoint)
        {
            GameManager.Instance.UIManager.PopTextMessage(string.Format(TableManager.Instance.GetCaption("Msg_Ardor_E_Shortage", string.Empty), m_AutoConditionUpNeedPoint - GameManager.Instance.UserInfo.PassionPoint), string.Empty, string.Empty, string.Empty, "idle");
        }
    }

    /// <summary>
    /// Repeats the cap and balance checks, then takes the price as ardor, raises AutoConditionLevel
    /// by one and applies it through GameController.SetAutoCondition.
    /// </summary>
    private void AgreeBuyCondition()
    {
        if (m_AutoConditionMaxLevel <= GameManager.Instance.UserInfo.AutoConditionLevel)
        {
            GameManager.Instance.UIManager.PopTextMessage(TableManager.Instance.GetCaption("Msg_Ardor_E_AlreadyMax", string.Empty), string.Empty, string.Empty, string.Empty, "idle");

            return;
        }

        if (GameManager.Instance.UserInfo.PassionPoint < m_AutoConditionUpNeedPoint)
        {
            GameManager.Instance.UIManager.PopTextMessage(string.Format(TableManager.Instance.GetCaption("Msg_Ardor_E_Shortage", string.Empty), m_AutoConditionUpNeedPoint - GameManager.Instance.UserInfo.PassionPoint), string.Empty, string.Empty, string.Empty, "idle");

            return;
        }

        GameManager.Instance.AddItem("Ardor", -m_AutoConditionUpNeedPoint);

        GameManager.Instance.UserInfo.AutoConditionLevel++;

        AnalyticsManager.Instance.SendEvent("오토조건감소", GameManager.Instance.UserInfo.AutoConditionLevel.ToString(), (GameManager.Instance.UserInfo.RevivalCount - 1).ToString(), 1, false, "0");

        // Only the condition upgrade calls SetAutoCondition; AgreeBuyTimeUp has no matching call.
        GameManager.Instance.GameController.SetAutoCondition(false);

        GameManager.Instance.GameController.SaveDelayed();

        SoundManager.Instance.PlayOneShot("UpgradeComplete");

        GameManager.Instance.GameController.UpdateMission("ArdorShopBuy");

        // The page 3 refresh recomputes the next price, so m_AutoConditionUpNeedPoint follows the
        // new level.
        SetButtonLabel(3);
    }

    /// <summary>
    /// Same gate as TryAutoConditionUpgrade for the TimeUp level, cap and price, with
    /// AgreeBuyTimeUp as the confirm target.
    /// </summary>
    private void TryAutoTimeUpgrade()
    {
        if (m_AutoTimeUpMaxLevel > GameManager.Instance.UserInfo.AutoTimeLevel
            && GameManager.Instance.UserInfo.PassionPoint >= m_AutoTimeUpNeedPoint)
        {
            EventDelegate agreeDelegate = new EventDelegate(this, "AgreeBuyTimeUp");

            EventDelegate popupDelegate = new EventDelegate(GameManager.Instance.UIManager, "CloseTextMessage");

            GameManager.Instance.UIManager.PopTextMessage(string.Empty,TableManager.Instance.GetCaption("Msg_Title_ItemBuy", string.Empty), string.Format(TableManager.Instance.GetCaption("Msg_Ardor_Buy", string.Empty), m_AutoTimeUpNeedPoint), TableManager.Instance.GetCaption("Auto_TimeUp_Name", string.Empty), "idle", agreeDelegate, true, popupDelegate);
        }
        else if (m_AutoTimeUpMaxLevel <= GameManager.Instance.UserInfo.AutoTimeLevel)
        {
            GameManager.Instance.UIManager.PopTextMessage(TableManager.Instance.GetCaption("Msg_Ardor_E_AlreadyMax", string.Empty), string.Empty, string.Empty, string.Empty,"idle");
        }
        else if (GameManager.Instance.UserInfo.PassionPoint < m_AutoTimeUpNeedPoint)
        {
            GameManager.Instance.UIManager.PopTextMessage(string.Format(TableManager.Instance.GetCaption("Msg_Ardor_E_Shortage", string.Empty), m_AutoTimeUpNeedPoint - GameManager.Instance.UserInfo.PassionPoint), string.Empty, string.Empty, string.Empty, "idle");
        }
    }

    /// <summary>
    /// Repeats the cap and balance checks, takes the TimeUp price as ardor and raises AutoTimeLevel
    /// by one.
    /// </summary>
    private void AgreeBuyTimeUp()
    {
        if (m_AutoTimeUpMaxLevel <= GameManager.Instance.UserInfo.AutoTimeLevel)
        {
            GameManager.Instance.UIManager.PopTextMessage(TableManager.Instance.GetCaption("Msg_Ardor_E_AlreadyMax", string.Empty), string.Empty, string.Empty, string.Empty,"idle");

            return;
        }

        if (GameManager.Instance.UserInfo.PassionPoint < m_AutoTimeUpNeedPoint)
        {
            GameManager.Instance.UIManager.PopTextMessage(string.Format(TableManager.Instance.GetCaption("Msg_Ardor_E_Shortage", string.Empty), m_AutoTimeUpNeedPoint - GameManager.Instance.UserInfo.PassionPoint), string.Empty, string.Empty, string.Empty,"idle");

            return;
        }

        GameManager.Instance.AddItem("Ardor", -m_AutoTimeUpNeedPoint);

        GameManager.Instance.UserInfo.AutoTimeLevel++;

        AnalyticsManager.Instance.SendEvent("오토시간증가", GameManager.Instance.UserInfo.AutoTimeLevel.ToString(), (GameManager.Instance.UserInfo.RevivalCount - 1).ToString(), 1, false, "0");

        GameManager.Instance.GameController.SaveDelayed();

        SoundManager.Instance.PlayOneShot("UpgradeComplete");

        GameManager.Instance.GameController.UpdateMission("ArdorShopBuy");

        // Recomputes the TimeUp price and effect for the new level.
        SetButtonLabel(3);
    }

    // 열정획득률 증가
    private Transform SpawnPoint(int pos, string last)
    {
        // Builds a rate upgrade row. The last string is appended to the table keys, so an empty
        // string reads Ardor_Acquirement_Cost and Ardor_Acquirement_Percent, and 2 reads the keys
        // ending in 2. The parsed cost goes into the matching field, and the row is bound to
        // TryArdorAdditive with 1 or 2.
        long needardor = long.Parse(TableManager.Instance.GetBasic("Ardor_Acquirement_Cost" + last));

        Transform tr = SpawnManager.Instance.Spawn("UI", "UIButtonArdorPoint", DirectoryPath.Prefabs_UI, m_UIGridETC.transform);

        tr.position = new Vector3(0, pos, 0);

        tr.localScale = Vector3.one;

        MUtil.FindChildCompoenet<UILabel>(tr, "UILabelTitle").text = TableManager.Instance.GetCaption("Ardor_Acquirement_Name", string.Empty);

        // The percent is placed into the description caption as the raw table string.
        MUtil.FindChildCompoenet<UILabel>(tr, "UILabelDiscription").text = string.Format(TableManager.Instance.GetCaption("Ardor_Acquirement_Discription", string.Empty), TableManager.Instance.GetBasic("Ardor_Acquirement_Percent" + last));

        MUtil.FindChildCompoenet<UILabel>(tr, "UILabelCostPoint").text = needardor.ToString();

        // UILabelMax carries the Name_Possession caption here; SetPointButton shows it instead of
        // the price once the upgrade is owned.
        MUtil.FindChildCompoenet<UILabel>(tr, "UILabelMax").text = TableManager.Instance.GetCaption("Name_Possession", string.Empty);

        if (last.Equals(string.Empty))
        {
            m_ArdorUpNeedPoint = needardor;

            MUtil.AddNGUIButtonOnClickEvent(tr, this, "TryArdorAdditive", typeof(int), 1, false);
        }
        else if (last.Equals("2"))
        {
            m_ArdorUpNeedPoint2 = needardor;

            MUtil.AddNGUIButtonOnClickEvent(tr, this, "TryArdorAdditive", typeof(int), 2, false);
        }

        return tr;
    }

    /// <summary>
    /// Each rate upgrade is a one-time purchase: value 1 checks ArdorAdditive and
    /// m_ArdorUpNeedPoint, value 2 checks ArdorAdditive2 and m_ArdorUpNeedPoint2. Owned or short
    /// stops with a message; otherwise a confirm popup calls AgreeBuyAdditive with the same value.
    /// Any other value does nothing.
    /// </summary>
    private void TryArdorAdditive(int value)
    {
        if (value == 1)
        {
            if (GameManager.Instance.UserInfo.ArdorAdditive == true)
            {
                GameManager.Instance.UIManager.PopTextMessage(TableManager.Instance.GetCaption("Msg_Ardor_E_AlreadyBuy", string.Empty), string.Empty, string.Empty, string.Empty, "idle");

                return;
            }

            if (GameManager.Instance.UserInfo.PassionPoint < m_ArdorUpNeedPoint)
            {
                GameManager.Instance.UIManager.PopTextMessage(string.Format(TableManager.Instance.GetCaption("Msg_Ardor_E_Shortage", string.Empty), m_ArdorUpNeedPoint - GameManager.Instance.UserInfo.PassionPoint), string.Empty, string.Empty, string.Empty, "idle");

                return;
            }

            EventDelegate agreeDelegate = new EventDelegate(this, "AgreeBuyAdditive");

            EventDelegate.Parameter paramValue = new EventDelegate.Parameter();

            // The int travels as the delegate parameter, matching AgreeBuyAdditive's single int
            // argument.
            paramValue.value = value;

            paramValue.expectedType = typeof(int);

            agreeDelegate.parameters[0] = paramValue;

            EventDelegate popupDelegate = new EventDelegate(GameManager.Instance.UIManager, "CloseTextMessage");

            GameManager.Instance.UIManager.PopTextMessage(string.Empty, TableManager.Instance.GetCaption("Msg_Title_ItemBuy", string.Empty), string.Format(TableManager.Instance.GetCaption("Msg_Ardor_Buy", string.Empty), m_ArdorUpNeedPoint), TableManager.Instance.GetCaption("Ardor_Acquirement_Name", string.Empty), "idle", agreeDelegate, true, popupDelegate);
        }
        else if (value == 2)
        {
            if (GameManager.Instance.UserInfo.ArdorAdditive2 == true)
            {
                GameManager.Instance.UIManager.PopTextMessage(TableManager.Instance.GetCaption("Msg_Ardor_E_AlreadyBuy", string.Empty), string.Empty, string.Empty, string.Empty, "idle");

                return;
            }

            if (GameManager.Instance.UserInfo.PassionPoint < m_ArdorUpNeedPoint2)
            {
                GameManager.Instance.UIManager.PopTextMessage(string.Format(TableManager.Instance.GetCaption("Msg_Ardor_E_Shortage", string.Empty), m_ArdorUpNeedPoint2 - GameManager.Instance.UserInfo.PassionPoint), string.Empty, string.Empty, string.Empty, "idle");

                return;
            }

            EventDelegate agreeDelegate = new EventDelegate(this, "AgreeBuyAdditive");

            EventDelegate.Parameter paramValue = new EventDelegate.Parameter();

            paramValue.value = value;

            paramValue.expectedType = typeof(int);

            agreeDelegate.parameters[0] = paramValue;

            EventDelegate popupDelegate = new EventDelegate(GameManager.Instance.UIManager, "CloseTextMessage");

            GameManager.Instance.UIManager.PopTextMessage(string.Empty, TableManager.Instance.GetCaption("Msg_Title_ItemBuy", string.Empty), string.Format(TableManager.Instance.GetCaption("Msg_Ardor_Buy", string.Empty), m_ArdorUpNeedPoint2), TableManager.Instance.GetCaption("Ardor_Acquirement_Name", string.Empty), "idle", agreeDelegate, true, popupDelegate);
        }
    }    

    /// <summary>
    /// Re-checks ownership and balance for the chosen upgrade, then sets its owned flag before
    /// taking the cost as ardor.
    /// </summary>
    private void AgreeBuyAdditive(int value)
    {
        if (value == 1)
        {
            if (GameManager.Instance.UserInfo.ArdorAdditive == true)
            {
                GameManager.Instance.UIManager.PopTextMessage(TableManager.Instance.GetCaption("Msg_Ardor_E_AlreadyBuy", string.Empty), string.Empty, string.Empty, string.Empty,"idle");
            }
            else if (GameManager.Instance.UserInfo.PassionPoint < m_ArdorUpNeedPoint)
            {
                GameManager.Instance.UIManager.PopTextMessage(string.Format(TableManager.Instance.GetCaption("Msg_Ardor_E_Shortage", string.Empty), m_ArdorUpNeedPoint - GameManager.Instance.UserInfo.PassionPoint), string.Empty, string.Empty, string.Empty, "idle");
            }
            else
            {
                GameManager.Instance.UserInfo.ArdorAdditive = true;

                GameManager.Instance.AddItem("Ardor", -m_ArdorUpNeedPoint);

                AnalyticsManager.Instance.SendEvent("열정추가확률", "1", (GameManager.Instance.UserInfo.RevivalCount - 1).ToString(), 1, false, "0");

                GameManager.Instance.GameController.SaveDelayed();

                SoundManager.Instance.PlayOneShot("UpgradeComplete");
            }
        }
        else if (value == 2)
        {
            if (GameManager.Instance.UserInfo.ArdorAdditive2 == true)
            {
                GameManager.Instance.UIManager.PopTextMessage(TableManager.Instance.GetCaption("Msg_Ardor_E_AlreadyBuy", string.Empty), string.Empty, string.Empty, string.Empty, "idle");
            }
            else if (GameManager.Instance.UserInfo.PassionPoint < m_ArdorUpNeedPoint2)
            {
                GameManager.Instance.UIManager.PopTextMessage(string.Format(TableManager.Instance.GetCaption("Msg_Ardor_E_Shortage", string.Empty), m_ArdorUpNeedPoint2 - GameManager.Instance.UserInfo.PassionPoint), string.Empty, string.Empty, string.Empty, "idle");
            }
            else
            {
                GameManager.Instance.UserInfo.ArdorAdditive2 = true;

                GameManager.Instance.AddItem("Ardor", -m_ArdorUpNeedPoint2);

                AnalyticsManager.Instance.SendEvent("열정추가확률", "2", (GameManager.Instance.UserInfo.RevivalCount - 1).ToString(), 1, false, "0");

                GameManager.Instance.GameController.SaveDelayed();

                SoundManager.Instance.PlayOneShot("UpgradeComplete");
            }
        }

        // UpdateMission and the page 3 refresh run after both branches, including when a check
        // rejected the purchase.
        GameManager.Instance.GameController.UpdateMission("ArdorShopBuy");

        SetButtonLabel(3);
    }

    // 오토 버튼 세팅
    private void SetAutoButton(Transform auto, string middle)
    {
        // price stays 0 when the level is maxed, so the stored need point becomes 0 then; the Try
        // methods test the cap before the price.
        long price = 0;

        int maxLevel = int.Parse(TableManager.Instance.GetBasic("Auto_" + middle + "_MaxLevel"));

        // ConditionUp reads AutoConditionLevel and TimeUp switches to AutoTimeLevel; any other
        // middle string keeps the condition level.
        int currLevel = GameManager.Instance.UserInfo.AutoConditionLevel;

        if (middle.Equals("TimeUp"))
        {
            currLevel = GameManager.Instance.UserInfo.AutoTimeLevel;
        }

        // At or above the cap the row shows the max text and hides the price; below it the price
        // shows and the max label hides.
        bool isMax = currLevel >= maxLevel;

        if (isMax)
        {
            GameObject maxLabel = MUtil.FindChild(auto, "UILabelMax").gameObject;

            if (maxLabel)
            {
                if (maxLabel.activeSelf == false)
                {
                    maxLabel.SetActive(true);
                }
            }

            MUtil.FindChildCompoenet<UILabel>(auto, "UILabelMax").text = TableManager.Instance.GetCaption("Name_Max", string.Empty) + " " + TableManager.Instance.GetCaption("Name_Level", string.Empty);

            GameObject priceLabel = MUtil.FindChild(auto, "UILabelCostPoint").gameObject;

            if (priceLabel)
            {
                if(priceLabel.activeSelf == true)
                {
                    priceLabel.SetActive(false);
                }
            }
        }
        else
        {
            GameObject priceLabel = MUtil.FindChild(auto, "UILabelCostPoint").gameObject;

            if (priceLabel)
            {
                if (priceLabel.activeSelf == false)
                {
                    priceLabel.SetActive(true);
                }
            }

            // The price is the base cost plus the additive once per level above 1. Example: Cost
            // 100, CostAdditive 50, level 3 gives 100 + 50 × 2 = 200; levels 0 and 1 both give
            // 100.
            long cost = long.Parse(TableManager.Instance.GetBasic("Auto_" + middle + "_Cost"));

            long add = long.Parse(TableManager.Instance.GetBasic("Auto_" + middle + "_CostAdditive"));

            if (currLevel > 1)
            {
                add = add * (currLevel - 1);
            }
            else
            {
                add = 0;
            }

            price = cost + add;
            
            string buycolor = string.Empty;

            if(GameManager.Instance.UserInfo.PassionPoint < price)
            {
                buycolor = "[ff0000]";
            }

            MUtil.FindChildCompoenet<UILabel>(auto, "UILabelCostPoint").text = buycolor + price.ToString();
            
            GameObject maxLabel = MUtil.FindChild(auto, "UILabelMax").gameObject;

            if (maxLabel)
            {
                if (maxLabel.activeSelf == true)
                {
                    maxLabel.SetActive(false);
                }
            }
        }

        // The current level is shown whether or not the cap has been reached.
        MUtil.FindChildCompoenet<UILabel>(auto, "UILabelCurrLevel").text = currLevel.ToString();

        // The displayed effect starts from Value and ValueAdditive. Below the cap and above level
        // 1 it is Value × level plus ValueAdditive × (1 + 2 + … + level − 1). Example: Value 2,
        // ValueAdditive 1, level 3 gives 6 + 3 = 9; at level 1 or 0 it stays 2.
        int value = int.Parse(TableManager.Instance.GetBasic("Auto_" + middle + "_Value"));

        int additive = int.Parse(TableManager.Instance.GetBasic("Auto_" + middle + "_ValueAdditive"));

        int addvalue = 0;

        // At the cap the same sum uses maxLevel − 1 in place of the level, and only when currLevel
        // is above 1. Example: maxLevel 5, Value 2, ValueAdditive 1 gives 8 + 6 = 14.
        if (isMax)
        {
            if (currLevel > 1)
            {
                int addLevel = maxLevel - 1;

                value = value * addLevel;

                for (int i = 1; i < addLevel; i++)
                {
                    addvalue += additive * i;
                }
            }
        }
        else
        {
            if (currLevel > 1)
            {
                value = value * currLevel;

                for (int i = 1; i < currLevel; i++)
                {
                    addvalue += additive * i;
                }
            }
        }

        // ConditionUp shows the effect with a leading minus and the count unit, TimeUp shows it
        // with the seconds unit; each branch also stores price into its need point field.
        if (middle.Equals("ConditionUp"))
        {
            m_AutoConditionUpNeedPoint = price;

            MUtil.FindChildCompoenet<UILabel>(auto, "UILabelValue").text = "-" + (value + addvalue).ToString();

            MUtil.FindChildCompoenet<UILabel>(auto, "UILabelValueUnit").text = TableManager.Instance.GetCaption("Name_Count", string.Empty);
        }
        else if (middle.Equals("TimeUp"))
        {
            m_AutoTimeUpNeedPoint = price;

            MUtil.FindChildCompoenet<UILabel>(auto, "UILabelValue").text = (value + addvalue).ToString();

            MUtil.FindChildCompoenet<UILabel>(auto, "UILabelValueUnit").text = TableManager.Instance.GetCaption("Name_Second", string.Empty);
        }
    }

    // 포인트 버튼 세팅
    private void SetPointButton(Transform row, bool owned, long price)
    {
        // An owned upgrade shows the owned label and hides the price; otherwise it shows the
        // price, tinted red when PassionPoint is below it, and hides the owned label.
        if(owned)
        {
            GameObject maxLabel = MUtil.FindChild(row, "UILabelMax").gameObject;

            if (maxLabel)
            {
                if (maxLabel.activeSelf == false)
                {
                    maxLabel.SetActive(true);
                }
            }

            GameObject priceLabel = MUtil.FindChild(row, "UILabelCostPoint").gameObject;

            if (priceLabel)
            {
                if (priceLabel.activeSelf == true)
                {
                    priceLabel.SetActive(false);
                }
            }
        }
        else
        {
            GameObject priceLabel = MUtil.FindChild(row, "UILabelCostPoint").gameObject;

            if (priceLabel)
            {
                if (priceLabel.activeSelf == false)
                {
                    priceLabel.SetActive(true);
                }

                string buycolor = string.Empty;

                if (GameManager.Instance.UserInfo.PassionPoint < price)
                {
                    buycolor = "[ff0000]";
                }

                priceLabel.GetComponent<UILabel>().text = buycolor + price.ToString();
            }

            GameObject maxLabel = MUtil.FindChild(row, "UILabelMax").gameObject;

            if (maxLabel)
            {
                if (maxLabel.activeSelf == true)
                {
                    maxLabel.SetActive(false);
                }
            }
        }
    }

    // 토글 버튼 선택에 따라 처리
    private void SetToggle(int page)
    {
        // Each branch activates one page root, swaps its On/Off pair and disables its own tab
        // button, while the other three pages are hidden with their buttons enabled. Pages: 1 car,
        // 2 TSP, 3 ETC, 4 Ruby. Any other page changes no visibility but still reaches
        // SetButtonLabel.
        if (page == 1)
        {
            m_CarParent.SetActive(true);

            m_CarOn.SetActive(true);

            m_CarOff.SetActive(false);

            m_UIButtonCar.isEnabled = false;

            m_TSPParent.SetActive(false);

            m_TSPOn.SetActive(false);

            m_TSPOff.SetActive(true);

            m_UIButtonTSP.isEnabled = true;

            m_ETCParent.SetActive(false);

            m_ETCOn.SetActive(false);

            m_ETCOff.SetActive(true);

            m_UIButtonETC.isEnabled = true;

            m_RubyParent.SetActive(false);

            m_RubyOn.SetActive(false);

            m_RubyOff.SetActive(true);

            m_UIButtonRuby.isEnabled = true;
        }
        else if (page == 2)
        {
            m_CarParent.SetActive(false);

            m_CarOn.SetActive(false);

            m_CarOff.SetActive(true);

            m_UIButtonCar.isEnabled = true;

            m_TSPParent.SetActive(true);

            m_TSPOn.SetActive(true);

            m_TSPOff.SetActive(false);

            m_UIButtonTSP.isEnabled = false;

            m_ETCParent.SetActive(false);

            m_ETCOn.SetActive(false);

            m_ETCOff.SetActive(true);

            m_UIButtonETC.isEnabled = true;

            m_RubyParent.SetActive(false);

            m_RubyOn.SetActive(false);

            m_RubyOff.SetActive(true);

            m_UIButtonRuby.isEnabled = true;
        }
        else if (page == 3)
        {
            m_CarParent.SetActive(false);

            m_CarOn.SetActive(false);

            m_CarOff.SetActive(true);

            m_UIButtonCar.isEnabled = true;

            m_TSPParent.SetActive(false);

            m_TSPOn.SetActive(false);

            m_TSPOff.SetActive(true);

            m_UIButtonTSP.isEnabled = true;

            m_ETCParent.SetActive(true);

            m_ETCOn.SetActive(true);

            m_ETCOff.SetActive(false);

            m_UIButtonETC.isEnabled = false;

            m_RubyParent.SetActive(false);

            m_RubyOn.SetActive(false);

            m_RubyOff.SetActive(true);

            m_UIButtonRuby.isEnabled = true;
        }
        else if (page == 4)
        {
            m_CarParent.SetActive(false);

            m_CarOn.SetActive(false);

            m_CarOff.SetActive(true);

            m_UIButtonCar.isEnabled = true;

            m_TSPParent.SetActive(false);

            m_TSPOn.SetActive(false);

            m_TSPOff.SetActive(true);

            m_UIButtonTSP.isEnabled = true;

            m_ETCParent.SetActive(false);

            m_ETCOn.SetActive(false);

            m_ETCOff.SetActive(true);

            m_UIButtonETC.isEnabled = true;

            m_RubyParent.SetActive(true);

            m_RubyOn.SetActive(true);

            m_RubyOff.SetActive(false);

            m_UIButtonRuby.isEnabled = false;
        }

        // Refreshes the newly shown page so its prices and owned states match current balances.
        SetButtonLabel(page);
    }

    // 열정 차량 버튼 세팅
    private void SetArdorCarButton()
    {
        // Redraws every vehicle row from UserInfo.ArdorCarList. Owned rows show the max label,
        // hide both currency icons, the cost and the question mark, and use the normal tints.
        // Unowned rows show the cost, tinted red when the balance for their BuyType is short, use
        // the other tints and show the question mark.
        int itemCount = m_ArdorVehicleTrList.Count;

        List<string> haveVehicleList = GameManager.Instance.UserInfo.ArdorCarList;

        if (itemCount > 0)
        {
            for (int i = 0; i < itemCount; i++)
            {
                if (haveVehicleList.Contains(m_ArdorVehicleTrList[i].name))
                {
                    MUtil.FindChild(m_ArdorVehicleTrList[i], "UILabelMax").gameObject.SetActive(true);

                    MUtil.FindChild(m_ArdorVehicleTrList[i], "Buy_Icon_Ruby").gameObject.SetActive(false);

                    MUtil.FindChild(m_ArdorVehicleTrList[i], "Buy_Icon_Ardor").gameObject.SetActive(false);

                    MUtil.FindChild(m_ArdorVehicleTrList[i], "UILabelCostPoint").gameObject.SetActive(false);

                    MUtil.FindChildCompoenet<UISprite>(m_ArdorVehicleTrList[i], "UISpriteVehicle").color = m_UIColorNormalArdorSpriteTint;

                    MUtil.FindChildCompoenet<UISprite>(m_ArdorVehicleTrList[i], "UISpriteTitle").color = m_UIColorNormalTitleBG;

                    MUtil.FindChild(m_ArdorVehicleTrList[i], "QuestionMark").gameObject.SetActive(false);
                }
                else
                {
                    MUtil.FindChild(m_ArdorVehicleTrList[i], "UILabelMax").gameObject.SetActive(false);

                    MUtil.FindChild(m_ArdorVehicleTrList[i], "UILabelCostPoint").gameObject.SetActive(true);

                    MUtil.FindChildCompoenet<UISprite>(m_ArdorVehicleTrList[i], "UISpriteVehicle").color = m_UIColorInvisibleArdorSpriteTint;

                    MUtil.FindChildCompoenet<UISprite>(m_ArdorVehicleTrList[i], "UISpriteTitle").color = m_UIColorInvisibleTitleBG;

                    // The row name is the vehicle Idx, set in SetArdorCarList, so it finds the
                    // matching table row.
                    TBArdorVehicle tableArdorVehicle = TableManager.Instance.GetArdorShopVehicle(m_ArdorVehicleTrList[i].name);

                    // PassionPoint is the default balance; only a Ruby BuyType switches the
                    // comparison to the ruby balance.
                    long haveValue = GameManager.Instance.UserInfo.PassionPoint;

                    if (tableArdorVehicle.BuyType.Equals("Ruby"))
                    {
                        haveValue = GameManager.Instance.UserInfo.Ruby;
                    }

                    string buycolor = string.Empty;

                    if (haveValue < tableArdorVehicle.BuyCost)
                    {
                        buycolor = "[ff0000]";
                    }

                    MUtil.FindChildCompoenet<UILabel>(m_ArdorVehicleTrList[i], "UILabelCostPoint").text = buycolor + tableArdorVehicle.BuyCost.ToString();

                    MUtil.FindChild(m_ArdorVehicleTrList[i], "QuestionMark").gameObject.SetActive(true);
                }
            }
        }
    }

    // 자신을 팝업하거나 팝업 닫기
    public override void Popup(bool on)
    {
        // Opening starts store setup, runs SetRubyList again, sets both notice markers, shows the
        // tab in m_ActiveTab and starts coUpdateNotice. Closing checks the ArdorShopBuy
        // mission, hides the screen and stops the coroutine.
        if (on)
        {
            if (GameManager.Instance.InAppManager)
            {
                // SetRubyList right after builds ruby rows only for products that already report a
                // price, so rows missing now are built on a later opening.
                GameManager.Instance.InAppManager.InitializePurchasing();
            }

            SetRubyList();

            // Notice markers show whether a vehicle of each kind can be bought; m_ActiveTab is
            // set alongside them and passed to SetToggle below.
            if (GameManager.Instance.GameController.GetPossibleBuyEtcVehicle())
            {
                EtcVehicleNotice.SetActive(true);

                m_ActiveTab = 2;
            }
            else
            {
                EtcVehicleNotice.SetActive(false);
                m_ActiveTab = 1;
            }

            if (GameManager.Instance.GameController.GetPossibleBuyCar())
            {
                CarNotice.SetActive(true);

                m_ActiveTab = 1;
            }
            else
            {
                CarNotice.SetActive(false);

                m_ActiveTab = 1;
            }

            SetToggle(m_ActiveTab);
            // Started by name so StopCoroutine with the same string can stop it when the screen
            // closes.
            StartCoroutine("coUpdateNotice");
        }
        else
        {
            // The mission check runs on every close, after any purchases made while the shop was
            // open.
            GameManager.Instance.GameController.CheckMission("ArdorShopBuy", false);
            gameObject.SetActive(false);
            StopCoroutine("coUpdateNotice");
        }

    }

    /// <summary>
    /// Runs once: after a 0.1 second wait it re-evaluates the car notice and, when other vehicles
    /// can be bought, turns their notice on.
    /// </summary>
    private IEnumerator coUpdateNotice()
    {
        yield return new WaitForSeconds(0.1f);


        if (GameManager.Instance.GameController.GetPossibleBuyCar())
        {
            CarNotice.SetActive(true);
        }
        else
        {
            CarNotice.SetActive(false);
        }

        if (GameManager.Instance.GameController.GetPossibleBuyEtcVehicle())
        {
            EtcVehicleNotice.SetActive(true);
        }
        else
        {
            m_ActiveTab = 1;
        }
        yield return null;
    }

    // 카운트 다운 업데이트
    private void Update()
    {
        // The ardor countdown runs only while its label is active and enabled, which happens while
        // the ETC tab is showing.
        if (m_UILabelAdViewArdorTimer != null)
        {
            if (m_UILabelAdViewArdorTimer.isActiveAndEnabled)
            {
                // Elapsed time since the last ardor reward, taken from UnbiasedTime just as in
                // TryAdview, so the button state and the click check agree.
                TimeSpan elapsed = UnbiasedTime.Instance.Now() - GameManager.Instance.UserInfo.AdViewArdorGetTime;

                // Once the cooldown has passed the label is cleared and the button enabled; the
                // isEnabled test avoids setting it again every frame.
                if (elapsed.TotalSeconds >= m_AdViewArdorTime)
                {
                    m_UILabelAdViewArdorTimer.text = string.Empty;

                    if (m_AdViewGetArdor.GetComponent<UIButton>().isEnabled == false)
                    {
                        m_AdViewGetArdor.GetComponent<UIButton>().isEnabled = true;
                    }
                }
                else
                {
                    // Remaining time is the cooldown minus elapsed, shown as minutes and two-digit
                    // seconds through the AdView_RestTime caption. Example: cooldown 300 with 125
                    // seconds elapsed leaves 175 seconds, passed in as 2 and 55.
                    TimeSpan cooltime = new TimeSpan(0, 0, m_AdViewArdorTime);

                    TimeSpan remainingTime = cooltime - elapsed;

                    m_UILabelAdViewArdorTimer.text = string.Format(TableManager.Instance.GetCaption("AdView_RestTime", string.Empty), remainingTime.Minutes.ToString("0"), remainingTime.Seconds.ToString("00"));

                    if (m_AdViewGetArdor.GetComponent<UIButton>().isEnabled == true)
                    {
                        m_AdViewGetArdor.GetComponent<UIButton>().isEnabled = false;
                    }
                }
            }
        }

        // Same countdown for the ruby ad, gated by its own label and measured from
        // AdViewRubyGetTime with m_AdViewRubyTime as the cooldown.
        if (m_UILabelAdViewRubyTimer != null)
        {
            if (m_UILabelAdViewRubyTimer.isActiveAndEnabled)
            {
                TimeSpan elapsed = UnbiasedTime.Instance.Now() - GameManager.Instance.UserInfo.AdViewRubyGetTime;

                if (elapsed.TotalSeconds >= m_AdViewRubyTime)
                {
                    m_UILabelAdViewRubyTimer.text = string.Empty;

                    if (m_AdViewGetRuby.GetComponent<UIButton>().isEnabled == false)
                    {
                        m_AdViewGetRuby.GetComponent<UIButton>().isEnabled = true;
                    }
                }
                else
                {
                    TimeSpan cooltime = new TimeSpan(0, 0, m_AdViewRubyTime);

                    TimeSpan remainingTime = cooltime - elapsed;

                    m_UILabelAdViewRubyTimer.text = string.Format(TableManager.Instance.GetCaption("AdView_RestTime", string.Empty), remainingTime.Minutes.ToString("0"), remainingTime.Seconds.ToString("00"));

                    if (m_AdViewGetRuby.GetComponent<UIButton>().isEnabled == true)
                    {
                        m_AdViewGetRuby.GetComponent<UIButton>().isEnabled = false;
                    }
                }
            }
        }
    }
}
