/*
 * Keeps one object alive across scene loads that holds the player's save (UserInfo) and the live
 * bonuses (AdjustMent). Scene managers register themselves in its fields from their own Awake. The
 * Boost and Discount helpers turn AdjustMent fractions into amounts. Plug-in start leads to Google
 * Play sign-in and the coupon sheet download. Banner and interstitial ads are made once and
 * reused; closing an interstitial opens the popup the player had asked for.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// Kept across scenes: holds the player's save (UserInfo) and the current bonuses (AdjustMent),
/// the scene's managers as each registers itself in its Awake, the loading image, the banner and
/// interstitial ads, and the plug-in start.
/// </summary>
public class GameManager : SingletonMonoBehaviour<GameManager>
{
    private const string m_BannerUnitID = "banner-unit";
    private const string m_FullScreenUnitID = "interstitial-unit";

    /// <summary>
    /// Replaced as a whole by DataManager.Load, so other code should read it through this field
    /// rather than keep an old reference.
    /// </summary>
    public UserInfo UserInfo = new UserInfo();
    public AdjustMent AdjustMent = new AdjustMent();

    /// <summary>
    /// Set by each scene's manager in its Awake, as CameraController does; they are null until
    /// then, and may be destroyed objects after a scene change.
    /// </summary>
    [HideInInspector] public UIManager UIManager;
    [HideInInspector] public GameController GameController;
    [HideInInspector] public VehicleManager VehicleManager;
    [HideInInspector] public InAppManager InAppManager;
    [HideInInspector] public CameraController CameraController;

    [HideInInspector] public int PopupCount;
    [HideInInspector] public bool GameOver;
    [HideInInspector] public bool ShowFailSimpleMessage;
    [HideInInspector] public bool ShowCountShop;
    [HideInInspector] public int LastLevel;
    [HideInInspector] public long LastPopulation;
    [HideInInspector] public bool LoadCouponTable;

    /// <summary>
    /// Address of the coupon sheet; the host sets it.
    /// </summary>
    public string CouponURL = string.Empty;
    public string ScreenShotFileName = "CityScreenShot.png";

    public InterstitialAd m_FullScreenAd;
    private BannerView m_BannerView;
    private GameObject m_LoadingImage;

    void Awake()
    {
        // Keeps this object, and so the loading image parented under it, across scene loads;
        // SingletonMonoBehaviour.Instance then keeps finding it.
        DontDestroyOnLoad( gameObject );
    }

    public void RequestPermission()
    {
        SingletonMonoBehaviour<AndroidPluginManager>.Instance.InstanceInit();
    }

    public void OnPluginInit()
    {
        Singleton<GooglePlayManager>.Instance.Init();

        // The sheet is fetched only while no coupon table has loaded and a network is reachable;
        // GoSheets sets LoadCouponTable when the table loads.
        if( !LoadCouponTable && Application.internetReachability != NetworkReachability.NotReachable )
            GoSheets.GetGoogleDocText( CouponURL, "Coupon" );
    }

    public void LoadingImageInit()
    {
        // Made once and only on demand; it starts hidden under this object, so it survives scene
        // loads with it.
        if( m_LoadingImage != null )
            return;

        m_LoadingImage = (GameObject)Instantiate( Resources.Load( DirectoryPath.Prefabs_UI + "LoadingImage" ) );
        m_LoadingImage.transform.parent = transform;
        m_LoadingImage.SetActive( false );
    }

    public void OnLoadImage()
    {
        // Makes the image first, so showing it works even if LoadingImageInit was never called.
        LoadingImageInit();
        m_LoadingImage.SetActive( true );
        m_LoadingImage.GetComponent<UILoadingImageTextSet>().TextSetting();
    }

    public void OffLoadImage()
    {
        if( m_LoadingImage != null )
            m_LoadingImage.SetActive( false );
    }

    /// <summary>
    /// A new Game scene starts with no festival running.
    /// </summary>
    public void InitGameScene()
    {
        AdjustMent.FestivalRatio = 1f;
    }

    /// <summary>
    /// Before the Game scene is loaded again: time runs at its normal speed.
    /// </summary>
    public void InitSceneLoad()
    {
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Adds value (negative to spend) to the item's count and updates its label.
    /// </summary>
    public void AddItem( string item, long value )
    {
        switch( item )
        {
            case "Ruby":
                UserInfo.Ruby += value;
                // The Unity boolean check skips the label update when no UIManager is registered
                // or it was destroyed; the count still changes.
                if( UIManager ) UIManager.UpdateRubyPointLabel();
                break;
            case "FestivalPoint":
                UserInfo.FestivalPoint += value;
                if( UIManager ) UIManager.UpdateFestivalCount();
                break;
            case "AutoTouch":
                UserInfo.AutoCount += value;
                if( UIManager ) UIManager.UpdateAutoLabel();
                break;
            // Both names change the same PassionPoint count.
            case "Ardor":
            case "PassionPoint":
                UserInfo.PassionPoint += value;
                if( UIManager ) UIManager.SetArdorPointLabel();
                break;
            case "Gold":
                UserInfo.TotalGold += value;
                if( UIManager ) UIManager.TotalGoldLabelUpdate();
                break;
            default:
                // An unknown name changes nothing.
                MUtil.LogError( "Unknown item : " + item );
                break;
        }
    }

    /// <summary>
    /// Returns only the extra amount, not value plus extra; for example value 100 with boosts 0.1,
    /// 0.2 and 0 gives 30. The cast to long drops any fraction, so 5 with a 0.3 boost gives 1.
    /// </summary>
    public long GetTapBoost( long value )
    {
        return (long)( value * ( AdjustMent.CityLevelTapBoost + AdjustMent.TapBoost + AdjustMent.RevivalTapBoost ) );
    }

    public long GetTaxBoost( long value )
    {
        return (long)( value * ( AdjustMent.CityLevelTaxBoost + AdjustMent.TaxBoost + AdjustMent.RevivalTaxBoost ) );
    }

    /// <summary>
    /// FestivalRatio multiplies the whole value, so the default of 1 returns value unchanged.
    /// </summary>
    public long GetFestivalBoost( long value )
    {
        return (long)( value * AdjustMent.FestivalRatio );
    }

    public long GetTimeResultBoost( long value )
    {
        return (long)( value * AdjustMent.RevivalTimeResult );
    }

    /// <summary>
    /// Gives the amount taken off the cost, for example cost 200 with a 0.25 sale gives 50; a sale
    /// of 0 gives 0.
    /// </summary>
    public long GetCityUpDiscount( long cost )
    {
        return (long)( cost * AdjustMent.RevivalCityCostSale );
    }

    public long GetPRUpDiscount( long cost )
    {
        return (long)( cost * AdjustMent.RevivalPRCostSale );
    }

    public void ShowBanner()
    {
        // The banner is made and loaded once; later calls only show it again.
        if( m_BannerView == null )
        {
            m_BannerView = new BannerView( m_BannerUnitID, AdSize.SmartBanner, AdPosition.Bottom );
            m_BannerView.LoadAd( new AdRequest.Builder().Build() );
        }
        m_BannerView.Show();
    }

    public void CloseBanner()
    {
        if( m_BannerView != null )
            m_BannerView.Hide();
    }

    public void LoadFullScreenAd()
    {
        // Only one interstitial object is made, so the closed handler is added once; later loads
        // come from OnFullScreenAdClosed.
        if( m_FullScreenAd != null )
            return;

        m_FullScreenAd = new InterstitialAd( m_FullScreenUnitID );
        m_FullScreenAd.OnAdClosed += OnFullScreenAdClosed;
        m_FullScreenAd.LoadAd( new AdRequest.Builder().Build() );
    }

    /// <summary>
    /// The interstitial took the place of the screen the player asked for: that screen opens now,
    /// and the next interstitial loads.
    /// </summary>
    void OnFullScreenAdClosed( object sender, EventArgs args )
    {
        // The next load starts before the UIManager check, so it happens even when no scene UI is
        // registered.
        m_FullScreenAd.LoadAd( new AdRequest.Builder().Build() );

        if( !UIManager )
            return;

        if( UIManager.m_AdAfterArdor )
            UIManager.PopupArdorAfterAd();
        else
            UIManager.PopUpgradeAfterAd();
    }
}
