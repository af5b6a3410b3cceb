/*
 * Sells festival points for rubies through two buttons and offers an ad button handled by
 * GameController.OnShowAds. Init binds each buy button to TryBuyFestivalPoint with a fixed shop id
 * and fills that button's labels from the same shop row. A purchase then runs in two steps: a
 * confirmation dialog, then AgreeBuyFestivalPoint, which reads the row again by id before
 * charging.
 */
using UnityEngine;

public class UIFestival : UIMenu 
{
	public UIButton m_Adview; 
	public UIButton m_BuyFestvial01; 
	public UIButton m_BuyFestvial02; 
	private bool m_On = false;
	// Use this for initialization
	public override void Awake()
	{
		base.Awake();
	}
	
	public override void Init()
	{
		m_On = false;

		// The ad click goes straight to GameController; this panel does not react to it itself.
		MUtil.AddNGUIButtonOnClickEvent(m_Adview, SingletonMonoBehaviour<GameManager>.Instance.GameController, "OnShowAds");

		// The description label is found by name as a child of the ad button.
		MUtil.FindChildCompoenet<UILabel>(m_Adview.transform, "UILabelDiscription").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Festival_WatchAD");

		// The button passes its shop id as a string argument, and the labels below read the same
		// id, so the price shown matches the price charged.
		MUtil.AddNGUIButtonOnClickEvent(m_BuyFestvial01, this, "TryBuyFestivalPoint", typeof(string), "Festival01");

		TBShop buyFestivalPoint = SingletonMonoBehaviour<TableManager>.Instance.GetShop("Festival01");

		MUtil.FindChildCompoenet<UILabel>(m_BuyFestvial01.transform, "UILabelGet").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Get");
		MUtil.FindChildCompoenet<UILabel>(m_BuyFestvial01.transform, "UILabelPointValue").text = buyFestivalPoint.Value.ToString();
		MUtil.FindChildCompoenet<UILabel>(m_BuyFestvial01.transform, "UILabelRuby").text = buyFestivalPoint.Cost.ToString();

		MUtil.AddNGUIButtonOnClickEvent(m_BuyFestvial02, this, "TryBuyFestivalPoint", typeof(string), "Festival02");
		
		TBShop buyFestivalPoint02 = SingletonMonoBehaviour<TableManager>.Instance.GetShop("Festival02");
		
		MUtil.FindChildCompoenet<UILabel>(m_BuyFestvial02.transform, "UILabelGet").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Get");
		MUtil.FindChildCompoenet<UILabel>(m_BuyFestvial02.transform, "UILabelPointValue").text = buyFestivalPoint02.Value.ToString();
		MUtil.FindChildCompoenet<UILabel>(m_BuyFestvial02.transform, "UILabelRuby").text = buyFestivalPoint02.Cost.ToString();



		// The panel starts hidden once its labels are set.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Checks that the row exists and the ruby balance covers the cost, then opens a dialog whose
	/// agree delegate calls AgreeBuyFestivalPoint with the same id.
	/// </summary>
	private void TryBuyFestivalPoint(string idx)
	{
		TBShop tbShop = SingletonMonoBehaviour<TableManager>.Instance.GetShop(idx);
		
		if(tbShop == null)
		{
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_NotFoundItem"));
			return;
		}
		if(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby < tbShop.Cost)
		{
			// The shortfall shown is the cost minus the balance, e.g. 50 − 20 = 30.
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ruby_E_Shortage"), (tbShop.Cost - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby)));
			return;
		}
		
		EventDelegate ev = new EventDelegate(this, "AgreeBuyFestivalPoint");
		EventDelegate.Parameter paramter = new EventDelegate.Parameter();
		paramter.value =idx;
		paramter.expectedType = typeof(string);
		ev.parameters[0]= paramter;
		EventDelegate agreeClose = new EventDelegate(SingletonMonoBehaviour<GameManager>.Instance.UIManager, "CloseTextMessage");
		SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage ("", SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Title_ItemBuy"), string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ruby_Buy"), tbShop.Cost), SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Festival")+ tbShop.Value, "idle", ev, true, agreeClose);
	}

	/// <summary>
	/// Runs on agree and checks again, so a balance that changed while the dialog was open still
	/// blocks the buy. No purchase limit applies here.
	/// </summary>
	private void AgreeBuyFestivalPoint(string idx)
	{
		TBShop tbShop = SingletonMonoBehaviour<TableManager>.Instance.GetShop(idx);
		
		if(tbShop == null)
		{
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_NotFoundItem"));
			return;
		}
		if(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby < tbShop.Cost)
		{
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ruby_E_Shortage"), (tbShop.Cost - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby)));
			return;
		}
		
		// Grants the points and charges rubies, then requests a delayed save, plays the sound,
		// sends an analytics event with the point value and RevivalCount, and closes the panel.
		SingletonMonoBehaviour<GameManager>.Instance.AddItem("FestivalPoint", tbShop.Value);
		SingletonMonoBehaviour<GameManager>.Instance.AddItem ("Ruby", -tbShop.Cost);
			
		SingletonMonoBehaviour<GameManager>.Instance.GameController.SaveDelayed();
		
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("UpgradeComplete");

		SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("페스티벌구매", tbShop.Value.ToString(), SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount.ToString(), 1, false, "0");

		SingletonMonoBehaviour<GameManager>.Instance.UIManager.CloseFestival();
	}
	
	public override void Popup(bool on)
	{
		// Opening changes nothing here; only closing deactivates the object.
		if(on)
		{
		}
		else
		{
			gameObject.SetActive(false);
		}
	}


	// Use this for initialization
	public override void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	public override void Update () {
		base.Update();
	}
}
