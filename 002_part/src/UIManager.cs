/*
 * Drives the main game screen's NGUI interface. Awake registers this object with GameManager,
 * fills the UI pool with coin labels, spawns the secretary NPC and initialises every popup menu.
 * Start sets captions, binds button clicks by method name and starts a repeating upgrade-badge
 * check. Most Pop* methods call CloseAll or CloseFestival before opening a menu, and
 * GetPopupEscape and CloseAll check the popups in one fixed priority order. Floating number labels
 * come from the "UI" pool, are moved with iTween and faded with TweenAlpha, and EndLabelAnim
 * returns them to the pool. Ad-gated menus store m_AdAfterArdor and m_TargetUIMenu so the *AfterAd
 * methods can open the requested menu later.
 */
using UnityEngine;
using System.Collections;
using System;
using DG.Tweening;

public class UIManager : MonoBehaviour 
{
    /// <summary>
    /// Opened by OpenPublisherWebPage, which EventButtonSetting binds to m_PublisherWebButton.
    /// </summary>
    private const string m_PublisherWebPageURL = "https://play.google.com/store/apps/dev?id=0000000000000000000";

    public Transform m_RootUI;
    public UICamera m_UIMainCamera;

    /// <summary>
    /// Put on the "TapBox" layer by SetTapLayer.
    /// </summary>
    public Transform m_TapBox;
    public Transform m_TapLabelPoint;
    public Transform m_TapLabelAnimEndPoint;
    public Transform m_TaxLabelPoint; 
    public Transform m_TaxLabelAnimEndPoint;    
    
    /// <summary>
    /// Parent for pooled labels when they are spawned and when EndLabelAnim despawns them.
    /// </summary>
    public Transform m_PrefabPreSpawnPoint;
    public float m_TapLabelAnimTime = 2.0f;
    public float m_TaxLabelAnimTime = 2.0f;
    public float m_TimeResultLabelAnimTime = 2.0f;
    /// <summary>
    /// UpdateArdorPointLabelAnim sets this to 1.0 each time it runs, so the inspector value only
    /// lasts until the first ardor animation.
    /// </summary>
    public float m_ArdorLabelAnimTime = 2.0f;
    /// <summary>
    /// Duration of the scale-up of the festival ratio label in SetFestivalEvent.
    /// </summary>
    public float m_FestivalAnimTime = 1.0f;

    /// <summary>
    /// PopupInit reparents the start and end points under m_ArdorAnimParent and replaces their
    /// positions, so positions set in the inspector do not last.
    /// </summary>
    public Transform m_ArdorAnimStartPoint;
    public Transform m_ArdorAnimEndPoint;
    public Transform m_ArdorAnimParent;

    public UILabel m_UILabelCityEnglish;
    public UILabel m_UILabelTotalGold;
    public UILabel m_UILabelPopulation;
    public UILabel m_UILabelPopulationPercent;
    public UISlider m_UISliderPopulation;
    public UILabel m_UILabelRevivalCount;
    public UILabel m_UILabelCityLevel;
    public UILabel m_UILabelUserName;
    public UILabel m_UILabelChallenge;
    
    /// <summary>
    /// Tax label that is on screen but not yet flying. Null means the next TaxCoinLabelUp spawns a
    /// new one.
    /// </summary>
    UILabel m_UILabelTax;
    /// <summary>
    /// Same role as m_UILabelTax, for TimeresultCoinLabelUp.
    /// </summary>
    [HideInInspector]public UILabel m_UILabelStock;
    public Transform m_TimeResultAnimStartPoint;
    public Transform m_TimeResultAnimEndPoint;
    
    public UIMenu m_UIUpgrade;
    public UIMenu m_UIShopVehicle;
    public UIMenu m_UIImageMessage;
    public UIMenu m_UITextMessage;
    public UIMenu m_UIOption;
    public UIMenu m_UIGameTip;
    public UIMenu m_UIFestivalLevelEffect;
    public UIMenu m_UIArdor;
    public UIMenu m_UIFestival;
    public UIMenu m_UIMission;
    public UIMenu m_UIAcountShop;
    public UIMenu m_UIPackageShop;
    public UIMenu m_UIQuit;

    /// <summary>
    /// Set true by PopArdor and false by PopUpgrade. ClosePackageShop uses it to choose between
    /// PopupArdorAfterAd and PopUpgradeAfterAd.
    /// </summary>
    [HideInInspector]public bool m_AdAfterArdor = false;
    /// <summary>
    /// Menu requested by the last PopUpgrade, kept so PopUpgradeAfterAd can open it after the ad
    /// check.
    /// </summary>
    [HideInInspector]public UIMenu m_TargetUIMenu;
    /// <summary>
    /// Set by PopPackageShop so that only the next ClosePackageShop goes on to open the deferred
    /// menu.
    /// </summary>
    bool m_PopPackage = false;

    //메뉴
    public UIButton m_UIButtonUpgrade;
    public UIButton m_UIButtonShopVehicle;
    public UIButton m_UIButtonTimeEvent;
    public UIButton m_UIButtonFestival;
    public UIButton m_UIButtonOption;
    public UIButton m_UIButtonAcheivement;
    public UIButton m_UIButtonLeaderBoard;
    public UIButton m_UIButtonGameTip;
    public UIButton m_UIButtonFestivalLevelEffect;
    public UIButton m_UIButtonArdor;
    public UIButton m_UIButtonMission;

    public UISprite m_UISpriteTimeEvent;
    public UISprite m_UISpriteFestival;

    /// <summary>
    /// Last menu opened through PopUpgrade or PopUpgradeAfterAd. ClosePop closes it, and
    /// GetPopupEscape checks it last.
    /// </summary>
    private UIMenu m_LastPopMenu;

    public GameObject m_FestivalLogo;
    public GameObject m_FestivalLevelUp;
    public GameObject m_UILabelFestivalRatio;

    /// <summary>
    /// True when the next SetFestivalEvent call should play the festival-start logo. It is cleared
    /// once the logo plays and set again when the event becomes enabled.
    /// </summary>
    bool m_FestivalLogoAnim = true;

    public UILabel m_UILabelRatio;
    public UILabel m_UILabelRatioPoint;
    public UILabel m_UILabelRatioStartFestivals;
    public UILabel m_UILableFestvialProgress;
    public UILabel m_UILabelFestivalEffect;

    public UILabel m_UILabelFestivalLevel;
    public UISlider m_UISliderFestivalExp;
    
    [HideInInspector]public Transform m_NPC;
    [HideInInspector]public Animator m_NPCAnim;
    /// <summary>
    /// True from the moment a simple message is accepted until its trailing delay ends. While it is
    /// true, non-forced SimpleMessage calls are ignored.
    /// </summary>
    public bool m_NPCAnimIsOn = false;

    public Transform m_SimpleMessage;
    public Transform m_SimpleMessagePosOn;
    public Transform m_SimpleMessagePosOff;
    public UILabel m_UILabelSimpleMessage;
    public UISprite m_UISpriteSimpleMessage;

