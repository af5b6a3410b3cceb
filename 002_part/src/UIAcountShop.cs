/*
 * Runs a limited-use shop panel with four goods, each read from the shop table in Init and shown
 * on the labels that UIsetting fills. Clicks go through BuyGoods with a slot number from 1 to 4.
 * Slots 1 and 2 hand the item's Idx to the in-app purchase manager. Slots 3 and 4 take a two-step
 * ruby payment: TryBuyArdorPoint opens a confirmation dialog, and its agree button calls
 * AgreeBuyArdorItem. The user's CountShopUsedCount is checked against the table limit m_BuyLimit
 * both before buying and when the panel opens, so Init must run before Popup or BuyGoods.
 */
using UnityEngine;
using System;

public class UIAcountShop : UIMenu
{
	public Transform m_CloseButton;

	public UILabel m_UILabelTitle;
	public UILabel m_UILabelDescription;
	public UILabel m_UILabelUseCount;

	public Transform m_Goods1;
	public UILabel m_UILabelGoods1Value;
	public UILabel m_UILabelGoods1ValueAdd;
	public UILabel m_UILabelGoods1Price;
	public UILabel m_UILabelGoods1Title;
	public UILabel m_UILabelGoods1Description;

	public Transform m_Goods2;
	public UILabel m_UILabelGoods2Value;
	public UILabel m_UILabelGoods2ValueAdd;
	public UILabel m_UILabelGoods2Price;
	public UILabel m_UILabelGoods2Title;
	public UILabel m_UILabelGoods2Description;

	public Transform m_Goods3;
	public UILabel m_UILabelGoods3Value;
	public UILabel m_UILabelGoods3ValueAdd;
	public UILabel m_UILabelGoods3Price;
	public UILabel m_UILabelGoods3Title;
	public UILabel m_UILabelGoods3Description;

	public Transform m_Goods4;
	public UILabel m_UILabelGoods4Value;
	public UILabel m_UILabelGoods4Price;
	public UILabel m_UILabelGoods4Title;
	public UILabel m_UILabelGoods4Description;

	/// <summary>
	/// Maximum number of purchases from this shop, read from the basic table in Init and compared
	/// against UserInfo.CountShopUsedCount.
	/// </summary>
	private int m_BuyLimit;

	/// <summary>
	/// Shop rows cached once in Init; UIsetting and BuyGoods read these fields, so Init must run
	/// first.
	/// </summary>
	private TBShop m_TBShopGoods1;
	private TBShop m_TBShopGoods2;
	private TBShop m_TBShopGoods3;
	private TBShop m_TBShopGoods4;

	/// <summary>
	/// Set true on the in-app purchase path of BuyGoods, just before the purchase request; the ruby
	/// path leaves it unchanged.
	/// </summary>
	public bool m_BuyCountRuby;

	// Use this for initialization
	void Start ()
	{
	
	}

	public override void Init()
	{
		m_TBShopGoods1 = SingletonMonoBehaviour<TableManager>.Instance.GetShop ("count_ruby01");
		m_TBShopGoods2 = SingletonMonoBehaviour<TableManager>.Instance.GetShop ("count_ruby02");
		m_TBShopGoods3 = SingletonMonoBehaviour<TableManager>.Instance.GetShop ("count_Auto01");
		m_TBShopGoods4 = SingletonMonoBehaviour<TableManager>.Instance.GetShop ("count_ardor01");
		
		// int.Parse throws if the basic-table value is not a plain integer, which stops Init
		// before any button is wired.
		m_BuyLimit = int.Parse (SingletonMonoBehaviour<TableManager>.Instance.GetBasic ("CountShop_Limit"));

		// Each goods button calls BuyGoods with its own slot number as the int argument.
		MUtil.AddNGUIButtonOnClickEvent (m_Goods1, this, "BuyGoods", typeof(int), 1);
		MUtil.AddNGUIButtonOnClickEvent (m_Goods2, this, "BuyGoods", typeof(int), 2);
		MUtil.AddNGUIButtonOnClickEvent (m_Goods3, this, "BuyGoods", typeof(int), 3);
		MUtil.AddNGUIButtonOnClickEvent (m_Goods4, this, "BuyGoods", typeof(int), 4);

		// Runs after the rows are cached above; if a GetShop lookup returned null, the Caption
		// access inside would throw.
		UIsetting ();

		MUtil.AddNGUIButtonOnClickEvent (m_CloseButton, SingletonMonoBehaviour<GameManager>.Instance.UIManager, "CloseAcountShop");

		// The panel starts hidden, and Popup decides what happens when it is shown.
		gameObject.SetActive(false);
	}

