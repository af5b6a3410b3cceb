/*
 * Builds and runs a four-tab shop panel: two vehicle tabs split by vehicle Type, an ETC tab with
 * auto upgrades, acquirement-chance upgrades, auto-item and random-ardor purchases plus a
 * rewarded-ad ardor button, and a Ruby tab with in-app products, a remove-ad button and a
 * rewarded-ad ruby button. Init spawns every row once, binds NGUI click handlers by method name
 * and then hides the panel. Popup(true) refreshes the in-app list and shows m_ActiveTab.
 * Popup(false) moves m_ActiveTab to the next tab. Each purchase runs as a Try step that checks and
 * opens a confirm dialog, then an Agree step that checks again, applies the change and refreshes
 * labels through SetButtonLabel. Update runs the ad cooldown countdowns, and the cost fields
 * written during refreshes are read by the Try and Agree steps.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections.Generic;

/// <summary>
/// Keeps the spawned rows in fields, lists and dictionaries, so later refreshes only relabel and
/// recolor existing rows instead of spawning them again.
/// </summary>
public class UIArdor : UIMenu {

	/// <summary>
	/// Each tab uses the same five fields: the content root that SetToggle shows or hides, the grid
	/// its rows are spawned into, the tab button, and the on/off visuals swapped when the tab is
	/// selected. This tab holds vehicle rows whose Type is "Car".
	/// </summary>
	public GameObject m_CarParent;
	public UIGrid m_UIGridCar;
	public UIButton m_UIButtonCar;
	public GameObject m_CarOn;
	public GameObject m_CarOff;

	/// <summary>
	/// The ETC tab holds, in m_etcListCount order, the ad-ardor button, the auto-item rows, the two
	/// auto upgrades, the two acquirement rows and the random-ardor rows.
	/// </summary>
	public GameObject m_ETCParent;
	public UIGrid m_UIGridETC;
	public UIButton m_UIButtonETC;
	public GameObject m_ETCOn;
	public GameObject m_ETCOff;

	/// <summary>
	/// Holds every vehicle row whose Type is anything other than "Car".
	/// </summary>
	public GameObject m_TSPParent;
	public UIGrid m_UIGridTSP;
	public UIButton m_UIButtonTSP;
	public GameObject m_TSPOn;
	public GameObject m_TSPOff;

	/// <summary>
	/// Holds the remove-ad button, the ad-ruby button and the in-app ruby rows.
	/// </summary>
	public GameObject m_RubyParent;
	public UIGrid m_UIGridRuby;
	public UIButton m_UIButtonRuby;
	public GameObject m_RubyOn;
	public GameObject m_RubyOff;

	/// <summary>
	/// Init binds this to UIManager.CloseArdor, not to a method of this class.
	/// </summary>
	public Transform m_CloseButton;

	/// <summary>
	/// Tab 1 to 4 that Popup(true) opens. Only Init and Popup write it; clicking a tab button does
	/// not change it.
	/// </summary>
	private int m_ActiveTab;

	public Transform m_AutoCondition;
	/// <summary>
	/// Ardor cost of the next condition level. Only SetAutoButton writes it, so it stays 0 until
	/// the ETC tab has been refreshed at least once.
	/// </summary>
	private long m_AutoConditionUpNeedPoint;
	/// <summary>
	/// Parsed once in Init. SetAutoButton parses the same table key again for its own max check.
	/// </summary>
	private int m_AutoConditionMaxLevel;

	public Transform m_AutoTime;
	/// <summary>
	/// Cost of the next time level, written by SetAutoButton in the same way as the condition cost.
	/// </summary>
	private long m_AutoTimeUpNeedPoint;
	private int m_AutoTimeUpMaxLevel;

	public Transform m_AdorGetPercent;
	/// <summary>
	/// Cost of acquirement slot 1, set by SpawnPoint from the unsuffixed table key.
	/// </summary>
	private long m_ArdorUpNeedPoint;
	public Transform m_AdorGetPercent2;
	/// <summary>
	/// Cost of acquirement slot 2, set by SpawnPoint from the key with suffix "2".
	/// </summary>
	private long m_ArdorUpNeedPoint2;

	public Transform m_AdViewGetArdor;	// 광고 시청하기 Ardor
	private long m_AdViewGetArdorPoint;	// 광고 보상
	/// <summary>
	/// Countdown label inside the ad-ardor button. Update only ticks it while the label is active
	/// and enabled.
	/// </summary>
	private UILabel m_UILabelAdViewArdorTimer;
	/// <summary>
	/// Cooldown in seconds between rewarded ardor ads, measured from UserInfo.AdViewArdorGetTime.
	/// </summary>
	private int m_AdViewArdorTime;

	/// <summary>
	/// Running row index for the ETC grid. Each ETC row takes the current value as its y position
	/// and then increments it.
	/// </summary>
	private int m_etcListCount;

	public Transform m_AdViewGetRuby;	// 광고 시청하기 Ruby
	private long m_AdViewGetRubyPoint;	// 광고 보상
	private UILabel m_UILabelAdViewRubyTimer;
	/// <summary>
	/// Cooldown in seconds between rewarded ruby ads, measured from UserInfo.AdViewRubyGetTime.
	/// </summary>
	private int m_AdViewRubyTime;

	/// <summary>
	/// Number of ruby product rows spawned so far. Once it is above zero, SetRubyList no longer
	/// builds rows.
	/// </summary>
	private int m_RubylistCount;

	/// <summary>
	/// Spawned in Init before SetRubyList runs, because SetRubyList and ButtonRemove read it.
	/// </summary>
	private Transform m_RemoveAdButton;

	/// <summary>
	/// The normal tints are applied to vehicle rows the player owns and the invisible tints to rows
	/// not owned, both by SetArdorCarButton.
	/// </summary>
	public Color m_UIColorNormalArdorSpriteTint;
	public Color m_UIColorInvisibleArdorSpriteTint;
	public Color m_UIColorNormalTitleBG;
	public Color m_UIColorInvisibleTitleBG;

	/// <summary>
	/// Map a shop Idx to its spawned row so the cost refreshers can find its label again.
	/// Dictionary.Add throws if the shop table repeats an Idx that passes the filter.
	/// </summary>
	private Dictionary<string, Transform> m_AutoTrList = new Dictionary<string, Transform>();
	private Dictionary<string, Transform> m_ArdorTrList = new Dictionary<string, Transform>();

	/// <summary>
	/// Replaced by the table's list in SetArdorCarList.
	/// </summary>
	private List<TBArdorVehicle> m_ArdorVehicleList = new List<TBArdorVehicle>();
	/// <summary>
	/// Rows for both vehicle grids in table order. Each row is named by its vehicle Idx, which
	/// SetArdorCarButton uses both to test ownership and to look up the price.
	/// </summary>
	private List<Transform> m_ArdorVehicleTrList = new List<Transform>();

	private void Start() {
	}

	/// <summary>
	/// Spawn order matters here. The ad-ardor button is created first so it takes ETC slot 0, auto
	/// items follow, then the upgrades, the acquirement rows and the random-ardor rows take the
	/// next indices. The remove-ad button must exist before SetRubyList is called.
	/// </summary>
	public override void Init() {
		// Handlers are bound by method name with one int argument, so SetToggle must keep its name
		// and single int parameter; the same holds for every string-bound handler in this class.
		MUtil.AddNGUIButtonOnClickEvent(m_UIButtonCar, this, "SetToggle", typeof(int), 1, false);
		MUtil.AddNGUIButtonOnClickEvent(m_UIButtonTSP, this, "SetToggle", typeof(int), 2, false);
		MUtil.AddNGUIButtonOnClickEvent(m_UIButtonETC, this, "SetToggle", typeof(int), 3, false);
		MUtil.AddNGUIButtonOnClickEvent(m_UIButtonRuby, this, "SetToggle", typeof(int), 4, false);

		// int.Parse throws if the table value is not a plain integer. The same applies to every
		// int.Parse and long.Parse of a table value below.
		m_AutoConditionMaxLevel = int.Parse(SingletonMonoBehaviour<TableManager>.Instance.GetBasic("Auto_ConditionUp_MaxLevel"));
		m_AutoTimeUpMaxLevel = int.Parse(SingletonMonoBehaviour<TableManager>.Instance.GetBasic("Auto_TimeUp_MaxLevel"));

		// 광고 보기로 열정 얻는 버튼
		// Ardor button from AdView
		m_AdViewArdorTime = int.Parse(SingletonMonoBehaviour<TableManager>.Instance.GetBasic("Ardor_AdviewTime"));
		// The first ETC row. The increment at the end of this block reserves its slot before the
		// other rows are added.
		m_AdViewGetArdor = SingletonMonoBehaviour<SpawnManager>.Instance.Spawn("UI", "UIButton_AD_Ardor", DirectoryPath.Prefabs_UI, m_UIGridETC.transform);	// m_AdViewGetArdor
		m_AdViewGetArdor.position = Vector3.zero;
		m_AdViewGetArdor.localScale = Vector3.one;
		// Reward amount granted by both ad callbacks. It is also shown on the button as its cost
		// label.
		m_AdViewGetArdorPoint = long.Parse(SingletonMonoBehaviour<TableManager>.Instance.GetBasic("Ardor_AdViewGetCount"));
		MUtil.FindChildCompoenet<UILabel>(m_AdViewGetArdor, "UILabelTitle").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Free");
		MUtil.FindChildCompoenet<UILabel>(m_AdViewGetArdor, "UILabelDiscription").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("AdView_GetArdor");	//열정 획득
		m_UILabelAdViewArdorTimer = MUtil.FindChildCompoenet<UILabel>(m_AdViewGetArdor , "UILabelCountDown");
		MUtil.FindChildCompoenet<UILabel>(m_AdViewGetArdor, "UILabelCostPoint").text = m_AdViewGetArdorPoint.ToString();	// UILabelValue -> UILabelCostPoint
		// Clicks go through TryAdview with "ardor", which checks the cooldown again before any ad
		// is shown.
		MUtil.AddNGUIButtonOnClickEvent(m_AdViewGetArdor, this, "TryAdview", typeof(string), "ardor", false);
		// Starts disabled. Update enables it once the cooldown has elapsed while the ETC tab is
		// visible.
		m_AdViewGetArdor.GetComponent<UIButton>().isEnabled = false;
		m_etcListCount++;

		// 추가된 자동클릭 버튼
		BuyAutoItemButtonSet();

		// 자동화 관련 버튼들
		m_AutoCondition = SpawnAuto(m_etcListCount++, "ConditionUp");
		m_AutoTime = SpawnAuto(m_etcListCount++, "TimeUp");

		// 열정 획득 확률 업
		m_AdorGetPercent = SpawnPoint(m_etcListCount++, string.Empty);
		m_AdorGetPercent2 = SpawnPoint(m_etcListCount++, "2");

		// 루비로 열정 구매하는 버튼
		BuyRandomArdorButtonSet();

		// Sets m_ActiveTab to 1 and shows the Car tab. The vehicle rows are not spawned yet, so
		// the car refresh in this call loops over nothing.
		SetToggle(m_ActiveTab = 1);

		// Spawns vehicle rows into both vehicle grids. Their ownership state is applied the next
		// time tab 1 or 2 is refreshed.
		SetArdorCarList();

		// 광고 제거
		m_RemoveAdButton = SingletonMonoBehaviour<SpawnManager>.Instance.Spawn("UI", "UIButtonNoAd", DirectoryPath.Prefabs_UI, m_UIGridRuby.transform);	// m_RemoveAdButton
		m_RemoveAdButton.position = Vector3.zero;
		m_RemoveAdButton.localScale = Vector3.one;
		MUtil.FindChildCompoenet<UILabel>(m_RemoveAdButton, "UILabelTitle").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("RemoveAd_Title");
		MUtil.FindChildCompoenet<UILabel>(m_RemoveAdButton, "UILabelDescription").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("RemoveAd_Description");


		// 광고 보기로 루비 얻는 버튼
		m_AdViewRubyTime = int.Parse(SingletonMonoBehaviour<TableManager>.Instance.GetBasic("Ruby_AdviewTime"));
		m_AdViewGetRuby = SingletonMonoBehaviour<SpawnManager>.Instance.Spawn("UI", "UIButton_AD_Ruby", DirectoryPath.Prefabs_UI, m_UIGridRuby.transform);	// m_AdViewGetRuby
		m_AdViewGetRuby.position = new Vector3(0.0f, 1.0f, 0.0f);
		m_AdViewGetRuby.localScale = Vector3.one;
		// Ruby reward granted by both ruby ad callbacks and shown as the button's cost label.
		m_AdViewGetRubyPoint = long.Parse(SingletonMonoBehaviour<TableManager>.Instance.GetBasic("Ruby_AdViewGetCount"));
		MUtil.FindChildCompoenet<UILabel>(m_AdViewGetRuby, "UILabelTitle").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Free");
		MUtil.FindChildCompoenet<UILabel>(m_AdViewGetRuby, "UILabelDiscription").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("AdView_GetRuby");	//루비 획득
		m_UILabelAdViewRubyTimer = MUtil.FindChildCompoenet<UILabel>(m_AdViewGetRuby , "UILabelCountDown");
		MUtil.FindChildCompoenet<UILabel>(m_AdViewGetRuby, "UILabelCostPoint").text = m_AdViewGetRubyPoint.ToString();	// UILabelValue -> UILabelCostPoint
		MUtil.AddNGUIButtonOnClickEvent(m_AdViewGetRuby, this, "TryAdview", typeof(string), "ruby", false);
		// At this point the Ruby tab is inactive, so the ButtonRemove call inside cannot hide the
		// remove-ad button yet.
		SetRubyList();

		MUtil.AddNGUIButtonOnClickEvent(m_CloseButton, SingletonMonoBehaviour<GameManager>.Instance.UIManager, "CloseArdor");

		// The panel starts hidden once all rows have been built.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Checks the cooldown again at click time, using UnbiasedTime and the last reward timestamp.
	/// Example: with a 300 s cooldown and a reward 120 s ago, 120 &lt; 300, so no ad is shown and
	/// the button is disabled again.
	/// </summary>
	private void TryAdview(string target) {
		if(target == "ardor") {	// for ardor
			// Once the cooldown has elapsed, the ad request goes to UnityAdsArdor.
			if((UnbiasedTime.Instance.Now() - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AdViewArdorGetTime).TotalSeconds >= m_AdViewArdorTime) {
				UnityAdsArdor();
			} else
				m_AdViewGetArdor.GetComponent<UIButton>().isEnabled = false;
		} else if(target == "ruby") {	// for ruby
			if((UnbiasedTime.Instance.Now() - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AdViewRubyGetTime).TotalSeconds >= m_AdViewRubyTime) {
				UnityAdsRuby();
			} else
				m_AdViewGetRuby.GetComponent<UIButton>().isEnabled = false;
		}
	}

	// 광고 보기로 열정 얻는 버튼
	// unity ads test alpha applied
	public void UnityAdsArdor() {
		// If an ad is already marked as playing, the click is ignored and no message is shown.
		if( !SingletonMonoBehaviour<GameManager>.Instance.GameController.m_IsOnAd ) {
			if( Advertisement.IsReady("rewardedVideo") ) {
				Time.timeScale = 0.001f;
				SingletonMonoBehaviour<GameManager>.Instance.GameController.m_IsOnAd = true;
				// Unity Ads reports the outcome through ArdorCallBack, which clears the flag and
				// restores the time scale.
				var options = new ShowOptions { resultCallback = ArdorCallBack };
				Advertisement.Show("rewardedVideo", options);
			} else if (Vungle.isAdvertAvailable()) {
				Time.timeScale = 0.001f;
				SingletonMonoBehaviour<GameManager>.Instance.GameController.m_IsOnAd = true;
				// Called when the Ad finished
				Vungle.onAdFinishedEvent += OnVungleFinishedEventArdor;

				// Settings for the Ad
				var adConfig = new Dictionary<string, object>();

				// Orientation of the Ad (true -> landscape)
				adConfig.Add ("orientation", true );
				// If true, show Ad in large format
				adConfig.Add("large", false);

				// Play advertisement with settings
				Vungle.playAdWithOptions (adConfig);
			} else {
				// Neither network has an ad ready. The flag and time scale are left untouched, so
				// nothing has to be restored.
				SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
					SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_AdViewLimit")
					,string.Empty
					,string.Empty
					,string.Empty
					,"idle"
					,null, false, null);
			}
		}
	}

	// from unity ads
	private void ArdorCallBack(ShowResult result)
	{
		SingletonMonoBehaviour<GameManager>.Instance.GameController.m_IsOnAd = false;
		Time.timeScale = 1.0f;
		switch (result)
		{
		case ShowResult.Finished:
			// Storing the timestamp starts the next cooldown that TryAdview and Update measure
			// against.
			SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AdViewArdorGetTime = UnbiasedTime.Instance.Now();
			SingletonMonoBehaviour<GameManager>.Instance.AddItem("Ardor", m_AdViewGetArdorPoint);
			// Disabled right away. Update enables it again when the cooldown has run out.
			m_AdViewGetArdor.GetComponent<UIButton>().isEnabled = false;
			SingletonMonoBehaviour<GameManager>.Instance.GameController.CheckAdsViewAchivement();
			// Every analytics call in this class sends RevivalCount - 1 as its third argument.
			SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("광고보기", "열정획득", (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount-1).ToString(), 1, false, "0");
			break;
		case ShowResult.Skipped:
			break;
		case ShowResult.Failed:
			break;
		}
	}

	// from vungle
	private void OnVungleFinishedEventArdor(AdFinishedEventArgs arg) {
		SingletonMonoBehaviour<GameManager>.Instance.GameController.m_IsOnAd = false;
		Time.timeScale = 1.0f;
		// Ad is over, remove the reference
		if (arg.IsCompletedView) {
			SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AdViewArdorGetTime = UnbiasedTime.Instance.Now();
			SingletonMonoBehaviour<GameManager>.Instance.AddItem("Ardor", m_AdViewGetArdorPoint);
			m_AdViewGetArdor.GetComponent<UIButton>().isEnabled = false;
			SingletonMonoBehaviour<GameManager>.Instance.GameController.CheckAdsViewAchivement();
			SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("광고보기", "열정획득", (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount-1).ToString(), 1, false, "0");
		}
		// Removing the handler here keeps a later ruby or ardor Vungle ad from firing this ardor
		// reward.
		Vungle.onAdFinishedEvent -= OnVungleFinishedEventArdor;
	}

	// unity ads test alpha version
	public void UnityAdsRuby() {
		if( !SingletonMonoBehaviour<GameManager>.Instance.GameController.m_IsOnAd ) {
			if( Advertisement.IsReady("rewardedVideo") ) {
				Time.timeScale = 0.001f;
				SingletonMonoBehaviour<GameManager>.Instance.GameController.m_IsOnAd = true;
				var options = new ShowOptions { resultCallback = RubyCallBack };
				Advertisement.Show("rewardedVideo", options);
			} else if (Vungle.isAdvertAvailable()) {
				Time.timeScale = 0.001f;
				SingletonMonoBehaviour<GameManager>.Instance.GameController.m_IsOnAd = true;
				// Called when the Ad finished
				Vungle.onAdFinishedEvent += OnVungleFinishedEventRuby;

				// Settings for the Ad
				var adConfig = new Dictionary<string, object>();

				// Orientation of the Ad (true -> landscape)
				adConfig.Add ("orientation", true );
				// If true, show Ad in large format
				adConfig.Add("large", false);

				// Play advertisement with settings
				Vungle.playAdWithOptions (adConfig);
			} else {
				SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
					SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_AdViewLimit")
					,string.Empty
					,string.Empty
					,string.Empty
					,"idle"
					,null, false, null);
			}
		}
	}

	/// <summary>
	/// Relabels the rows of one tab. Pages 1 and 2 both refresh every vehicle row across both
	/// grids. Page 3 recomputes the auto upgrade costs that the Try and Agree methods read. Page 4
	/// does nothing here, because Popup updates the ruby list through SetRubyList.
	/// </summary>
	private void SetButtonLabel(int page) {
		switch ( page ){
		case 1:
			SetArdorCarButton();
			break;
		case 2:
			SetArdorCarButton();
			break;
		case 3:	// auto, ardor item
			SetAutoButton(m_AutoCondition , "ConditionUp");
			SetAutoButton(m_AutoTime , "TimeUp");
			// Passes the owned flag and the cost stored by SpawnPoint, so the row switches between
			// its owned label and a cost that turns red when the player cannot afford it.
			SetPointButton(m_AdorGetPercent, SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ArdorAdditive , m_ArdorUpNeedPoint);
			SetPointButton(m_AdorGetPercent2, SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ArdorAdditive2 , m_ArdorUpNeedPoint2);
			AutoItemButtonCostSet();
			ArdorItemButtonCostSet();
			break;
		case 4:	// ruby, no ad
			break;
		}
	}

	// from unity ads
	private void RubyCallBack(ShowResult result)
	{
		SingletonMonoBehaviour<GameManager>.Instance.GameController.m_IsOnAd = false;
		Time.timeScale = 1.0f;
		switch (result)
		{
		case ShowResult.Finished:
			// Restarts the ruby cooldown measured by Update and TryAdview.
			SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AdViewRubyGetTime = UnbiasedTime.Instance.Now();
			SingletonMonoBehaviour<GameManager>.Instance.AddItem("Ruby", m_AdViewGetRubyPoint);
			m_AdViewGetRuby.GetComponent<UIButton>().isEnabled = false;
			SingletonMonoBehaviour<GameManager>.Instance.GameController.CheckAdsViewAchivement();
			SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("광고보기", "루비획득", (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount-1).ToString(), 1, false, "0");
			break;
		case ShowResult.Skipped:
			break;
		case ShowResult.Failed:
			break;
		}
	}

	// from vungle
	private void OnVungleFinishedEventRuby(AdFinishedEventArgs arg) {
		SingletonMonoBehaviour<GameManager>.Instance.GameController.m_IsOnAd = false;
		Time.timeScale = 1.0f;
		// Ad is over, remove the reference
		if (arg.IsCompletedView) {
			SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AdViewRubyGetTime = UnbiasedTime.Instance.Now();
			SingletonMonoBehaviour<GameManager>.Instance.AddItem("Ruby", m_AdViewGetRubyPoint);
			m_AdViewGetRuby.GetComponent<UIButton>().isEnabled = false;
			SingletonMonoBehaviour<GameManager>.Instance.GameController.CheckAdsViewAchivement();
			SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("광고보기", "루비획득", (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount-1).ToString(), 1, false, "0");
		}
		Vungle.onAdFinishedEvent -= OnVungleFinishedEventRuby;
	}

	// 자동클릭 구입
	private void BuyAutoItemButtonSet() {
		List<TBShop> shopList = SingletonMonoBehaviour<TableManager>.Instance.GetShopTableList();
		int nShopListCount = shopList.Count;
		if ( nShopListCount > 0 ) {
			for ( int i=0; i<nShopListCount; ++i ) {
				if (  shopList[i].Item.Equals("Auto")
					&& shopList[i].Value != 0
					&& shopList[i].Idx != "count_Auto01" ) {
					Transform tr = SingletonMonoBehaviour<SpawnManager>.Instance.Spawn("UI", "UIButtonArdorAutoBuy", DirectoryPath.Prefabs_UI, m_UIGridETC.transform);
					tr.localPosition = new Vector3(0.0f, m_etcListCount++, 0.0f);
					tr.localScale = Vector3.one;

					MUtil.FindChildCompoenet<UILabel>(tr, "UILabelTitle").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Ruby_Buy_Auto");
					MUtil.FindChildCompoenet<UILabel>(tr, "UILabelButtonName").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Auto_English");
					MUtil.FindChildCompoenet<UILabel>(tr, "UILabelButtonNameSmall").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Auto_English");
					MUtil.FindChildCompoenet<UILabel>(tr, "UILabelItemCount").text = shopList[i].Value.ToString();

					string colorCharacters = string.Empty;
					// "[ff0000]" is NGUI color markup. The cost turns red when the player's Ruby
					// is below the item cost.
					if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby < shopList[i].Cost)
						colorCharacters = "[ff0000]";

					MUtil.FindChildCompoenet<UILabel>( tr, "UILabelCostPoint" ).text = colorCharacters + shopList[i].Cost.ToString();
					MUtil.AddNGUIButtonOnClickEvent( tr, this, "TryBuyAutoItem", typeof(string), shopList[i].Idx );

					// Registered so that AutoItemButtonCostSet can recolor this row's cost after
					// the Ruby balance changes.
					m_AutoTrList.Add(shopList[i].Idx, tr);
				}
			}
		}
	}

	/// <summary>
	/// Uses the same filter as the spawn step, plus a dictionary lookup, so only rows that were
	/// actually spawned are relabeled. The skipped Idx has no row and is never touched.
	/// </summary>
	private void AutoItemButtonCostSet() {
		List<TBShop> shopList = SingletonMonoBehaviour<TableManager>.Instance.GetShopTableList();
		for ( int i=0; i<shopList.Count; ++i ) {
			if (  shopList[i].Item.Equals("Auto")
				&& shopList[i].Value != 0
				&& m_AutoTrList.ContainsKey(shopList[i].Idx) ) {
				string colorCharacters = string.Empty;
				if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby < shopList[i].Cost)
					colorCharacters = "[ff0000]";

				MUtil.FindChildCompoenet<UILabel>( m_AutoTrList[shopList[i].Idx], "UILabelCostPoint" ).text = colorCharacters + shopList[i].Cost.ToString();
			}
		}
	}

	/// <summary>
	/// The first stage of an auto item purchase. It rejects a missing shop entry or too little Ruby
	/// with a message, otherwise it opens a confirm dialog whose accept action calls
	/// AgreeBuyAutoItem with the same Idx. Nothing is spent here.
	/// </summary>
	private void TryBuyAutoItem(string idx) {
		TBShop shop = SingletonMonoBehaviour<TableManager>.Instance.GetShop(idx);
		if ( shop == null ) {
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
				SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_NotFoundItem")
				,string.Empty
				,string.Empty
				,string.Empty
				,"idle"
				,null, false, null);
			return;
		}

		if ( SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby < shop.Cost ) {
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
				string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ruby_E_Shortage") , ( shop.Cost - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby ))
				,string.Empty
				,string.Empty
				,string.Empty
				,"idle"
				,null, false, null);
			return;
		}

		// AgreeBuyAutoItem takes one string, so the Idx is placed in its first parameter slot and
		// arrives there on confirm.
		EventDelegate ed = new EventDelegate(this, "AgreeBuyAutoItem");
		EventDelegate.Parameter parameter1 = new EventDelegate.Parameter();
		parameter1.value = idx;
		parameter1.expectedType = typeof(string);
		ed.parameters[0] = parameter1;

		// The second delegate closes the message box through UIManager.CloseTextMessage.
		EventDelegate ed2 = new EventDelegate(SingletonMonoBehaviour<GameManager>.Instance.UIManager, "CloseTextMessage");

		SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
			string.Empty
			,SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Title_ItemBuy")
			,string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ruby_Buy") , shop.Cost)
			,SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Auto") + shop.Value.ToString()
			,"idle"
			,ed, true, ed2);
	}

	// 자동 클릭 구매
	private void AgreeBuyAutoItem(string idx) {
		TBShop shop = SingletonMonoBehaviour<TableManager>.Instance.GetShop(idx);
		if ( shop == null ) {
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
				SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_NotFoundItem")
				,string.Empty
				,string.Empty
				,string.Empty
				,"idle"
				,null , false, null);
			return;
		}

		if ( SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby < shop.Cost ) {
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
				string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ruby_E_Shortage") , ( shop.Cost - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby ))
				,string.Empty
				,string.Empty
				,string.Empty
				,"idle"
				,null , false, null);
			return;
		}

		SingletonMonoBehaviour<GameManager>.Instance.AddItem("AutoTouch", shop.Value);
		// The cost is charged only after the balance check above has passed.
		SingletonMonoBehaviour<GameManager>.Instance.AddItem("Ruby", -shop.Cost);
		SingletonMonoBehaviour<GameManager>.Instance.GameController.SaveDelayed();
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("UpgradeComplete");
		SingletonMonoBehaviour<GameManager>.Instance.GameController.UpdateMission("ArdorShopBuy");
		SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("오토구매", shop.Value.ToString(), (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount-1).ToString(), 1, false, "0");

		SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
			string.Empty
			,SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Title_ItemBuy")
			,string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_ItemBuy"),SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Auto"),shop.Value.ToString())
			,string.Empty
			,"idle"
			,null, false, null );

		// Refreshes the ETC rows so every red or normal cost label reflects the new Ruby balance.
		SetButtonLabel(3);
	}

	// 무작위 열정 구입
	private void BuyRandomArdorButtonSet() {
		List<TBShop> shopList = SingletonMonoBehaviour<TableManager>.Instance.GetShopTableList();
		int nShopListCount = shopList.Count;
		if ( nShopListCount > 0 ) {
			for ( int i=0; i<nShopListCount; ++i ) {
				if (  shopList[i].Item.Equals("Ardor")
					&& shopList[i].Min != 0
					&& shopList[i].Max != 0 ) {
					Transform tr = SingletonMonoBehaviour<SpawnManager>.Instance.Spawn("UI", "UIButtonArdorPointPluck", DirectoryPath.Prefabs_UI, m_UIGridETC.transform);
					tr.localPosition = new Vector3(0.0f, m_etcListCount++, 0.0f);
					tr.localScale = Vector3.one;

					MUtil.FindChildCompoenet<UILabel>(tr, "UILabelTitle").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Ruby_Buy_Ardor");
					MUtil.FindChildCompoenet<UILabel>(tr, "UILabelDiscription").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_GetRandom");
					MUtil.FindChildCompoenet<UILabel>(tr, "UILabelMinValue").text = shopList[i].Min.ToString();
					MUtil.FindChildCompoenet<UILabel>(tr, "UILabelMaxValue").text = shopList[i].Max.ToString();

					string colorCharacters=string.Empty;
					if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby < shopList[i].Cost )
						colorCharacters="[ff0000]";

					MUtil.FindChildCompoenet<UILabel>( tr, "UILabelCostPoint" ).text = colorCharacters + shopList[i].Cost.ToString();
					MUtil.AddNGUIButtonOnClickEvent( tr, this, "TryBuyArdorPoint", typeof(string), shopList[i].Idx );

					// Lets ArdorItemButtonCostSet find this row again. A repeated Idx would make
					// Add throw.
					m_ArdorTrList.Add(shopList[i].Idx, tr);
				}
			}
		}
	}

	/// <summary>
	/// Relabels the Ruby cost of every random-ardor row that was spawned, using the same filter as
	/// BuyRandomArdorButtonSet.
	/// </summary>
	private void ArdorItemButtonCostSet() {
		List<TBShop> shopList = SingletonMonoBehaviour<TableManager>.Instance.GetShopTableList();
		for ( int i=0; i<shopList.Count; ++i ) {
			if (  shopList[i].Item.Equals("Ardor")
				&& shopList[i].Min != 0
				&& shopList[i].Max != 0
				&& m_ArdorTrList.ContainsKey(shopList[i].Idx) ) {
				string colorCharacters = string.Empty;
				if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby < shopList[i].Cost)
					colorCharacters = "[ff0000]";

				MUtil.FindChildCompoenet<UILabel>( m_ArdorTrList[shopList[i].Idx], "UILabelCostPoint" ).text = colorCharacters + shopList[i].Cost.ToString();
			}
		}
	}

	/// <summary>
	/// Checks that the entry exists and is affordable, then asks for confirmation. The dialog shows
	/// the Min~Max range, because the exact amount is rolled only on confirm.
	/// </summary>
	private void TryBuyArdorPoint(string idx) {
		TBShop shop = SingletonMonoBehaviour<TableManager>.Instance.GetShop(idx);
		if ( shop == null ) {
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
				SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_NotFoundItem")
				,string.Empty
				,string.Empty
				,string.Empty
				,"idle"
				,null , false, null);
			return;
		}

		if ( SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby < shop.Cost ) {
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
				string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ruby_E_Shortage") , ( shop.Cost - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby ))
				,string.Empty
				,string.Empty
				,string.Empty
				,"idle"
				,null , false, null);
			return;
		}

		// The Idx is carried into AgreeBuyArdorItem through the delegate's first parameter slot.
		EventDelegate ed = new EventDelegate(this, "AgreeBuyArdorItem");
		EventDelegate.Parameter parameter1 = new EventDelegate.Parameter();
		parameter1.value = idx;
		parameter1.expectedType = typeof(string);
		ed.parameters[0] = parameter1;

		EventDelegate ed2 = new EventDelegate(SingletonMonoBehaviour<GameManager>.Instance.UIManager, "CloseTextMessage");

		SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
			string.Empty
			,SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Title_ItemBuy")
			,string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ruby_Buy") , shop.Cost)
			,SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Ardor") + shop.Min.ToString() + "~" + shop.Max.ToString()
			,"idle"
			,ed, true, ed2);

	}
	/// <summary>
	/// Repeats both checks, rolls the ardor amount from the entry's range with MUtil.RandomLong,
	/// grants it and charges the Ruby cost. The result dialog shows the amount that was rolled.
	/// </summary>
	private void AgreeBuyArdorItem(string idx) {
		TBShop shop = SingletonMonoBehaviour<TableManager>.Instance.GetShop(idx);
		if ( shop == null ) {
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
				SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_NotFoundItem")
				,string.Empty
				,string.Empty
				,string.Empty
				,"idle"
				,null , false, null);
			return;
		}

		if ( SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby < shop.Cost ) {
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
				string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ruby_E_Shortage") , ( shop.Cost - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby ))
				,string.Empty
				,string.Empty
				,string.Empty
				,"idle"
				,null , false, null);
			return;
		}

		// The result is rolled once and used for both the grant and the message, so the player
		// sees exactly what was added.
		long ardorAmount = MUtil.RandomLong( shop.Min , shop.Max );
		
		SingletonMonoBehaviour<GameManager>.Instance.AddItem("Ardor", ardorAmount);
		SingletonMonoBehaviour<GameManager>.Instance.AddItem("Ruby", -shop.Cost);
		SingletonMonoBehaviour<GameManager>.Instance.GameController.SaveDelayed();
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("UpgradeComplete");
		SingletonMonoBehaviour<GameManager>.Instance.GameController.UpdateMission("ArdorShopBuy");
		// The analytics label is the range, not the rolled amount.
		SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("열정구매", shop.Min.ToString() + "~" + shop.Max.ToString(), (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount-1).ToString(), 1, false, "0");

		SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
			string.Empty
			,SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Title_ItemBuy")
			,string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_ItemPluck"),SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Ardor") , ardorAmount.ToString())
			,string.Empty
			,"idle"
			,null, false, null );

		// Refreshes the ETC costs after the Ruby balance has changed.
		SetButtonLabel(3);
	}

	/// <summary>
	/// Runs from Init and from each Popup(true). Ruby rows are built at most once, as soon as at
	/// least one ruby product has a store price, so later opens retry if no price was available
	/// before. Products need a non-empty id, a store entry and a price. A RemoveAD product either
	/// hides the remove-ad button, when no-ad is already owned, or fills in its price and click
	/// handler. Products without a price also hide the remove-ad button if they are RemoveAD.
	/// </summary>
	private void SetRubyList() {
		// Hides the remove-ad button first, if the no-ad flag is already set while the Ruby tab is
		// showing.
		ButtonRemove();
		if ( m_RubylistCount > 0 )
			return;
		// Without an InAppManager the method returns without building anything, and
		// m_RubylistCount stays 0 so a later open tries again.
		if ( SingletonMonoBehaviour<GameManager>.Instance.InAppManager == null )
			return;
		List<string> productList = SingletonMonoBehaviour<GameManager>.Instance.InAppManager.m_ProductList;

		if ( productList.Count > 0 ) {
			for ( int i=0; i<productList.Count; ++i ) {
				if ( productList[i] != string.Empty && SingletonMonoBehaviour<GameManager>.Instance.InAppManager.GetProductExtis(productList[i]) ) {
					string price = SingletonMonoBehaviour<GameManager>.Instance.InAppManager.GetProductPrice(productList[i]);
					if ( price != string.Empty ) {
						TBShop shopTable = SingletonMonoBehaviour<TableManager>.Instance.GetShop(productList[i]);
						if ( shopTable.Item.Equals("RemoveAD") ) {
							if ( SingletonMonoBehaviour<GameManager>.Instance.GameController.m_NoAd ) {	// 이미 구매함
								m_RemoveAdButton.gameObject.SetActive( false );
							} else {
								MUtil.FindChildCompoenet<UILabel>( m_RemoveAdButton, "UILabelCostPoint" ).text = price;
								MUtil.AddNGUIButtonOnClickEvent( m_RemoveAdButton, this, "RemoveAd" );
							}
						}

						// 루비 상품만 보여줌
						if ( shopTable.Item.Equals("Ruby") && shopTable.Idx.Substring(0,4).Equals("ruby") ) {
							Transform tr = SingletonMonoBehaviour<SpawnManager>.Instance.Spawn("UI", "UIButtonBuyRuby", DirectoryPath.Prefabs_UI, m_UIGridRuby.transform);
							// The y position is the product's index plus one.
							tr.localPosition = new Vector3( 0.0f, i + 1, 0.0f );
							tr.localScale = Vector3.one;

							MUtil.FindChildCompoenet<UILabel>( tr, "UILabelTitle" ).text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_BuyRuby");
							MUtil.FindChildCompoenet<UILabel>(tr, "UILabelValue").text = shopTable.Value.ToString();
							MUtil.FindChildCompoenet<UILabel>( tr, "UILabelCostPoint" ).text = price;
							// A click hands the store product id to TryBuyRuby.
							MUtil.AddNGUIButtonOnClickEvent(tr, this, "TryBuyRuby", typeof(string), productList[i]);
							m_RubylistCount++;
						}
					} else {
						TBShop shopTable = SingletonMonoBehaviour<TableManager>.Instance.GetShop(productList[i]);
						if ( shopTable.Item.Equals("RemoveAD") ) {
							m_RemoveAdButton.gameObject.SetActive( false );
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Hides the remove-ad button only when the Ruby tab is active, the no-ad flag is set and the
	/// button is still visible. The grid is then repositioned so the remaining rows close the gap.
	/// </summary>
	public void ButtonRemove() {
		if ( m_RubyParent.activeSelf && SingletonMonoBehaviour<GameManager>.Instance.GameController.m_NoAd && m_RemoveAdButton.gameObject.activeSelf ) {
			m_RemoveAdButton.gameObject.SetActive( false );
			m_UIGridRuby.Reposition();
		}
	}

	/// <summary>
	/// Starts the store purchase of the fixed product id "ad_image_no". Any result is handled by
	/// InAppManager.
	/// </summary>
	public void RemoveAd() {
		SingletonMonoBehaviour<GameManager>.Instance.InAppManager.BuyProductID("ad_image_no");
	}

	/// <summary>
	/// Checks only that a shop entry exists for the id, then hands the purchase to InAppManager. No
	/// Ruby balance is involved.
	/// </summary>
	private void TryBuyRuby( string idx ) {
		TBShop shop = SingletonMonoBehaviour<TableManager>.Instance.GetShop(idx);
		if ( shop == null ) {
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
				SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_NotFoundItem")
				,string.Empty
				,string.Empty
				,string.Empty
				,"idle"
				,null , false, null);
			return;
		}
		SingletonMonoBehaviour<GameManager>.Instance.InAppManager.BuyProductID( idx );
	}

	/// <summary>
	/// Spawns one row per ardor-shop vehicle. Type "Car" goes to the Car grid with its prefab, and
	/// any other Type goes to the TSP grid with the TSP prefab. Every row is named by the vehicle
	/// Idx and added to m_ArdorVehicleTrList. Ownership, tint and cost color are applied later by
	/// SetArdorCarButton.
	/// </summary>
	private void SetArdorCarList() {
		m_ArdorVehicleList = SingletonMonoBehaviour<TableManager>.Instance.GetArdorShopVehicleList();
		int listCount = m_ArdorVehicleList.Count;
		if ( listCount > 0 ) {
			for ( int i=0; i<listCount; ++i ) {
				string prefabName = "UIButtonArdorCar";
				Transform parent = m_UIGridCar.transform;

				if ( m_ArdorVehicleList[i].Type != "Car" ) {
					prefabName = "UIButtonArdorTSP";
					parent = m_UIGridTSP.transform;
				}

				Transform tr = SingletonMonoBehaviour<SpawnManager>.Instance.Spawn("UI", prefabName, DirectoryPath.Prefabs_UI, parent );
				tr.position = new Vector3( 0.0f, i , 0.0f );
				tr.localScale = Vector3.one;

				// The row name is the key SetArdorCarButton uses for both the ownership test and
				// the table lookup, so it must match the table Idx exactly.
				tr.name = m_ArdorVehicleList[i].Idx;

				MUtil.FindChildCompoenet<UILabel>(tr, "UILabelTitle").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption( m_ArdorVehicleList[i].NameCaption );
				MUtil.FindChildCompoenet<UISprite>(tr, "UISpriteVehicle").spriteName = m_ArdorVehicleList[i].Icon;
				MUtil.FindChildCompoenet<UILabel>(tr, "UILabelTapName").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Tap");
				MUtil.FindChildCompoenet<UILabel>(tr, "UILabelTapPoint").text = m_ArdorVehicleList[i].TapMargin.ToString();
				MUtil.FindChildCompoenet<UILabel>(tr, "UILabelTaxName").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Tax");
				MUtil.FindChildCompoenet<UILabel>(tr, "UILabelTaxPoint").text = m_ArdorVehicleList[i].TaxMargin.ToString();

				MUtil.FindChildCompoenet<UILabel>(tr, "UILabelMax").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Possession");
				MUtil.FindChildCompoenet<UILabel>(tr, "UILabelCostPoint").text = m_ArdorVehicleList[i].BuyCost.ToString();

				// Only non-Car rows show the required city level, so only the TSP prefab needs the
				// level-limit labels.
				if ( m_ArdorVehicleList[i].Type != "Car" ) {
					MUtil.FindChildCompoenet<UILabel>(tr, "UILabelCityLevelLimit").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("ArdorShop_Vehicles_LevelLimit");
					MUtil.FindChildCompoenet<UILabel>(tr, "UILabelCityLevelLimitPoint").text = m_ArdorVehicleList[i].CityLevel.ToString();
				}

				// The currency icon follows BuyType. Any value other than "Ardor" or "Ruby" leaves
				// both icons as the prefab has them.
				if ( m_ArdorVehicleList[i].BuyType.Equals("Ardor") ) {
					( MUtil.FindChild(tr,"Buy_Icon_Ruby") ).gameObject.SetActive( false );
					( MUtil.FindChild(tr,"Buy_Icon_Ardor") ).gameObject.SetActive( true );
				} else if ( m_ArdorVehicleList[i].BuyType.Equals("Ruby") ) {
					( MUtil.FindChild(tr,"Buy_Icon_Ruby") ).gameObject.SetActive( true );
					( MUtil.FindChild(tr,"Buy_Icon_Ardor") ).gameObject.SetActive( false );
				}

				MUtil.AddNGUIButtonOnClickEvent(tr, this, "TryArdorCarBuy", typeof(string), m_ArdorVehicleList[i].Idx);
				m_ArdorVehicleTrList.Add(tr);
			}
		}
	}

	/// <summary>
	/// The first stage of a vehicle purchase. It rejects unknown or already owned vehicles, then
	/// checks the balance of the currency named by BuyType: PassionPoint for "Ardor", Ruby for
	/// "Ruby". A BuyType that is neither skips the balance check. The confirm dialog calls
	/// AgreeBuyVehicle with the Idx.
	/// </summary>
	private void TryArdorCarBuy(string idx) {
		TBArdorVehicle vehicle = SingletonMonoBehaviour<TableManager>.Instance.GetArdorShopVehicle(idx);
		if ( vehicle == null ) {
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
				SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_NotFoundItem")
				,string.Empty
				,string.Empty
				,string.Empty
				,"idle"
				,null , false, null);
			return;
		}

		if ( SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ArdorCarList.Contains( idx ) ) {
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
				SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ardor_E_AlreadyBuy")
				,string.Empty
				,string.Empty
				,string.Empty
				,"idle"
				,null , false, null);
			return;
		}

		if (vehicle.BuyType.Equals("Ardor")) {
			if ( SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint < vehicle.BuyCost ) {
				SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
					string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ardor_E_Shortage") , ( vehicle.BuyCost - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint ))
					,string.Empty
					,string.Empty
					,string.Empty
					,"idle"
					,null , false, null);
				return;
			}
		} else if (vehicle.BuyType.Equals("Ruby")) {
			if ( SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby < vehicle.BuyCost ) {
				SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
					string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ruby_E_Shortage") , ( vehicle.BuyCost - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby ))
					,string.Empty
					,string.Empty
					,string.Empty
					,"idle"
					,null , false, null);
				return;
			}
		}

		EventDelegate ed = new EventDelegate(this, "AgreeBuyVehicle");
		EventDelegate.Parameter parameter1 = new EventDelegate.Parameter();
		parameter1.value = idx;
		parameter1.expectedType = typeof(string);
		ed.parameters[0] = parameter1;

		EventDelegate ed2 = new EventDelegate(SingletonMonoBehaviour<GameManager>.Instance.UIManager, "CloseTextMessage");

		// The price caption matches the currency, so a Ruby vehicle shows the Ruby buy text.
		string captionType = "Msg_Ardor_Buy";
		if (vehicle.BuyType.Equals("Ruby")) {
			captionType = "Msg_Ruby_Buy";
		}

		SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
			string.Empty
			, SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Title_ItemBuy")
			, string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption(captionType) , vehicle.BuyCost)
			, SingletonMonoBehaviour<TableManager>.Instance.GetCaption(vehicle.NameCaption)
			, "idle"
			, ed, true, ed2 );
	}

	/// <summary>
	/// Repeats every check from TryArdorCarBuy at confirm time, then records ownership, lets
	/// VehicleManager update its ardor car list, and charges the cost in the vehicle's currency.
	/// </summary>
	private void AgreeBuyVehicle(string idx) {
		TBArdorVehicle vehicle = SingletonMonoBehaviour<TableManager>.Instance.GetArdorShopVehicle(idx);
		if ( vehicle == null ) {
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
				SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_NotFoundItem")
				,string.Empty
				,string.Empty
				,string.Empty
				,"idle"
				,null , false, null);
			return;
		}

		if ( SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ArdorCarList.Contains( idx ) ) {
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
				SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ardor_E_AlreadyBuy")
				,string.Empty
				,string.Empty
				,string.Empty
				,"idle"
				,null , false, null);
			return;
		}

		if (vehicle.BuyType.Equals("Ardor")) {
			if ( SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint < vehicle.BuyCost ) {
				SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
					string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ardor_E_Shortage") , ( vehicle.BuyCost - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint ))
					,string.Empty
					,string.Empty
					,string.Empty
					,"idle"
					,null , false, null);
				return;
			}
		} else if (vehicle.BuyType.Equals("Ruby")) {
			if ( SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby < vehicle.BuyCost ) {
				SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
					string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ruby_E_Shortage") , ( vehicle.BuyCost - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby ))
					,string.Empty
					,string.Empty
					,string.Empty
					,"idle"
					,null , false, null);
				return;
			}
		}

		// Ownership is added before charging. An unknown BuyType is still added to the list but
		// charges nothing.
		SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ArdorCarList.Add(idx);
		SingletonMonoBehaviour<GameManager>.Instance.VehicleManager.UpdateArdorCarList();

		if (vehicle.BuyType.Equals("Ardor")) {
			// "Ardor" purchases are checked against PassionPoint above and charged here through
			// AddItem("Ardor", ...).
			SingletonMonoBehaviour<GameManager>.Instance.AddItem("Ardor", -vehicle.BuyCost);
		} else if (vehicle.BuyType.Equals("Ruby")) {
			SingletonMonoBehaviour<GameManager>.Instance.AddItem("Ruby", -vehicle.BuyCost);
		}
		SingletonMonoBehaviour<GameManager>.Instance.GameController.SaveDelayed();
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("UpgradeComplete");
		SingletonMonoBehaviour<GameManager>.Instance.GameController.UpdateMission("ArdorShopBuy");
		// The analytics label uses the vehicle name caption requested with "KR".
		SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("차량구매", SingletonMonoBehaviour<TableManager>.Instance.GetCaption(vehicle.NameCaption,"KR"), (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount-1).ToString(), 1, false, "0");

		SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
			string.Empty
			,SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Title_ItemBuy")
			,string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_ItemBuy"),SingletonMonoBehaviour<TableManager>.Instance.GetCaption(vehicle.NameCaption),string.Empty)
			,string.Empty
			,"idle"
			,null, false, null );

		// Page 1 refreshes all vehicle rows in both grids, so a TSP purchase is also reflected.
		SetButtonLabel(1);
	}

	/// <summary>
	/// Creates an auto upgrade row. Its captions and max level come from table keys built as
	/// "Auto_" + kind + suffix. Only "ConditionUp" and "TimeUp" get a click handler, so any other
	/// kind gives a row that does nothing.
	/// </summary>
	private Transform SpawnAuto(int pos , string upgradeKind) {
		Transform tr = SingletonMonoBehaviour<SpawnManager>.Instance.Spawn("UI", "UIButtonArdorAuto", DirectoryPath.Prefabs_UI, m_UIGridETC.transform);
		// The y position is the ETC index passed in by Init.
		tr.position = new Vector3( 0.0f, pos , 0.0f );
		tr.localScale = Vector3.one;
		MUtil.FindChildCompoenet<UILabel>(tr, "UILabelButtonName").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Auto_English");
		MUtil.FindChildCompoenet<UILabel>(tr, "UILabelTitle").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Auto_" + upgradeKind + "_Name");
		MUtil.FindChildCompoenet<UILabel>(tr, "UILabelDiscription").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Auto_" + upgradeKind + "_Discription");
		MUtil.FindChildCompoenet<UILabel>(tr, "UILabelMaxLevel").text = SingletonMonoBehaviour<TableManager>.Instance.GetBasic("Auto_" + upgradeKind + "_MaxLevel");

		if ( upgradeKind.Equals("ConditionUp") ) {
			MUtil.AddNGUIButtonOnClickEvent( tr, this, "TryAutoConditionUpgrade" );
		} else if ( upgradeKind.Equals("TimeUp") ) {
			MUtil.AddNGUIButtonOnClickEvent( tr, this, "TryAutoTimeUpgrade" );
		}

		return tr;
	}

	/// <summary>
	/// Three outcomes: below max and affordable opens a confirm dialog for AgreeBuyCondition, at or
	/// above max shows the max message, otherwise shows the shortage. The cost is the value
	/// SetAutoButton stored during the last ETC refresh.
	/// </summary>
	private void TryAutoConditionUpgrade() {
		if ( m_AutoConditionMaxLevel > SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AutoConditionLevel && SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint >= m_AutoConditionUpNeedPoint ) {
			// AgreeBuyCondition takes no argument, so no delegate parameter is set.
			EventDelegate ed = new EventDelegate(this, "AgreeBuyCondition");
			EventDelegate ed2 = new EventDelegate(SingletonMonoBehaviour<GameManager>.Instance.UIManager, "CloseTextMessage");
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
				string.Empty
				,SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Title_ItemBuy")
				,string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ardor_Buy") , m_AutoConditionUpNeedPoint)
				,SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Auto_ConditionUp_Name")
				,"idle"
				,ed, true, ed2);
		} else if ( m_AutoConditionMaxLevel <= SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AutoConditionLevel ) {
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
				SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ardor_E_AlreadyMax")
				,string.Empty
				,string.Empty
				,string.Empty
				,"idle"
				,null , false, null);
		} else if ( SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint < m_AutoConditionUpNeedPoint ) {
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
				string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ardor_E_Shortage") , ( m_AutoConditionUpNeedPoint - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint ))
				,string.Empty
				,string.Empty
				,string.Empty
				,"idle"
				,null , false, null);
		}
	}

	/// <summary>
	/// Repeats the max and cost checks at confirm time, then charges the stored cost, raises
	/// AutoConditionLevel by one and asks GameController to apply the auto condition.
	/// </summary>
	private void AgreeBuyCondition() {
		if ( m_AutoConditionMaxLevel <= SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AutoConditionLevel ) {
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
				SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ardor_E_AlreadyMax")
				,string.Empty
				,string.Empty
				,string.Empty
				,"idle",null , false, null);
			return;
		}

		if ( SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint < m_AutoConditionUpNeedPoint ) {
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
				string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ardor_E_Shortage") , ( m_AutoConditionUpNeedPoint - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint ))
				,string.Empty
				,string.Empty
				,string.Empty
				,"idle",null , false, null);
			return;
		}

		// Charged before the level rises, so the cost paid is the one computed for the previous
		// level.
		SingletonMonoBehaviour<GameManager>.Instance.AddItem( "Ardor", -m_AutoConditionUpNeedPoint );
		SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AutoConditionLevel++;
		SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("오토조건감소", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AutoConditionLevel.ToString(), (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount-1).ToString(), 1, false, "0");
		SingletonMonoBehaviour<GameManager>.Instance.GameController.SetAutoCondition(false);

		SingletonMonoBehaviour<GameManager>.Instance.GameController.SaveDelayed();
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("UpgradeComplete");
		SingletonMonoBehaviour<GameManager>.Instance.GameController.UpdateMission("ArdorShopBuy");

		// The ETC refresh recomputes m_AutoConditionUpNeedPoint for the new level before the next
		// purchase can read it.
		SetButtonLabel(3);
	}

	/// <summary>
	/// Time-upgrade counterpart of TryAutoConditionUpgrade, using AutoTimeLevel,
	/// m_AutoTimeUpMaxLevel and m_AutoTimeUpNeedPoint.
	/// </summary>
	private void TryAutoTimeUpgrade() {
		if ( m_AutoTimeUpMaxLevel > SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AutoTimeLevel && SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint >= m_AutoTimeUpNeedPoint ) {
			EventDelegate ed = new EventDelegate(this, "AgreeBuyTimeUp");
			EventDelegate ed2 = new EventDelegate(SingletonMonoBehaviour<GameManager>.Instance.UIManager, "CloseTextMessage");
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
				string.Empty
				,SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Title_ItemBuy")
				,string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ardor_Buy") , m_AutoTimeUpNeedPoint)
				,SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Auto_TimeUp_Name")
				,"idle"
				,ed, true, ed2);
		} else if ( m_AutoTimeUpMaxLevel <= SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AutoTimeLevel ) {
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
				SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ardor_E_AlreadyMax")
				,string.Empty
				,string.Empty
				,string.Empty
				,"idle"
				,null , false, null);
		} else if ( SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint < m_AutoTimeUpNeedPoint ) {
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
				string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ardor_E_Shortage") , ( m_AutoTimeUpNeedPoint - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint ))
				,string.Empty
				,string.Empty
				,string.Empty
				,"idle"
				,null , false, null);
		}
	}

	/// <summary>
	/// Repeats the checks, charges m_AutoTimeUpNeedPoint, raises AutoTimeLevel and saves. Unlike
	/// the condition upgrade, it makes no GameController.SetAutoCondition call.
	/// </summary>
	private void AgreeBuyTimeUp() {
		if ( m_AutoTimeUpMaxLevel <= SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AutoTimeLevel ) {
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
				SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ardor_E_AlreadyMax")
				,string.Empty
				,string.Empty
				,string.Empty
				,"idle",null , false, null);
			return;
		}

		if ( SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint < m_AutoTimeUpNeedPoint ) {
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
				string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ardor_E_Shortage") , ( m_AutoTimeUpNeedPoint - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint ))
				,string.Empty
				,string.Empty
				,string.Empty
				,"idle",null , false, null);
			return;
		}

		SingletonMonoBehaviour<GameManager>.Instance.AddItem( "Ardor", -m_AutoTimeUpNeedPoint );
		SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AutoTimeLevel++;
		SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("오토시간증가", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AutoTimeLevel.ToString(), (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount-1).ToString(), 1, false, "0");
		SingletonMonoBehaviour<GameManager>.Instance.GameController.SaveDelayed();
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("UpgradeComplete");
		SingletonMonoBehaviour<GameManager>.Instance.GameController.UpdateMission("ArdorShopBuy");

		// Recomputes the next time-upgrade cost for the new level.
		SetButtonLabel(3);
	}

	/// <summary>
	/// Creates an acquirement row from table keys with the given suffix. The description is filled
	/// with the raw "Ardor_Acquirement_Percent" + suffix value. The parsed cost is stored in the
	/// matching field so the Try and Agree steps can read it without parsing again.
	/// </summary>
	private Transform SpawnPoint(int pos , string suffix) {
		long price = long.Parse(SingletonMonoBehaviour<TableManager>.Instance.GetBasic("Ardor_Acquirement_Cost" + suffix));
		Transform tr = SingletonMonoBehaviour<SpawnManager>.Instance.Spawn("UI", "UIButtonArdorPoint", DirectoryPath.Prefabs_UI, m_UIGridETC.transform);
		tr.position = new Vector3( 0.0f, pos , 0.0f );
		tr.localScale = Vector3.one;
		MUtil.FindChildCompoenet<UILabel>(tr, "UILabelTitle").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Ardor_Acquirement_Name");
		MUtil.FindChildCompoenet<UILabel>(tr, "UILabelDiscription").text = string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Ardor_Acquirement_Discription"),SingletonMonoBehaviour<TableManager>.Instance.GetBasic("Ardor_Acquirement_Percent" + suffix));
		MUtil.FindChildCompoenet<UILabel>(tr, "UILabelCostPoint").text = price.ToString();
		MUtil.FindChildCompoenet<UILabel>(tr, "UILabelMax").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Possession");

		// The suffix decides both the cost field and the slot number passed to TryArdorAdditive.
		// Any other suffix stores no cost and binds no click.
		if ( suffix.Equals( string.Empty ) ) {
			m_ArdorUpNeedPoint = price;
			MUtil.AddNGUIButtonOnClickEvent( tr, this, "TryArdorAdditive" , typeof(int) , 1 );
		} else if ( suffix.Equals( "2" ) ) {
			m_ArdorUpNeedPoint2 = price;
			MUtil.AddNGUIButtonOnClickEvent( tr, this, "TryArdorAdditive" , typeof(int) , 2 );
		}
		return tr;
	}

	/// <summary>
	/// Each slot is a one-time purchase guarded by its UserInfo flag. An owned slot shows the
	/// already-bought message, too little PassionPoint shows the shortage, and otherwise a confirm
	/// dialog calls AgreeBuyAdditive with the slot.
	/// </summary>
	private void TryArdorAdditive(int slot) {
		if ( slot == 1 ) {
			if ( SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ArdorAdditive ) {
				SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
					SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ardor_E_AlreadyBuy")
					,string.Empty
					,string.Empty
					,string.Empty
					,"idle",null , false, null);
			} else if ( SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint < m_ArdorUpNeedPoint ) {
				SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
					string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ardor_E_Shortage") , ( m_ArdorUpNeedPoint - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint ))
					,string.Empty
					,string.Empty
					,string.Empty
					,"idle",null , false, null);
			} else {
				EventDelegate ed = new EventDelegate(this, "AgreeBuyAdditive");
				EventDelegate.Parameter parameter1 = new EventDelegate.Parameter();
				// The slot is passed as an int, matching AgreeBuyAdditive's single int parameter.
				parameter1.value = slot;
				parameter1.expectedType = typeof(int);
				ed.parameters[0] = parameter1;

				EventDelegate ed2 = new EventDelegate(SingletonMonoBehaviour<GameManager>.Instance.UIManager, "CloseTextMessage");

				SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
					string.Empty
					,SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Title_ItemBuy")
					,string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ardor_Buy") , m_ArdorUpNeedPoint)
					,SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Ardor_Acquirement_Name")
					,"idle"
					,ed, true, ed2);

			}
		} else if ( slot == 2 ) {
			if ( SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ArdorAdditive2 ) {
				SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
					SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ardor_E_AlreadyBuy")
					,string.Empty
					,string.Empty
					,string.Empty
					,"idle",null , false, null);
			} else if ( SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint < m_ArdorUpNeedPoint2 ) {
				SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
					string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ardor_E_Shortage") , ( m_ArdorUpNeedPoint2 - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint ))
					,string.Empty
					,string.Empty
					,string.Empty
					,"idle",null , false, null);
			} else {
				EventDelegate ed = new EventDelegate(this, "AgreeBuyAdditive");
				EventDelegate.Parameter parameter1 = new EventDelegate.Parameter();
				parameter1.value = slot;
				parameter1.expectedType = typeof(int);
				ed.parameters[0] = parameter1;

				EventDelegate ed2 = new EventDelegate(SingletonMonoBehaviour<GameManager>.Instance.UIManager, "CloseTextMessage");

				SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
					string.Empty
					,SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Title_ItemBuy")
					,string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ardor_Buy") , m_ArdorUpNeedPoint2)
					,SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Ardor_Acquirement_Name")
					,"idle"
					,ed, true, ed2);
			}
		}
	}

	/// <summary>
	/// Checks the slot's flag and cost again at confirm time. If both pass, it sets the flag,
	/// charges the stored cost and saves. The mission update and ETC refresh after the branches run
	/// even when the purchase was refused.
	/// </summary>
	private void AgreeBuyAdditive(int slot) {
		if ( slot == 1 ) {
			if ( SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ArdorAdditive ) {
				SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
					SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ardor_E_AlreadyBuy")
					,string.Empty
					,string.Empty
					,string.Empty
					,"idle",null , false, null);
			} else if ( SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint < m_ArdorUpNeedPoint ) {
				SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
					string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ardor_E_Shortage") , ( m_ArdorUpNeedPoint - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint ))
					,string.Empty
					,string.Empty
					,string.Empty
					,"idle",null , false, null);
			} else {
				// The flag is set before the charge, and the refresh reads this flag to switch the
				// row to its owned label.
				SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ArdorAdditive = true;
				SingletonMonoBehaviour<GameManager>.Instance.AddItem( "Ardor", -m_ArdorUpNeedPoint );
				SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("열정추가확률", 1.ToString(), (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount-1).ToString(), 1, false, "0");
				SingletonMonoBehaviour<GameManager>.Instance.GameController.SaveDelayed();
				SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("UpgradeComplete");
			}
		} else if ( slot == 2 ) {
			if ( SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ArdorAdditive2 ) {
				SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
					SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ardor_E_AlreadyBuy")
					,string.Empty
					,string.Empty
					,string.Empty
					,"idle",null , false, null);
			} else if ( SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint < m_ArdorUpNeedPoint2 ) {
				SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
					string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ardor_E_Shortage") , ( m_ArdorUpNeedPoint2 - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint ))
					,string.Empty
					,string.Empty
					,string.Empty
					,"idle",null , false, null);
			} else {
				SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ArdorAdditive2 = true;
				SingletonMonoBehaviour<GameManager>.Instance.AddItem( "Ardor", -m_ArdorUpNeedPoint2 );
				SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("열정추가확률", 2.ToString(), (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount-1).ToString(), 1, false, "0");
				SingletonMonoBehaviour<GameManager>.Instance.GameController.SaveDelayed();
				SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("UpgradeComplete");
			}
		}

		SingletonMonoBehaviour<GameManager>.Instance.GameController.UpdateMission("ArdorShopBuy");
		SetButtonLabel(3);
	}

	/// <summary>
	/// Recomputes one auto upgrade row and stores its next cost in the matching field. Cost is Cost
	/// + CostAdditive × (level − 1) for levels above 1, otherwise Cost alone. Example: Cost 100,
	/// CostAdditive 50, level 3 gives 100 + 50 × 2 = 200, and level 0 or 1 gives 100. At max level
	/// the price stays 0.
	/// </summary>
	private void SetAutoButton(Transform auto , string upgradeKind) {
		long price = 0;

		int maxLevel = int.Parse(SingletonMonoBehaviour<TableManager>.Instance.GetBasic("Auto_" + upgradeKind + "_MaxLevel"));
		// ConditionUp reads AutoConditionLevel by default. Only "TimeUp" switches to
		// AutoTimeLevel.
		int autoLevel = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AutoConditionLevel;
		if ( upgradeKind.Equals("TimeUp") ) {
			autoLevel = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AutoTimeLevel;
		}
		bool isMax = autoLevel >= maxLevel;

		// 최대로 업글 했는지 확인
		if ( isMax ) {
			// At max, the cost is replaced by the "Max Level" caption, so no price is shown for an
			// upgrade that cannot be bought.
			GameObject objMaxLevel = MUtil.FindChild(auto,"UILabelMax").gameObject;
			if ( (objMaxLevel != null) && !objMaxLevel.activeSelf ) {
				objMaxLevel.SetActive( true );
			}
			MUtil.FindChildCompoenet<UILabel>(auto, "UILabelMax").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Max") + " " + SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Level");

			GameObject objLabelCostPoint = MUtil.FindChild(auto,"UILabelCostPoint").gameObject;
			if ( (objLabelCostPoint != null) && objLabelCostPoint.activeSelf ) {
				objLabelCostPoint.SetActive( false );
			}

		} else {
			GameObject objLabelCostPoint = MUtil.FindChild(auto,"UILabelCostPoint").gameObject;
			if ( (objLabelCostPoint != null) && !objLabelCostPoint.activeSelf ) {
				objLabelCostPoint.SetActive( true );
			}

			// 값 넣기
			long basicPrice = long.Parse(SingletonMonoBehaviour<TableManager>.Instance.GetBasic("Auto_" + upgradeKind + "_Cost"));
			long basicPriceAdd = long.Parse(SingletonMonoBehaviour<TableManager>.Instance.GetBasic("Auto_" + upgradeKind + "_CostAdditive"));
			if ( autoLevel > 1 ) {
				basicPriceAdd *= ( autoLevel-1 );
			} else {
				basicPriceAdd = 0;
			}

			price = basicPrice + basicPriceAdd;

			string colorCharacters=string.Empty;
			// The cost turns red when PassionPoint is below the computed price.
			if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint < price)
				colorCharacters="[ff0000]";

			MUtil.FindChildCompoenet<UILabel>( auto, "UILabelCostPoint" ).text = colorCharacters + price.ToString();

			GameObject objMaxLevel = MUtil.FindChild(auto,"UILabelMax").gameObject;
			if ( (objMaxLevel != null) && objMaxLevel.activeSelf ) {
				objMaxLevel.SetActive( false );
			}
		}

		MUtil.FindChildCompoenet<UILabel>(auto, "UILabelCurrLevel").text = autoLevel.ToString();

		// 컨디는 음수 / 타임업그레이드는 시간
		int nOri = int.Parse(SingletonMonoBehaviour<TableManager>.Instance.GetBasic("Auto_" + upgradeKind + "_Value"));
		int nAdditive = int.Parse(SingletonMonoBehaviour<TableManager>.Instance.GetBasic("Auto_" + upgradeKind + "_ValueAdditive"));
		int nAdd=0;

		if ( isMax ) {
			if ( autoLevel > 1 ) {
				// At max, the formula uses maxLevel − 1 in place of the level. Example: maxLevel
				// 5, Value 2, ValueAdditive 1 gives 2 × 4 + (1 + 2 + 3) = 14, the same as a
				// non-max level of 4.
				int nMax = maxLevel - 1;
				nOri *= nMax;
				for ( int i = 1; i < nMax; i++ ) {
					nAdd += ( nAdditive * i );
				}
			}
		} else {
			if ( autoLevel > 1 ) {
				nOri *= autoLevel;
				for ( int i = 1; i < autoLevel; i++ ) {
					nAdd += ( nAdditive * i );
				}
			}
		}

		if ( upgradeKind.Equals("ConditionUp") ) {
			// A stored price of 0 at max is never charged, because both the Try and Agree steps
			// reject max levels before reading the cost.
			m_AutoConditionUpNeedPoint = price;
			// The condition effect is shown with a minus sign and the count unit; the time effect
			// has no sign and uses seconds.
			MUtil.FindChildCompoenet<UILabel>(auto, "UILabelValue").text = "-" + (nOri + nAdd).ToString();
			MUtil.FindChildCompoenet<UILabel>(auto, "UILabelValueUnit").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Count");
		} else if ( upgradeKind.Equals("TimeUp") ) {
			m_AutoTimeUpNeedPoint = price;
			MUtil.FindChildCompoenet<UILabel>(auto, "UILabelValue").text = (nOri + nAdd).ToString();
			MUtil.FindChildCompoenet<UILabel>(auto, "UILabelValueUnit").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Second");
		}
	}

	/// <summary>
	/// Switches an acquirement row between owned and for sale. An owned row shows the UILabelMax
	/// text set in SpawnPoint and hides the cost. A row for sale shows the price, red when
	/// PassionPoint is below it.
	/// </summary>
	private void SetPointButton(Transform row , bool owned , long price) {

		// 최대로 업글 했는지 확인
		if ( owned ) {
			GameObject objMaxLevel = MUtil.FindChild(row,"UILabelMax").gameObject;
			if ( (objMaxLevel != null) && !objMaxLevel.activeSelf ) {
				objMaxLevel.SetActive( true );
			}

			GameObject objLabelCostPoint = MUtil.FindChild(row,"UILabelCostPoint").gameObject;
			if ( (objLabelCostPoint != null) && objLabelCostPoint.activeSelf ) {
				objLabelCostPoint.SetActive( false );
			}
		} else {
			GameObject objLabelCostPoint = MUtil.FindChild(row,"UILabelCostPoint").gameObject;
			if ( (objLabelCostPoint != null) && !objLabelCostPoint.activeSelf ) {
				objLabelCostPoint.SetActive( true );
			}

			if ( objLabelCostPoint != null ) {
				string colorCharacters = string.Empty;
				if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint < price)
					colorCharacters = "[ff0000]";

				objLabelCostPoint.GetComponent<UILabel>().text = colorCharacters + price.ToString();
			}

			GameObject objMaxLevel = MUtil.FindChild(row,"UILabelMax").gameObject;
			if ( (objMaxLevel != null) && objMaxLevel.activeSelf ) {
				objMaxLevel.SetActive( false );
			}
		}
	}

	/// <summary>
	/// Shows exactly one tab for pages 1 to 4. The selected tab's content and on-visual are shown
	/// and its button is disabled, so clicking the current tab again does nothing. The other three
	/// tabs get the opposite state. A page outside 1 to 4 changes no visibility and only reaches
	/// SetButtonLabel.
	/// </summary>
	private void SetToggle(int page) {
		if ( page == 1 ) {
			m_CarParent.SetActive( true );
			m_CarOn.SetActive( true );
			m_CarOff.SetActive( false );
			m_UIButtonCar.isEnabled = false;

			m_TSPParent.SetActive( false );
			m_TSPOn.SetActive( false );
			m_TSPOff.SetActive( true );
			m_UIButtonTSP.isEnabled = true;

			m_ETCParent.SetActive( false );
			m_ETCOn.SetActive( false );
			m_ETCOff.SetActive( true );
			m_UIButtonETC.isEnabled = true;

			m_RubyParent.SetActive( false );
			m_RubyOn.SetActive( false );
			m_RubyOff.SetActive( true );
			m_UIButtonRuby.isEnabled = true;

		} else if ( page == 2 ) {
			m_CarParent.SetActive( false );
			m_CarOn.SetActive( false );
			m_CarOff.SetActive( true );
			m_UIButtonCar.isEnabled = true;

			m_TSPParent.SetActive( true );
			m_TSPOn.SetActive( true );
			m_TSPOff.SetActive( false );
			m_UIButtonTSP.isEnabled = false;

			m_ETCParent.SetActive( false );
			m_ETCOn.SetActive( false );
			m_ETCOff.SetActive( true );
			m_UIButtonETC.isEnabled = true;

			m_RubyParent.SetActive( false );
			m_RubyOn.SetActive( false );
			m_RubyOff.SetActive( true );
			m_UIButtonRuby.isEnabled = true;

		} else if ( page == 3 ) {
			m_CarParent.SetActive( false );
			m_CarOn.SetActive( false );
			m_CarOff.SetActive( true );
			m_UIButtonCar.isEnabled = true;

			m_TSPParent.SetActive( false );
			m_TSPOn.SetActive( false );
			m_TSPOff.SetActive( true );
			m_UIButtonTSP.isEnabled = true;

			m_ETCParent.SetActive( true );
			m_ETCOn.SetActive( true );
			m_ETCOff.SetActive( false );
			m_UIButtonETC.isEnabled = false;

			m_RubyParent.SetActive( false );
			m_RubyOn.SetActive( false );
			m_RubyOff.SetActive( true );
			m_UIButtonRuby.isEnabled = true;

		} else if ( page == 4 ) {
			m_CarParent.SetActive( false );
			m_CarOn.SetActive( false );
			m_CarOff.SetActive( true );
			m_UIButtonCar.isEnabled = true;

			m_TSPParent.SetActive( false );
			m_TSPOn.SetActive( false );
			m_TSPOff.SetActive( true );
			m_UIButtonTSP.isEnabled = true;

			m_ETCParent.SetActive( false );
			m_ETCOn.SetActive( false );
			m_ETCOff.SetActive( true );
			m_UIButtonETC.isEnabled = true;

			m_RubyParent.SetActive( true );
			m_RubyOn.SetActive( true );
			m_RubyOff.SetActive( false );
			m_UIButtonRuby.isEnabled = false;
		}
		// Relabels the newly shown tab, so costs and owned states are current whenever a tab is
		// opened.
		SetButtonLabel( page );
	}

	/// <summary>
	/// Refreshes every vehicle row from UserInfo.ArdorCarList. Owned rows show the possession
	/// label, hide the cost, both currency icons and the question mark, and use the normal tints.
	/// Rows not owned show the cost, dim tints and the question mark, with the cost red when the
	/// balance in the vehicle's currency is too low.
	/// </summary>
	private void SetArdorCarButton() {
		int listCount = m_ArdorVehicleTrList.Count;
		List<string> ownedArdorCars = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ArdorCarList;
		if ( listCount > 0 ) {
			for ( int i=0; i<listCount; ++i ) {
				if ( ownedArdorCars.Contains(m_ArdorVehicleTrList[i].name) ) {
					( MUtil.FindChild(m_ArdorVehicleTrList[i],"UILabelMax") ).gameObject.SetActive( true );

					( MUtil.FindChild(m_ArdorVehicleTrList[i],"Buy_Icon_Ruby") ).gameObject.SetActive( false );
					( MUtil.FindChild(m_ArdorVehicleTrList[i],"Buy_Icon_Ardor") ).gameObject.SetActive( false );
					( MUtil.FindChild(m_ArdorVehicleTrList[i],"UILabelCostPoint") ).gameObject.SetActive( false );


					MUtil.FindChildCompoenet<UISprite>(m_ArdorVehicleTrList[i], "UISpriteVehicle").color = m_UIColorNormalArdorSpriteTint;
					MUtil.FindChildCompoenet<UISprite>(m_ArdorVehicleTrList[i], "UISpriteTitle").color = m_UIColorNormalTitleBG;
					( MUtil.FindChild(m_ArdorVehicleTrList[i],"QuestionMark") ).gameObject.SetActive( false );
				} else {
					( MUtil.FindChild(m_ArdorVehicleTrList[i],"UILabelMax") ).gameObject.SetActive( false );

					( MUtil.FindChild(m_ArdorVehicleTrList[i],"UILabelCostPoint") ).gameObject.SetActive( true );

					MUtil.FindChildCompoenet<UISprite>(m_ArdorVehicleTrList[i], "UISpriteVehicle").color = m_UIColorInvisibleArdorSpriteTint;
					MUtil.FindChildCompoenet<UISprite>(m_ArdorVehicleTrList[i], "UISpriteTitle").color = m_UIColorInvisibleTitleBG;

					// Looked up by the row name, which SetArdorCarList set to the vehicle Idx.
					TBArdorVehicle ardorVehicle = SingletonMonoBehaviour<TableManager>.Instance.GetArdorShopVehicle(m_ArdorVehicleTrList[i].name);

					// PassionPoint is the default balance, and only "Ruby" vehicles compare
					// against Ruby instead.
					long playerHas = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PassionPoint;
					if ( ardorVehicle.BuyType.Equals("Ruby") ) {
						playerHas = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby;
					}
					string colorCharacters = string.Empty;
					if (playerHas < ardorVehicle.BuyCost)
						colorCharacters = "[ff0000]";


					MUtil.FindChildCompoenet<UILabel>( m_ArdorVehicleTrList[i], "UILabelCostPoint" ).text = colorCharacters + ardorVehicle.BuyCost.ToString();

					( MUtil.FindChild(m_ArdorVehicleTrList[i],"QuestionMark") ).gameObject.SetActive( true );
				}
			}
		}
	}

	/// <summary>
	/// Opening initializes purchasing when an InAppManager exists, retries the ruby list and shows
	/// m_ActiveTab. Closing moves m_ActiveTab forward in the cycle 1→2→3→4→1, so the next open
	/// shows the following tab whatever tab was last viewed. Example: closing with m_ActiveTab 4
	/// makes the next open show tab 1.
	/// </summary>
	public override void Popup(bool on) {
		if( on ) {
			// The Unity object's bool conversion is false when there is no InAppManager.
			if( SingletonMonoBehaviour<GameManager>.Instance.InAppManager ) {
				SingletonMonoBehaviour<GameManager>.Instance.InAppManager.InitializePurchasing();
			}
			SetRubyList();
			SetToggle(m_ActiveTab);
		} else {
			if ( m_ActiveTab < 4 ) {
				m_ActiveTab++;
			} else {
				m_ActiveTab = 1;
			}
			// The ArdorShopBuy mission is checked on close, after any number of UpdateMission
			// calls made while the panel was open.
			SingletonMonoBehaviour<GameManager>.Instance.GameController.CheckMission("ArdorShopBuy");
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Runs each ad countdown only while its label is active and enabled, which is only while its
	/// tab is shown. When the cooldown has elapsed the label is cleared and the button enabled;
	/// otherwise the remaining minutes and seconds are shown and the button disabled. The enabled
	/// state is only written when it has to change.
	/// </summary>
	void Update() {
		// 광고 보기
		// for ardor
		if( m_UILabelAdViewArdorTimer != null && m_UILabelAdViewArdorTimer.isActiveAndEnabled ) {
			System.TimeSpan elapsed = UnbiasedTime.Instance.Now() - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AdViewArdorGetTime;
			if( elapsed.TotalSeconds >= m_AdViewArdorTime ) {
				m_UILabelAdViewArdorTimer.text = string.Empty;
				if( !m_AdViewGetArdor.GetComponent<UIButton>().isEnabled ) {
					m_AdViewGetArdor.GetComponent<UIButton>().isEnabled = true;
				}
			} else {
				// Remaining time is the cooldown minus the elapsed time. Example: a 600 s cooldown
				// with 75.4 s elapsed leaves 524.6 s, whose Minutes and Seconds components give
				// "8" and "44".
				System.TimeSpan restTimeSpan = new System.TimeSpan( 0, 0, m_AdViewArdorTime ) - elapsed;

				m_UILabelAdViewArdorTimer.text = string.Format( SingletonMonoBehaviour<TableManager>.Instance.GetCaption("AdView_RestTime"), restTimeSpan.Minutes.ToString( "0" ), restTimeSpan.Seconds.ToString( "00" ) );
				if( m_AdViewGetArdor.GetComponent<UIButton>().isEnabled ) {
					m_AdViewGetArdor.GetComponent<UIButton>().isEnabled = false;
				}
			}
		}

		// ruby
		if( m_UILabelAdViewRubyTimer != null && m_UILabelAdViewRubyTimer.isActiveAndEnabled ) {
			System.TimeSpan elapsed = UnbiasedTime.Instance.Now() - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.AdViewRubyGetTime;
			if( elapsed.TotalSeconds >= m_AdViewRubyTime ) {
				m_UILabelAdViewRubyTimer.text = string.Empty;
				if( !m_AdViewGetRuby.GetComponent<UIButton>().isEnabled ) {
					m_AdViewGetRuby.GetComponent<UIButton>().isEnabled = true;
				}
			} else {
				System.TimeSpan restTimeSpan = new System.TimeSpan( 0, 0, m_AdViewRubyTime ) - elapsed;

				m_UILabelAdViewRubyTimer.text = string.Format( SingletonMonoBehaviour<TableManager>.Instance.GetCaption("AdView_RestTime"), restTimeSpan.Minutes.ToString( "0" ), restTimeSpan.Seconds.ToString( "00" ) );
				if( m_AdViewGetRuby.GetComponent<UIButton>().isEnabled ) {
					m_AdViewGetRuby.GetComponent<UIButton>().isEnabled = false;
				}
			}
		}

	}
}