    /// <summary>
    /// Used when SimpleMessage is called with time -1.
    /// </summary>
    public float m_DefaultSimpleMessageOnTime = 2.5f;
    /// <summary>
    /// Used as a duration in seconds for each slide of the message panel, not as a speed.
    /// </summary>
    public float m_SimpleMessageMoveSpeed = 1.0f;
    /// <summary>
    /// True while a forced simple message is sliding or showing. It stops a second forced message
    /// from cutting it off.
    /// </summary>
    bool m_AlreadyByforce = false;

    public UIGrid m_UpgradeGrid;
    public GameObject m_CanUpgradeCity;
    public GameObject m_CanUpgradePR;
    public GameObject m_CanUpgradePoint;
    /// <summary>
    /// Seconds between runs of CanUpgradeCheck.
    /// </summary>
    public float m_UpgradeCheckTime = 1.0f;

    public UILabel m_FestivalCount;
    /// <summary>
    /// Tracks whether the festival popup is open. PopFestival toggles it, and CloseFestival acts
    /// only when it is true.
    /// </summary>
    bool m_FestivalPopIsOn = false;

    public UILabel m_UILabelUserArdorPoint;
    /// <summary>
    /// Ardor points gathered while a menu is open. ClosePop shows them in one animated label and
    /// UpdateArdorPointLabelAnim resets the sum to 0.
    /// </summary>
    long m_AdditiveArdorPoint;

    public UILabel m_UILabelUserRubyPoint; 
    
    public UIButton m_UIButtonAutoTouch;
        
    public UILabel m_UILabelAuto_EN;
    public UILabel m_UILabelAuto_EE;
    public UILabel m_UILabelAutoCount;
    public UILabel m_UILabelAutoCondition;
    public Transform m_AutoHandEffect;
    public Transform m_AutoHandNormal;
    
    public UISlider m_UISliderAutoGet;
    public UISlider m_UISliderAutoUse;

    public Transform m_AutoTouchEffectPoint;
    
    public UIButton m_AutoContinueToggle;
    public Transform m_AutoContinueOn;
    public Transform m_AutoContinueOff;    
    public Color m_AutoContinueAnimTargetColor;
    /// <summary>
    /// Captured in SetCaption from the off-state sprite before any tween runs, so
    /// AutoLabelAnimCoroutine can tween back to it.
    /// </summary>
    private Color m_AutoContinueAnimOriginColor;
    private float m_AutoContinueAnimDuration = 1.0f;

    private bool m_ShowPopup;

    public GameObject m_ADCover;
    public UIButton m_PublisherWebButton;

    public GameObject m_Networking;

    //터치 블럭 레이어
    public GameObject m_TapBlockTopMenu;
    public GameObject m_TapBlockBootomMenu;
    public GameObject m_TapBlockFestivalMenu;
    public GameObject m_TapBlockAutoBoostMenu;
    public GameObject m_TapBlockUICountShopMenu;

    /// <summary>
    /// Icon and text groups for the three counters that UpdateMayorBank writes.
    /// </summary>
    public MayorBank MayerBank;
    public GameObject VehicleNotice;

    void Awake()
    {
	    // Registers first, so GameManager.Instance.UIManager already points at this object during
	    // the rest of Awake.
	    GameManager.Instance.UIManager = this;

        // Asks the "UI" pool for 10 coin labels parked under m_PrefabPreSpawnPoint, before any tap
        // needs one.
        SpawnManager.Instance.Create( 10, "UI", "UICoinLabel", DirectoryPath.Prefabs_UI, m_PrefabPreSpawnPoint );

        // The NPC prefab name comes from the user's Secretary value. Only the first element of the
        // returned array is kept.
        m_NPC = SpawnManager.Instance.Create( 1, "UI", GameManager.Instance.UserInfo.Secretary, DirectoryPath.Prefabs_NPC, m_RootUI)[0];
        m_NPCAnim = m_NPC.GetComponent<Animator>();
        
        PopupInit();
        
        m_UISpriteTimeEvent.fillAmount = 1.0f;
        m_UISpriteFestival.fillAmount = 1.0f;
        // Zero scale hides the ratio label until SetFestivalEvent grows it to Vector3.one with
        // iTween.ScaleTo.
        m_UILabelFestivalRatio.transform.localScale = Vector3.zero;
        
        if( m_FestivalLogo.activeSelf ) 
            m_FestivalLogo.SetActive( false );

        // The overlay is switched on only while its loading caption is set. After that it stays
        // hidden until Networking(true) is called.
        m_Networking.SetActive( true );                
        MUtil.FindChildCompoenet<UILabel>( m_Networking.transform, "UILabelLoading" ).text = TableManager.Instance.GetCaption( "LoadingImage_Loading" );
        m_Networking.SetActive( false );

        m_UILableFestvialProgress.gameObject.SetActive( false );
        // The message panel starts off screen. SimpleMessageOn slides it between the off and on
        // points.
        m_SimpleMessage.position = m_SimpleMessagePosOff.position;
        // The sprite name is the lower-cased Secretary value, so the message icon matches the NPC
        // spawned above.
        m_UISpriteSimpleMessage.spriteName = GameManager.Instance.UserInfo.Secretary.ToLower();

        m_ShowPopup = false;
        SetTapLayer();
    }

    /// <summary>
    /// Uses LayerMask.NameToLayer to put the tap box on "TapBox" and all five menu blockers on
    /// "TapBlock".
    /// </summary>
    private void SetTapLayer()
    {
        // 클릭잡을 룸 레이어 생성
        int nClickLayer = LayerMask.NameToLayer( "TapBox" );
        m_TapBox.gameObject.layer = nClickLayer;

        // 터치블럭 레이어 생성
        int nTapBlockLayer = LayerMask.NameToLayer( "TapBlock" );

        m_TapBlockTopMenu.layer = nTapBlockLayer;
        m_TapBlockBootomMenu.layer = nTapBlockLayer;
        m_TapBlockFestivalMenu.layer = nTapBlockLayer;
        m_TapBlockAutoBoostMenu.layer = nTapBlockLayer;
        m_TapBlockUICountShopMenu.layer = nTapBlockLayer;
    }