	private void UIsetting()
	{
		m_UILabelTitle.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption ("CountShop_Title");		
		m_UILabelDescription.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption ("CountShop_Description");
		
		m_UILabelGoods1Title.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption (m_TBShopGoods1.Caption);
		m_UILabelGoods2Title.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption (m_TBShopGoods2.Caption);
		m_UILabelGoods3Title.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption (m_TBShopGoods3.Caption);
		m_UILabelGoods4Title.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption (m_TBShopGoods4.Caption);

		m_UILabelGoods1Value.text = m_TBShopGoods1.Etc01.ToString();
		m_UILabelGoods2Value.text = m_TBShopGoods2.Etc01.ToString();
		m_UILabelGoods3Value.text = m_TBShopGoods3.Etc01.ToString();
		// Goods 4 shows its Value instead of Etc01 and has no bonus label, so only goods 1 to 3
		// get the plus text below.
		m_UILabelGoods4Value.text = m_TBShopGoods4.Value.ToString();

		// The bonus is shown as a plus sign followed by the number, e.g. an Etc02 of 20 gives
		// "+20".
		m_UILabelGoods1ValueAdd.text = "+" + m_TBShopGoods1.Etc02.ToString();
		m_UILabelGoods2ValueAdd.text = "+" + m_TBShopGoods2.Etc02.ToString();
		m_UILabelGoods3ValueAdd.text = "+" + m_TBShopGoods3.Etc02.ToString();

		m_UILabelGoods1Price.text = m_TBShopGoods1.Cost.ToString();
		m_UILabelGoods2Price.text = m_TBShopGoods2.Cost.ToString();
		m_UILabelGoods3Price.text = m_TBShopGoods3.Cost.ToString();
		m_UILabelGoods4Price.text = m_TBShopGoods4.Cost.ToString();

		m_UILabelGoods1Description.text = m_TBShopGoods1.Description;
		m_UILabelGoods2Description.text = m_TBShopGoods2.Description;
		m_UILabelGoods3Description.text = m_TBShopGoods3.Description;
		m_UILabelGoods4Description.text = m_TBShopGoods4.Description;
}