    /// <summary>
    /// Activates each popup menu before calling its Init, so Init runs on an active GameObject. The
    /// Pop* methods activate the object again before calling Popup(true).
    /// </summary>
    void PopupInit()
    {
        m_UIUpgrade.gameObject.SetActive( true ); 
        m_UIUpgrade.Init();
        
        m_UIShopVehicle.gameObject.SetActive( true ); 
        m_UIShopVehicle.Init();
        
        m_UIImageMessage.gameObject.SetActive( true ); 
        m_UIImageMessage.Init();
        
        m_UITextMessage.gameObject.SetActive( true ); 
        m_UITextMessage.Init();
        
        m_UIOption.gameObject.SetActive( true );
        m_UIOption.Init();

        m_UIGameTip.gameObject.SetActive( true );
        m_UIGameTip.Init();

        m_UIFestivalLevelEffect.gameObject.SetActive( true );
        m_UIFestivalLevelEffect.Init();

        m_UIArdor.gameObject.SetActive( true );
        m_UIArdor.Init();

        m_UIFestival.gameObject.SetActive( true );
        m_UIFestival.Init();

        m_UIMission.gameObject.SetActive( true );
        m_UIMission.Init();

        m_UIAcountShop.gameObject.SetActive( true );
        m_UIAcountShop.Init();

        m_UIPackageShop.gameObject.SetActive( true );
        m_UIPackageShop.Init();

        m_UIQuit.gameObject.SetActive( true );
        m_UIQuit.Init();

        // The same activate, set caption, deactivate pattern as in Awake, applied to the level-up
        // label.
        m_FestivalLevelUp.SetActive( true );
        MUtil.FindChildCompoenet<UILabel>( m_FestivalLevelUp.transform, "UILabelFestivalUp").text = TableManager.Instance.GetCaption( "FestivalLevelUp");
        m_FestivalLevelUp.SetActive( false );

        // Positions are local to m_ArdorAnimParent: x stays -40 and y goes from -660 to -50, so
        // the ardor label rises 610 units.
        m_ArdorAnimStartPoint.parent = m_ArdorAnimParent;
        m_ArdorAnimStartPoint.localPosition = new Vector3( -40.0f, -660.0f, 0.0f );
        m_ArdorAnimEndPoint.parent = m_ArdorAnimParent;
        m_ArdorAnimEndPoint.localPosition = new Vector3( -40.0f, -50.0f, 0.0f );
    }

    public void Networking( bool value )
    {
        m_Networking.SetActive( value );        
    }
    
    /// <summary>
    /// Finds the first active popup in priority order and returns true. Unless justValue is set, it
    /// also closes that one popup. For example, with Option and Festival both open, only Option is
    /// closed. It returns false when nothing is open, and justValue=true lets a caller ask without
    /// closing anything.
    /// </summary>
    public bool GetPopupEscape( bool justValue = false )
    {
        if( m_UIQuit.gameObject.activeSelf )
        {
            if( !justValue ) CloseQuit();                        
            return true;
        }
        else if( m_UIGameTip.gameObject.activeSelf )
        {
            if( !justValue ) CloseGameTip();                        
            return true;
        }
        else if( m_UIImageMessage.gameObject.activeSelf )
        {
            if( !justValue ) CloseImageMessage();            
            return true;
        }
        else if( m_UITextMessage.gameObject.activeSelf )
        {
            if( !justValue )
            {
                // Closing the text message through this path also pays out a pending mission
                // reward. CloseAll does not do this.
                CloseTextMessage();
                if( GameManager.Instance.GameController.m_MissionComplete )
                {
                    GameManager.Instance.GameController.GetMissionReward( GameManager.Instance.GameController.m_MissionCompleteIdx, GameManager.Instance.GameController.m_MissionCompleteOnStart );
                }
            }            
            return true;
        }
        else if( m_UIOption.gameObject.activeSelf )
        {
            if( !justValue ) CloseOption();            
            return true;
        }               
        else if( m_UIFestivalLevelEffect.gameObject.activeSelf )
        {
            if( !justValue ) CloseFestivalLevelList();
            return true;
        }
        else if( m_UIMission.gameObject.activeSelf )
        {
            if( !justValue ) CloseMission();
            return true;
        }
        else if( m_UIArdor.gameObject.activeSelf )
        {
            if( !justValue ) CloseArdor();
            return true;
        }
        else if( m_UIAcountShop.gameObject.activeSelf )
        {
            if( !justValue ) CloseAcountShop();
            return true;
        }
        else if( m_UIPackageShop.gameObject.activeSelf )
        {
            if( !justValue ) ClosePackageShop();
            return true;
        }        
        else if( m_UIFestival.gameObject.activeSelf )
        {
            if( !justValue ) CloseFestival();            
            return true;
        }
        else if( m_LastPopMenu != null && m_LastPopMenu.gameObject.activeSelf )
        {
            if( !justValue ) ClosePop();            
            return true;
        }
        return false;
    }

    /// <summary>
    /// Closes every active popup in the same order GetPopupEscape uses. bgm is passed to ClosePop,
    /// and false leaves the game BGM unstarted. An open image message is closed through
    /// CloseImageMessage, which also calls RestartGame(true).
    /// </summary>
    void CloseAll( bool bgm = true )
    {
        if( m_UIQuit.gameObject.activeSelf ) CloseQuit();
        if( m_UIGameTip.gameObject.activeSelf ) CloseGameTip();
        if( m_UIImageMessage.gameObject.activeSelf ) CloseImageMessage();
        if( m_UITextMessage.gameObject.activeSelf ) CloseTextMessage(bgm);
        if( m_UIOption.gameObject.activeSelf ) CloseOption();
        if( m_UIFestivalLevelEffect.gameObject.activeSelf ) CloseFestivalLevelList();
        if( m_UIMission.gameObject.activeSelf ) CloseMission();
        if( m_UIArdor.gameObject.activeSelf ) CloseArdor();
        if( m_UIAcountShop.gameObject.activeSelf ) CloseAcountShop();
        if( m_UIPackageShop.gameObject.activeSelf ) ClosePackageShop();
        if( m_UIFestival.gameObject.activeSelf ) CloseFestival();                        
        if( m_LastPopMenu != null && m_LastPopMenu.gameObject.activeSelf ) ClosePop(bgm);                        
    }
    
    /// <summary>
    /// Order matters: captions come first, then click bindings, then the initial values, and
    /// finally the polling coroutine.
    /// </summary>
    void Start () 
    {
        SetCaption();        
        EventButtonSetting();        
        UISetting();

        StartCoroutine( "CanUpgradeCheck" );        
    }

    /// <summary>
    /// Starts itself again by name after each pass, so it loops every m_UpgradeCheckTime seconds
    /// until StopCoroutine("CanUpgradeCheck") is called. VehicleNotice shows when either a car or
    /// another vehicle can be bought.
    /// </summary>
    IEnumerator CanUpgradeCheck()
    {
        yield return new WaitForSeconds( m_UpgradeCheckTime );
        UpdateUpgradePoint();
        VehicleNotice.SetActive( GameManager.Instance.GameController.GetPossibleBuyCar() || GameManager.Instance.GameController.GetPossibleBuyEtcVehicle() );
        StartCoroutine( "CanUpgradeCheck" );
    }
    
    void SetCaption()
    {
        //타이틀
        m_UILabelCityEnglish.text = TableManager.Instance.GetCaption( "Name_CityLevel_English" );
        m_UILabelAuto_EN.text = TableManager.Instance.GetCaption( "Name_Auto_English" );
        // Both auto labels use the same caption key.
        m_UILabelAuto_EE.text = TableManager.Instance.GetCaption( "Name_Auto_English" );        
        m_UILabelChallenge.text = TableManager.Instance.GetCaption( "Name_Challenge" );        
        m_UILabelFestivalEffect.text = TableManager.Instance.GetCaption( "FestivalEffect_Button" );

        //버튼
        MUtil.FindChildCompoenet<UILabel>( m_UIButtonUpgrade.transform, "UILabelButtonName").text = TableManager.Instance.GetCaption( "Name_Investment" );        
        MUtil.FindChildCompoenet<UILabel>( m_UIButtonShopVehicle.transform, "UILabelButtonName").text = TableManager.Instance.GetCaption( "Main_Menu02" );        
        MUtil.FindChildCompoenet<UILabel>( m_UIButtonTimeEvent.transform, "UILabelButtonName").text = TableManager.Instance.GetCaption( "Name_Stock" );        
        MUtil.FindChildCompoenet<UILabel>( m_UIButtonFestival.transform, "UILabelButtonName").text = TableManager.Instance.GetCaption( "Name_Festival" );
        MUtil.FindChildCompoenet<UILabel>( m_UIButtonArdor.transform, "UILabelButtonName").text = TableManager.Instance.GetCaption( "Name_ArdorShop" );

        MUtil.FindChildCompoenet<UILabel>( m_AutoContinueOn, "UILabelAutoContinue" ).text = TableManager.Instance.GetCaption( "Auto_Continue" );
        m_AutoContinueAnimOriginColor = m_AutoContinueOff.GetComponent<UISprite>().color;   
        MUtil.FindChildCompoenet<UILabel>( m_AutoContinueOff, "UILabelAutoContinue" ).text = TableManager.Instance.GetCaption( "Auto_Continue" );
    }

    /// <summary>
    /// Binds handlers by method name, so renaming a target method breaks its button. PopUpgrade
    /// receives a UIMenu argument, which lets the upgrade and vehicle-shop buttons share it.
    /// </summary>
    void EventButtonSetting()
    {
        //팝업관련
        MUtil.AddNGUIButtonOnClickEvent( m_UIButtonOption, this, "PopOption", null );
        MUtil.AddNGUIButtonOnClickEvent( m_UIButtonGameTip, this, "PopGameTip", null );
        MUtil.AddNGUIButtonOnClickEvent( m_UIButtonAcheivement, GameManager.Instance.GameController, "ShowAcheivement", null );
        MUtil.AddNGUIButtonOnClickEvent( m_UIButtonLeaderBoard, GameManager.Instance.GameController, "ShowLeaderboad", null );

        MUtil.AddNGUIButtonOnClickEvent( m_UIButtonUpgrade, this, "PopUpgrade", typeof( UIMenu ), m_UIUpgrade );
        MUtil.AddNGUIButtonOnClickEvent( m_UIButtonShopVehicle, this, "PopUpgrade", typeof( UIMenu ), m_UIShopVehicle );
        MUtil.AddNGUIButtonOnClickEvent( m_UIButtonTimeEvent, GameManager.Instance.GameController, "StartTimeEvent", null );        
        MUtil.AddNGUIButtonOnClickEvent( m_UIButtonFestival, GameManager.Instance.GameController, "TryFestivalEvent", null );
        MUtil.AddNGUIButtonOnClickEvent( m_UIButtonFestivalLevelEffect, this, "PopFestivalLevelList", null );

        MUtil.AddNGUIButtonOnClickEvent( m_UIButtonArdor, this, "PopArdor", null );
        MUtil.AddNGUIButtonOnClickEvent( m_UIButtonMission, this, "PopMission", null );

        MUtil.AddNGUIButtonOnClickEvent( m_UIButtonAutoTouch, GameManager.Instance.GameController, "StartAutoTouch", null );        
        MUtil.AddNGUIButtonOnClickEvent( m_AutoContinueToggle, GameManager.Instance.GameController, "SetAutoContinue", null );

        MUtil.AddNGUIButtonOnClickEvent( m_PublisherWebButton, this, "OpenPublisherWebPage", null );

        // The "on" marker starts hidden. AutoContinueToggle shows or hides it later.
        m_AutoContinueOn.gameObject.SetActive( false );
    }

    void UISetting()
    {
        m_AutoHandEffect.gameObject.SetActive( false );
        
        UpdateUpgradePoint();
        UpdateRevivalPoint();
        UpdateFestivalLevel();
        UpdateFestivalCount();
        
        SetArdorPointLabel();
        UpdateRubyPointLabel();

        UpdateAutoLabel();        
    }

    public void UpdateUpgradePoint()
    {
        m_CanUpgradeCity.SetActive( GameManager.Instance.GameController.GetPossibleCityUpgrade() );
        m_CanUpgradePR.SetActive( GameManager.Instance.GameController.GetPossiblePRUpgrade() );
        // Repositions the grid after the badges change, so the visible badges close up.
        m_UpgradeGrid.Reposition();
    }

    public void UpdateRevivalPoint()
    {
        // The badge shows only while RevivalPoint is above 0.
        m_CanUpgradePoint.SetActive( GameManager.Instance.UserInfo.RevivalPoint > 0 );
    }

    public void UpdateAutoLabel()
    {
        m_UILabelAutoCount.text = GameManager.Instance.UserInfo.AutoCount.ToString();
    }

    public void UpdateAutoSave( float percent, long CurrentCount )
    {
        m_UILabelAutoCondition.text = CurrentCount.ToString();
        m_UISliderAutoGet.value = percent;
    }

    /// <summary>
    /// (int)CurrentTime is divided by 60 as an integer. For example, 125.5 gives Minute 2 and Sec
    /// 5.5, shown as "2:05.5". The slider is CurrentTime/FullTime, so FullTime must be non-zero or
    /// the float division gives infinity or NaN.
    /// </summary>
    public void UpdateAutoUse( float FullTime, float CurrentTime )
    {
        int Minute = (int)CurrentTime / 60;
        float Sec = CurrentTime % 60.0f;
        m_UILabelAutoCondition.text = Minute.ToString("0")+":"+Sec.ToString("00.0");
        m_UISliderAutoUse.value = CurrentTime / FullTime;
    }

    /// <summary>
    /// effect=true shows the hand effect and the use slider, hides the normal hand and the get
    /// slider, and disables the button. false reverses all of this.
    /// </summary>
    public void AutoTouchActiveToggle( bool effect )
    {
        m_AutoHandEffect.gameObject.SetActive( effect );
        m_UISliderAutoUse.gameObject.SetActive( effect );
        
        m_AutoHandNormal.gameObject.SetActive( !effect );
        m_UISliderAutoGet.gameObject.SetActive( !effect );

        m_UIButtonAutoTouch.isEnabled = !effect;
    }

    public void AutoContinueToggle( bool active )
    {
        m_AutoContinueOn.gameObject.SetActive( active );
    }

    public void AutoLabelAnim()
    {
        // Stopping first means a repeated call restarts the flash from the target-colour tween
        // instead of running two coroutines at once.
        StopCoroutine( "AutoLabelAnimCoroutine" );
        StartCoroutine( "AutoLabelAnimCoroutine" );
    }