	public void BuyGoods(int number)
	{
		// Purchases go ahead only while the used count is strictly below the limit; with a limit
		// of 5 and 5 uses, the click does nothing and shows no message.
		if (m_BuyLimit > SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CountShopUsedCount) 
		{
			TBShop tbShop = null;
			if(number == 1)
			{
				tbShop = m_TBShopGoods1;
			}
			if(number == 2)
			{
				tbShop = m_TBShopGoods2;
			}
			if(number == 3)
			{
				tbShop = m_TBShopGoods3;
			}
			if(number == 4)
			{
				tbShop = m_TBShopGoods4;
			}

			// Any number other than 1 to 4 leaves tbShop null, and the click is ignored.
			if(tbShop != null)
			{

				if(number == 1 || number == 2) //현질
				{
					m_BuyCountRuby = true;
					// The in-app path does not change CountShopUsedCount here; only
					// AgreeBuyArdorItem increments it.
					SingletonMonoBehaviour<GameManager>.Instance.InAppManager.BuyProductID(tbShop.Idx);
				}
				if(number == 3 || number == 4) //구슬로 오토, 아더
				{
					// Only the Idx is passed on; TryBuyArdorPoint looks the row up again from the
					// table.
					TryBuyArdorPoint(tbShop.Idx);
				}
			}
		}
	}
	/// <summary>
	/// First step of the ruby purchase: checks that the row exists and the balance covers the cost,
	/// then opens a confirmation dialog whose agree delegate carries idx to AgreeBuyArdorItem.
	/// </summary>
	private void TryBuyArdorPoint(string idx)
	{
		TBShop tbShop = SingletonMonoBehaviour<TableManager>.Instance.GetShop(idx);
		
		if(tbShop == null)
		{
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_NotFoundItem"));
			return;
		}
		if(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby < tbShop.Cost)
		{
			// The message gets the shortfall, e.g. a cost of 100 with 30 rubies formats 70.
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ruby_E_Shortage"), (tbShop.Cost - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby)));
			return;
		}
		
		EventDelegate ev = new EventDelegate(this, "AgreeBuyArdorItem");
		EventDelegate.Parameter paramter = new EventDelegate.Parameter();
		paramter.value =idx;
		paramter.expectedType = typeof(string);
		// The string parameter in slot 0 matches AgreeBuyArdorItem(string), so the agree button
		// calls it with this idx.
		ev.parameters[0]= paramter;
		EventDelegate agreeClose = new EventDelegate(SingletonMonoBehaviour<GameManager>.Instance.UIManager, "CloseTextMessage");
		string itemName = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Auto");
		// Any Item other than "Ardor" gets the Auto caption, which matches how AgreeBuyArdorItem
		// picks AutoTouch.
		if(tbShop.Item.Equals("Ardor"))
		{
			itemName = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Ardor");
		}
		// The item line is the caption followed directly by the amount, with no separator between
		// them.
		SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage ("", SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Title_ItemBuy"), string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Ruby_Buy"), tbShop.Cost), itemName + tbShop.Value, "idle", ev, true, agreeClose);
	}

	/// <summary>
	/// Second step, run from the dialog's agree button. It repeats the lookup and the balance
	/// check, so a balance that dropped after the dialog opened still blocks the purchase. It then
	/// grants the item and charges rubies.
	/// </summary>
	private void AgreeBuyArdorItem(string idx)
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
		
		long value = tbShop.Value;
		
		string item = "AutoTouch";
		if(tbShop.Item.Equals("Ardor"))
		{
			item = "Ardor";
		}
		
		// The grant and the ruby charge are applied back to back; e.g. a cost of 100 with 250
		// rubies leaves 150.
		SingletonMonoBehaviour<GameManager>.Instance.AddItem(item, value);
		SingletonMonoBehaviour<GameManager>.Instance.AddItem ("Ruby", -tbShop.Cost);
		
		// Counts toward m_BuyLimit; both Popup and BuyGoods compare against this value.
		SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CountShopUsedCount++;
		
		// The save is requested after the grant, the charge and the count change above.
		SingletonMonoBehaviour<GameManager>.Instance.GameController.SaveDelayed ();
		
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot ("UpgradeComplete");

		SingletonMonoBehaviour<GameManager>.Instance.GameController.UpdateMission("ArdorShopBuy");
		
		if(item == "Ardor")
		{
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.SetArdorPointLabel ();
		}
		
		if(item == "AutoTouch")
		{
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.UpdateAutoLabel ();
		}
		
		string itemName = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Auto");
		if(tbShop.Item.Equals("Ardor"))
		{
			itemName = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Ardor");
		}
		
		SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage ("", SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Title_ItemBuy"), string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_ItemBuy"), itemName, value.ToString()));
		
		// The shop closes after each ruby purchase, so the remaining-count label is recomputed by
		// Popup on the next open.
		SingletonMonoBehaviour<GameManager>.Instance.UIManager.CloseAcountShop();
	}

	public override void Popup(bool on)
	{
		if(on)
		{
			Debug.Log("on");
			// Shows the uses left, e.g. a limit of 3 with 1 used shows 2; at or over the limit the
			// panel is closed instead.
			if (m_BuyLimit > SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CountShopUsedCount) 
			{
				m_UILabelUseCount.text = (m_BuyLimit - SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CountShopUsedCount).ToString();
			}
			else
			{
				SingletonMonoBehaviour<GameManager>.Instance.UIManager.CloseAcountShop();
			}
		}
		else
		{
			// On close, false is passed to the mission check for the shop purchase before the
			// panel is hidden.
			SingletonMonoBehaviour<GameManager>.Instance.GameController.CheckMission("ArdorShopBuy", false);
			gameObject.SetActive(false);
		}
	}
}