    /// <summary>
    /// Tweens to the target colour, waits one duration, then tweens back to the captured original,
    /// so one flash takes two durations.
    /// </summary>
    IEnumerator AutoLabelAnimCoroutine()
    {        
        TweenColor.Begin( m_AutoContinueOff.gameObject, m_AutoContinueAnimDuration, m_AutoContinueAnimTargetColor );
        yield return new WaitForSeconds( m_AutoContinueAnimDuration );
        TweenColor.Begin( m_AutoContinueOff.gameObject, m_AutoContinueAnimDuration, m_AutoContinueAnimOriginColor );
    }

    public void UpdateFestivalLevel()
    {
        // The level number shown is the table row's Idx. The slider is FestivalEXP over that
        // level's Exp, so 30 of 120 gives 0.25.
        TBFestivalLevel festivalLevel = TableManager.Instance.GetFestivalLevel( GameManager.Instance.UserInfo.FestivalLevel );
        m_UILabelFestivalLevel.text = festivalLevel.Idx.ToString();
        m_UISliderFestivalExp.value = (float)GameManager.Instance.UserInfo.FestivalEXP / (float)festivalLevel.Exp;
    }

    /// <summary>
    /// The counter shows only when FestivalPoint is above 0, and its text is updated only while it
    /// is visible.
    /// </summary>
    public void UpdateFestivalCount()
    {
        bool isActive = GameManager.Instance.UserInfo.FestivalPoint > 0;
        m_FestivalCount.gameObject.SetActive( isActive );
        
        if( m_FestivalCount.gameObject.activeSelf )
            m_FestivalCount.text = GameManager.Instance.UserInfo.FestivalPoint.ToString();        
    }

    public void PopGameTip()
    {
        CloseAll();

        m_UIGameTip.gameObject.SetActive( true );
        m_UIGameTip.Popup( true );
    }
    
    void CloseGameTip()
    {
        m_UIGameTip.Popup( false );
    }

    /// <summary>
    /// Closes only the festival popup. Other open popups stay open.
    /// </summary>
    public void PopFestivalLevelList()
    {
        CloseFestival();

        m_UIFestivalLevelEffect.gameObject.SetActive( true );
        m_UIFestivalLevelEffect.Popup( true );
    }

    void CloseFestivalLevelList()
    {
        m_UIFestivalLevelEffect.Popup( false );
    }

    public void PopMission()
    {
        CloseAll();

        m_UIMission.gameObject.SetActive( true );
        m_UIMission.Popup( true );
    }

    void CloseMission()
    {
        m_UIMission.Popup( false );
    }

    public void PopAcountShop()
    {
        CloseAll();

        m_UIAcountShop.gameObject.SetActive( true );
        m_UIAcountShop.Popup( true );        
    }

    public void CloseAcountShop()
    {
        if( m_UIAcountShop.gameObject.activeSelf )
        {            
            m_UIAcountShop.Popup( false );            
        }
    }
    
    /// <summary>
    /// The flag is set after CloseAll, so a package shop closed inside CloseAll cannot use up this
    /// new request.
    /// </summary>
    public void PopPackageShop()
    {
        CloseAll();
        m_PopPackage = true;

        m_UIPackageShop.gameObject.SetActive( true );
        m_UIPackageShop.Popup( true );
    }

    /// <summary>
    /// When the shop was opened by PopPackageShop, closing it opens the deferred menu once.
    /// m_AdAfterArdor true opens the ardor shop, and false opens m_TargetUIMenu.
    /// </summary>
    public void ClosePackageShop()
    {
        m_UIPackageShop.Popup( false );        
        if( m_PopPackage )
        {
            m_PopPackage = false;
            if( m_AdAfterArdor )
            {
                PopupArdorAfterAd();
            }
            else
            {
                PopUpgradeAfterAd();
            }
        }
    }   
    
    /// <summary>
    /// Closes nothing first. Quit is the first popup GetPopupEscape checks.
    /// </summary>
    public void PopQuit()
    {        
        m_UIQuit.gameObject.SetActive( true );
        m_UIQuit.Popup( true );
    }

    public void CloseQuit()
    {
        m_UIQuit.Popup( false );
    }

    /// <summary>
    /// Opens the ardor shop only when CheckAdPopup returns false. Otherwise it relies on
    /// PopupArdorAfterAd being called later, with m_AdAfterArdor already true.
    /// </summary>
    void PopArdor()
    {       
        CloseFestival();
        m_AdAfterArdor = true;        
        if( !GameManager.Instance.GameController.CheckAdPopup() )
        {
            m_UIArdor.gameObject.SetActive( true );
            m_UIArdor.Popup( true );
        }        
    }

    public void PopupArdorAfterAd()       
    {
        CloseFestival();                
        m_UIArdor.gameObject.SetActive( true );
        m_UIArdor.Popup( true );        
    }

    void CloseArdor()
    {
        m_UIArdor.Popup( false );
    }

    void CloseShopVehicle()
    {
        m_UIShopVehicle.Popup( false );
    }

    /// <summary>
    /// Toggles the popup: a second call closes it.
    /// </summary>
    public void PopFestival()
    {
        if( m_FestivalPopIsOn )
        {            
            CloseFestival();
            m_FestivalPopIsOn = false;
        }
        else
        {
            m_FestivalPopIsOn = true;
            m_UIFestival.gameObject.SetActive( true );
            m_UIFestival.Popup( true );
        }        
    }    

    public void CloseFestival()
    {
        if( m_FestivalPopIsOn )
        {        
            m_UIFestival.Popup( false );
            m_FestivalPopIsOn = false;
        }
    }

    /// <summary>
    /// Only adds to the sum. Nothing is shown until ClosePop.
    /// </summary>
    public void AdditiveArdorPoint( long additive )
    {
        m_AdditiveArdorPoint += additive;
    }

    /// <summary>
    /// Clears the sum, then spawns a pooled label showing the amount. The label moves up over 1 s
    /// while fading over 3 s. EndLabelAnim despawns it when the move ends, at about two-thirds
    /// opacity.
    /// </summary>
    void UpdateArdorPointLabelAnim( long additive )
    {
        m_AdditiveArdorPoint = 0;

        Vector3 startPoint = m_ArdorAnimStartPoint.position;
        Vector3 endPoint = m_ArdorAnimEndPoint.position;

        float alphaTime = 3.0f;
        m_ArdorLabelAnimTime = 1.0f;

        UILabel label = SpawnManager.Instance.Spawn( "UI", "UILabelArdorPoint", DirectoryPath.Prefabs_UI, m_PrefabPreSpawnPoint ).GetComponent<UILabel>();
        label.transform.localScale = Vector3.one;
        label.alpha = 1.0f;
        label.text = additive.ToString();
        label.transform.position = startPoint;
        
        Hashtable hash = new Hashtable();
        hash.Add( "position",       endPoint );                     //위치
        hash.Add( "time",           m_ArdorLabelAnimTime );              //이동시간
        hash.Add( "easetype",       iTween.EaseType.easeInOutSine );    //이징타입        
        hash.Add( "oncomplete",     "EndLabelAnim" );
        hash.Add( "oncompleteparams", label.transform );
        hash.Add( "oncompletetarget", this.gameObject );

        iTween.MoveTo( label.gameObject, hash );
        TweenAlpha.Begin( label.gameObject, alphaTime, 0.0f );

        // The total label is refreshed after m_ArdorLabelAnimTime, at the moment the flying label
        // arrives.
        StartCoroutine( "UpdateArdorPointLabel");        
    }

    IEnumerator UpdateArdorPointLabel()
    {
        yield return new WaitForSeconds( m_ArdorLabelAnimTime );
        m_UILabelUserArdorPoint.text = GameManager.Instance.UserInfo.PassionPoint.ToString();
    }
    
    public void SetArdorPointLabel()
    {
        m_UILabelUserArdorPoint.text = GameManager.Instance.UserInfo.PassionPoint.ToString();
    }

    public void UpdateRubyPointLabel()
    {
        m_UILabelUserRubyPoint.text = GameManager.Instance.UserInfo.Ruby.ToString();
    }

    void PopOption()
    {
        CloseFestival();

        m_UIOption.gameObject.SetActive( true );
        m_UIOption.Popup( true );
    }

    void CloseOption()
    {
        m_UIOption.Popup( false );
    }

    /// <summary>
    /// Clears m_AdAfterArdor and stores the target before the ad check, so PopUpgradeAfterAd can
    /// open the right menu if CheckAdPopup returns true. Only m_UIUpgrade switches to the upgrade
    /// BGM. The vehicle shop keeps the current music.
    /// </summary>
    void PopUpgrade( UIMenu target )
    {        
        CloseFestival();
        m_AdAfterArdor = false;
        m_TargetUIMenu = target;        
        if( !GameManager.Instance.GameController.CheckAdPopup()  )
        {
            m_LastPopMenu = target;
            target.gameObject.SetActive( true );
            target.Popup( true );

            //업그레이드 화면이면 배경음악 변경
            if( target == m_UIUpgrade )
            {
                SoundManager.Instance.PlayBGM( "UpgradeBGM" );
            }
        }        
    }

    /// <summary>
    /// Depends on m_TargetUIMenu having been set by an earlier PopUpgrade.
    /// </summary>
    public void PopUpgradeAfterAd()
    {
        CloseFestival();        
        
        m_LastPopMenu = m_TargetUIMenu;
        m_TargetUIMenu.gameObject.SetActive( true );
        m_TargetUIMenu.Popup( true );

        //업그레이드 화면이면 배경음악 변경
        if( m_TargetUIMenu == m_UIUpgrade )
        {
            SoundManager.Instance.PlayBGM( "UpgradeBGM" );
        }
    }
    
    /// <summary>
    /// Restarts the game BGM, which replaces the upgrade BGM, unless playGameBGM is false. It then
    /// closes the last menu, flushes any gathered ardor points as an animated label, and calls
    /// SetCamera(false).
    /// </summary>
    void ClosePop(bool playGameBGM = true)
    {
        if( playGameBGM ) GameManager.Instance.GameController.PlayGameBGM();

        // Uses Unity's object-to-bool conversion, which is false for both null and destroyed
        // objects.
        if( m_LastPopMenu )
        {
            m_LastPopMenu.Popup(false);
        }
        
        //팝업 닫힐시 점수가 있으면 아답트 포인트 날림.        
        if( m_AdditiveArdorPoint  > 0  )
        {            
            UpdateArdorPointLabelAnim( m_AdditiveArdorPoint );
        }
             
        GameManager.Instance.GameController.SetCamera( false );
    }
    
    /// <summary>
    /// An empty title is replaced by the default message caption. Other popups are not closed
    /// first.
    /// </summary>
    public void PopTextMessage( string text, string title="", string subText = "", string subTitle = "", string anim="idle",  EventDelegate okEvent = null, bool select = false, EventDelegate cancelEvent = null )
    {
        if( title == string.Empty )
        {
            title = TableManager.Instance.GetCaption( "Name_Message_English" );
        }

        m_UITextMessage.gameObject.SetActive( true );
        m_UITextMessage.GetComponent<UITextMessage>().PopMessage( text, title, subText, subTitle, anim, okEvent, select, cancelEvent );
    }

    void CloseTextMessage( bool playGameBGM = true)
    {        
        // Moves the NPC back under m_RootUI and hides it before the message closes.
        if( m_NPC != null )
        {
            m_NPC.parent = m_RootUI;
            m_NPC.gameObject.SetActive( false );
        }      
        m_UITextMessage.GetComponent<UITextMessage>().CloseMessage();
    }

    public void UpdateMayerorBank()
    {
        // Passes false to UIImageMessage.UpdateMayorBank.
        m_UIImageMessage.GetComponent<UIImageMessage>().UpdateMayorBank( false );
    }

    /// <summary>
    /// Serializable so the inspector can fill all three icon and label groups.
    /// </summary>
    [System.Serializable]
    public class MayorBank
    {
        public GameObject ArdorRoot;
        public UISprite ArdorIcon;
        public UILabel  ArdorText;

        public GameObject AutoRoot;        
        public UISprite AutoIcon;
        public UILabel  AutoText;

        public GameObject FestivalRoot;
        public UISprite FestivalIcon;
        public UILabel  FestivalText;
    }

    /// <summary>
    /// CloseAll(false) closes menus without restarting the game BGM, then the music is stopped for
    /// the fail sound. The default arguments are caption keys and an image name.
    /// </summary>
    public void PopImageMessage( string caption = "CityFail_C_01", string discription = "CityFail_D_01",  string image = "OTL", string title = "CityFail_Title" )
    {
        CloseAll( false );
        SoundManager.Instance.StopBGM();
        SoundManager.Instance.PlayOneShot( "CityFail" );
        
        m_UIImageMessage.gameObject.SetActive( true );
        m_UIImageMessage.GetComponent<UIImageMessage>().PopMessage( caption, discription, image, title );

        StartCoroutine( "ScreenShot" );
    }

    IEnumerator ScreenShot()
    {
        // The 0.3-second wait lets the popup render before the capture is taken.
        yield return new WaitForSeconds( 0.3f );
        Application.CaptureScreenshot( GameManager.Instance.ScreenShotFileName );
    }

    public void CloseImageMessage()
    {
        m_UIImageMessage.GetComponent<UIImageMessage>().CloseMessage();
        // Closing the image message also restarts the game.
        GameManager.Instance.GameController.RestartGame( true );                
    }    

    /// <summary>
    /// Reuses one label: the first call spawns it and stores it in m_UILabelStock. Later calls with
    /// up=false reset that label's position, alpha and text. A call with up=true clears the field,
    /// flies the label to the end point while fading it, and EndLabelAnim returns it to the pool.
    /// For example, 100 then 150 update one label in place, then 200 with up=true sends it off.
    /// </summary>
    public void TimeresultCoinLabelUp( long value, bool up = false)
    {
        Vector3 startPoint = m_TimeResultAnimStartPoint.position;
        Vector3 endPoint = m_TimeResultAnimEndPoint.position;        
        UILabel label = null;

        if( m_UILabelStock == null )
        {
            label = SpawnManager.Instance.Spawn( "UI", "UICoinLabel2", DirectoryPath.Prefabs_UI, m_PrefabPreSpawnPoint ).GetComponent<UILabel>();
            label.transform.localScale = Vector3.one;
            label.alpha = 1.0f;
            label.text = value.ToString();
            label.transform.position = startPoint;
            m_UILabelStock = label;
        }
        else
        {
            label = m_UILabelStock;           
            label.alpha = 1.0f;
            label.transform.position = startPoint;
            label.text = value.ToString();
        }
        
        if( up )
        {
            m_UILabelStock = null;

            Hashtable hash = new Hashtable();
            hash.Add( "position",       endPoint );                     //위치
            hash.Add( "time",           m_TimeResultLabelAnimTime );              //이동시간
            hash.Add( "easetype",       iTween.EaseType.easeInOutSine );    //이징타입        
            hash.Add( "oncomplete",     "EndLabelAnim" );
            hash.Add( "oncompleteparams", label.transform );
            hash.Add( "oncompletetarget", this.gameObject );

            iTween.MoveTo( label.gameObject, hash );
            TweenAlpha.Begin( label.gameObject, m_TimeResultLabelAnimTime, 0.0f );
        }        
    }

    /// <summary>
    /// Same reuse rule as TimeresultCoinLabelUp, but for the tax label, the tax points and the
    /// "UICoinLabel" prefab.
    /// </summary>
    public void TaxCoinLabelUp(long value, bool up = false)
    {        
        Vector3 startPoint = m_TaxLabelPoint.position;
        Vector3 endPoint = m_TaxLabelAnimEndPoint.position;
        UILabel label = null;

        if( m_UILabelTax == null )
        {
            label = SpawnManager.Instance.Spawn( "UI", "UICoinLabel", DirectoryPath.Prefabs_UI, m_PrefabPreSpawnPoint ).GetComponent<UILabel>();
            label.transform.localScale = Vector3.one;
            label.alpha = 1.0f;
            label.text = value.ToString();
            label.transform.position = startPoint;
            m_UILabelTax = label;
        }
        else
        {
            label = m_UILabelTax;           
            label.alpha = 1.0f;
            label.transform.position = startPoint;
            label.text = value.ToString();
        }
        
        if( up )
        {
            m_UILabelTax = null;

            Hashtable hash = new Hashtable();
            hash.Add( "position",       endPoint );                     //위치
            hash.Add( "time",           m_TaxLabelAnimTime );              //이동시간
            hash.Add( "easetype",       iTween.EaseType.easeInOutSine );    //이징타입        
            hash.Add( "oncomplete",     "EndLabelAnim" );
            hash.Add( "oncompleteparams", label.transform );
            hash.Add( "oncompletetarget", this.gameObject );

            iTween.MoveTo( label.gameObject, hash );
            TweenAlpha.Begin( label.gameObject, m_TaxLabelAnimTime, 0.0f );
        }        
    }

    /// <summary>
    /// fillAmount runs from 0 to 1. The button is enabled only when enable is true, and the default
    /// is false.
    /// </summary>
    public void SetTimeEvent( float currentTime, bool enable = false )
    {                
        m_UISpriteTimeEvent.fillAmount = currentTime;        
        m_UIButtonTimeEvent.isEnabled = enable;
    }

    /// <summary>
    /// Plays the festival-start logo once per cycle. The first call while m_FestivalLogoAnim is
    /// true shows the logo and progress text and scales the ratio label up. EndFestivalLabelAnim
    /// then hides them. An enable=true call hides the progress text and re-arms the logo for the
    /// next cycle.
    /// </summary>
    public void SetFestivalEvent( float currentTime, bool enable = false )
    {
        m_UISpriteFestival.fillAmount = currentTime;        
        m_UIButtonFestival.isEnabled = enable;

        if( m_FestivalLogoAnim == true )
        {
            m_FestivalLogoAnim = false;

            // 축제 레벨 로고 활성화하고 Anim 후 비활성화            
            m_FestivalLogo.SetActive( true );
            m_UILableFestvialProgress.gameObject.SetActive( true );
            // The caption is a format string that receives FestivalRatio.
            m_UILableFestvialProgress.text = string.Format( TableManager.Instance.GetCaption("Festival_Progress"), GameManager.Instance.AdjustMent.FestivalRatio );

            Hashtable hash = new Hashtable();
            hash.Add( "scale",       Vector3.one );                     //크기
            hash.Add( "time",           m_FestivalAnimTime );              //이동시간
            hash.Add( "easetype",       iTween.EaseType.easeInOutSine );    //이징타입        
            hash.Add( "oncomplete",     "EndFestivalLabelAnim" );
            hash.Add( "oncompletetarget", this.gameObject );

            iTween.ScaleTo( m_UILabelFestivalRatio, hash );
                        
            m_UILabelRatioStartFestivals.text = TableManager.Instance.GetCaption( "Name_Festival" ) + " " + TableManager.Instance.GetCaption( "Name_Start" );
            m_UILabelRatio.text = TableManager.Instance.GetCaption( "Name_Ratio" );
            m_UILabelRatioPoint.text = GameManager.Instance.AdjustMent.FestivalRatio.ToString();
        }
        
        if( enable == true )
        {
            m_UILableFestvialProgress.gameObject.SetActive( false );
            m_FestivalLogoAnim = true;
        }
    }

    /// <summary>
    /// Named as the iTween oncomplete for the ratio scale. It waits 1.2 s, then resets the label to
    /// zero scale and hides the logo, ready for the next cycle.
    /// </summary>
    IEnumerator EndFestivalLabelAnim()
    {        
        yield return new WaitForSeconds( 1.2f );
        m_UILabelFestivalRatio.transform.localScale = Vector3.zero;        
        m_FestivalLogo.SetActive( false );
    }

    /// <summary>
    /// Spawns a new pooled label on every call, with no reuse. tax=true swaps in the tax start and
    /// end points, but the move still uses m_TapLabelAnimTime.
    /// </summary>
    public void CoinLabelUp(long value, bool tax = false)
    {        
        Vector3 startPoint = m_TapLabelPoint.position;
        Vector3 endPoint = m_TapLabelAnimEndPoint.position;
        
        if( tax == true )
        {
            startPoint = m_TaxLabelPoint.position;
            endPoint = m_TaxLabelAnimEndPoint.position;
            
        }

        UILabel label = SpawnManager.Instance.Spawn( "UI", "UICoinLabel", DirectoryPath.Prefabs_UI, m_PrefabPreSpawnPoint ).GetComponent<UILabel>();
        label.transform.localScale = Vector3.one;
        label.alpha = 1.0f;
        label.text = value.ToString();
        label.transform.position = startPoint;
        
        Hashtable hash = new Hashtable();
        hash.Add( "position",       endPoint );                     //위치
        hash.Add( "time",           m_TapLabelAnimTime );              //이동시간
        hash.Add( "easetype",       iTween.EaseType.easeInOutSine );    //이징타입        
        hash.Add( "oncomplete",     "EndLabelAnim" );
        hash.Add( "oncompleteparams", label.transform );
        hash.Add( "oncompletetarget", this.gameObject );

        iTween.MoveTo( label.gameObject, hash );
        TweenAlpha.Begin( label.gameObject, m_TapLabelAnimTime, 0.0f );        
    }

    public void TotalGoldLabelUpdate()
    {
        m_UILabelTotalGold.text = GameManager.Instance.UserInfo.TotalGold.ToString();
    }
    
    /// <summary>
    /// Shows the remaining points, clamped at 0, and the progress ratio clamped to 1. The ratio is
    /// held at 0.99 while anything remains. For example, needPoint 1000 and EXP 250 show "750",
    /// slider 0.25 and "25". With needPoint 100000001 and EXP 100000000, both round to the same
    /// float, so the ratio is 1.0 while 1 point remains, and the clamp shows 0.99.
    /// </summary>
    public void UILabelUpdateEXP( long needPoint )
    {
        long nowNeedPoint = needPoint - GameManager.Instance.UserInfo.EXP;
        if( nowNeedPoint < 0 )
            nowNeedPoint = 0; 
        
        m_UILabelPopulation.text = nowNeedPoint.ToString();

        float Exppercent = (float)GameManager.Instance.UserInfo.EXP / (float)needPoint;
        if( Exppercent > 1.0f ) Exppercent = 1.0f;
        if( Exppercent == 1.0f && nowNeedPoint > 0 ) Exppercent = 0.99f;

        m_UISliderPopulation.value = Exppercent;
        m_UILabelPopulationPercent.text = ( Exppercent*100.0f ).ToString("00");
    }    

    /// <summary>
    /// The iTween oncomplete callback for the flying labels. It receives the label transform,
    /// zeroes its local position and despawns it into the "UI" pool.
    /// </summary>
    void EndLabelAnim( Transform obj )
    {
        obj.localPosition = Vector3.zero;
        SpawnManager.Instance.DeSpawn( "UI", obj,true, m_PrefabPreSpawnPoint );
    }

    public void SetUILabeCityLevel( int level )
    {
        m_UILabelCityLevel.text = level.ToString();
    }

    public void SetUILabelUserName( string name )
    {
        m_UILabelUserName.text = name;
    }

    public void SetUILabelRevivalCount( long count )
    {
        m_UILabelRevivalCount.text = count.ToString();
    }

    /// <summary>
    /// A message is accepted when none is running, or when it is forced and no forced message is
    /// still showing. An accepted message restarts the coroutine and cuts off the current one. So a
    /// normal call during a message is dropped, a forced call replaces a normal one, and a second
    /// forced call is dropped until the first slides off.
    /// </summary>
    public void SimpleMessage( string text, float time = -1.0f, bool byForce = false, float delay = 3.0f )    
    {
        SimpleMessage simpleMessage = new SimpleMessage();
        if( ( byForce && !m_AlreadyByforce ) || !m_NPCAnimIsOn )
        {
            simpleMessage.m_Message = text;
            if( time == -1.0f ) time = m_DefaultSimpleMessageOnTime;
            simpleMessage.m_OnTime = time;
            simpleMessage.m_Byforce = byForce;
            simpleMessage.m_Dealy = delay;

            // An accepted non-forced message clears the forced flag as well.
            m_AlreadyByforce = byForce;            
            m_NPCAnimIsOn = true;
            StopCoroutine( "SimpleMessageOn" );            
            StartCoroutine( "SimpleMessageOn", simpleMessage );
        }        
    }

    /// <summary>
    /// Timeline: after one frame, the panel slides on for m_SimpleMessageMoveSpeed, stays for
    /// m_OnTime, slides off, clears the forced flag, then waits m_Dealy. With the defaults of 1,
    /// 2.5 and 3, the forced flag clears at 4.5 s and new normal messages are allowed after 7.5 s.
    /// </summary>
    IEnumerator SimpleMessageOn( SimpleMessage simpleMessage )
    {
        yield return new WaitForEndOfFrame(); 

        m_UILabelSimpleMessage.text = simpleMessage.m_Message;

        Hashtable hash = new Hashtable();
        hash.Add( "position",       m_SimpleMessagePosOn.position );                     //위치
        hash.Add( "time",           m_SimpleMessageMoveSpeed );              //이동시간
        hash.Add( "easetype",       iTween.EaseType.easeInOutSine );    //이징타입        
        hash.Add( "name",           "simpleOn" );
        iTween.MoveTo( m_SimpleMessage.gameObject, hash );

        yield return new WaitForSeconds( m_SimpleMessageMoveSpeed );
        yield return new WaitForSeconds( simpleMessage.m_OnTime );

        hash = new Hashtable();
        hash.Add( "position",       m_SimpleMessagePosOff.position );                     //위치
        hash.Add( "time",           m_SimpleMessageMoveSpeed );              //이동시간
        hash.Add( "easetype",       iTween.EaseType.easeInOutSine );    //이징타입        
        hash.Add( "name",           "simpleOff" );
        iTween.MoveTo( m_SimpleMessage.gameObject, hash );

        yield return new WaitForSeconds( m_SimpleMessageMoveSpeed );
        if( simpleMessage.m_Byforce )
        {
            m_AlreadyByforce = false;
        }
        yield return new WaitForSeconds( simpleMessage.m_Dealy );
        
        m_NPCAnimIsOn = false;
    }

    public void OpenPublisherWebPage()
    {
        Application.OpenURL( m_PublisherWebPageURL );
    }

    void Update () 
    {   
    }

    /// <summary>
    /// Derives the three counts from CityLevel. When effect is true, each label's old text is
    /// compared with the new value before it is overwritten, and the DOTween animations under each
    /// changed icon are restarted. The comparison must stay ahead of the assignments, or no change
    /// would ever be detected.
    /// </summary>
    public void UpdateMayorBank( bool effect = false )
    {
        long cityLevel = GameManager.Instance.UserInfo.CityLevel;
        long ardorCount = Global.GetMayorBankArdorCount( cityLevel );
        long autoCount = Global.GetMayorBankAutoCount( cityLevel );
        long festivalCount = Global.GetMayorBankFestivalCount( cityLevel );

        if( effect )
        {
            if( MayerBank.ArdorText.text != ardorCount.ToString() )
            {
                foreach( DOTweenAnimation anim in MayerBank.ArdorIcon.gameObject.GetComponentsInChildren<DOTweenAnimation>() )
                    anim.DORestart( false );
            }
            if( MayerBank.AutoText.text != autoCount.ToString() )
            {
                foreach( DOTweenAnimation anim in MayerBank.AutoIcon.gameObject.GetComponentsInChildren<DOTweenAnimation>() )
                    anim.DORestart( false );
            }
            if( MayerBank.FestivalText.text != festivalCount.ToString() )
            {
                foreach( DOTweenAnimation anim in MayerBank.FestivalIcon.gameObject.GetComponentsInChildren<DOTweenAnimation>() )
                    anim.DORestart( false );
            }
        }

        MayerBank.ArdorText.text = ardorCount.ToString();
        MayerBank.AutoText.text = autoCount.ToString();
        MayerBank.FestivalText.text = festivalCount.ToString();
    }
}
