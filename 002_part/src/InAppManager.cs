/*
 * Connects the game's shop table to an Android billing plugin. Awake collects the ids of shop rows
 * whose Item is Ruby, Set or RemoveAD. InitializePurchasing sends that list to the plugin as JSON,
 * and the price and existence lookups search the item list that the plugin manager holds. While
 * m_init is false, every method except Awake and BuyItemFail does nothing, returns false or
 * returns an empty string. BuyItemAdd grants a purchased product: it credits rubies, set contents
 * or ad removal, starts a cloud save and reports the price to analytics.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class InAppManager : MonoBehaviour
{
	/// <summary>
	/// Every purchase, lookup and init path checks this flag first and stays inert while it is
	/// false.
	/// </summary>
	public bool m_init;

	/// <summary>
	/// Holds shop ids in table order. InitializePurchasing sends this list to the plugin, and
	/// BuyItemAdd grants only keys found in it.
	/// </summary>
	public List<string> m_ProductList = new List<string>();

	private void Awake()
	{
		// Registers with GameManager before the early return, so the reference is set even when
		// the shop table is empty.
		SingletonMonoBehaviour<GameManager>.Instance.InAppManager = this;
		List<TBShop> shopTableList = SingletonMonoBehaviour<TableManager>.Instance.GetShopTableList();
		if (shopTableList.Count <= 0)
		{
			return;
		}
		// A row whose Item is not Ruby, Set or RemoveAD is never offered. Duplicate rows add
		// duplicate ids.
		for (int i = 0; i < shopTableList.Count; i++)
		{
			if (shopTableList[i].Item.Equals("Ruby"))
			{
				m_ProductList.Add(shopTableList[i].Idx);
			}
			if (shopTableList[i].Item.Equals("Set"))
			{
				m_ProductList.Add(shopTableList[i].Idx);
			}
			if (shopTableList[i].Item.Equals("RemoveAD"))
			{
				m_ProductList.Add(shopTableList[i].Idx);
			}
		}
	}

	public void InitializePurchasing()
	{
		// The list is sent only while not initialised.
		if (!m_init)
		{
			// Keys are list positions as strings and values are product ids, so the list [a, b]
			// serialises to an object mapping "0" to a and "1" to b.
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			for (int i = 0; i < m_ProductList.Count; i++)
			{
				dictionary.Add(i.ToString(), m_ProductList[i]);
			}
			SingletonMonoBehaviour<AndroidPluginManager>.Instance.SendMessageToAndroid("ItemListInit", Json.Serialize(dictionary));
		}
	}

	/// <summary>
	/// Does a linear search by exact product id. A null or empty plugin list gives false.
	/// </summary>
	public bool GetProductExtis(string item)
	{
		if (!m_init)
		{
			return false;
		}
		List<InAppItem> inappItemList = SingletonMonoBehaviour<AndroidPluginManager>.Instance.m_InappItemList;
		if (inappItemList != null && inappItemList.Count > 0)
		{
			for (int i = 0; i < inappItemList.Count; i++)
			{
				if (inappItemList[i].m_ProductID.Equals(item))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the price string of the first matching plugin entry, or an empty string when
	/// uninitialised or unknown.
	/// </summary>
	public string GetProductPrice(string item)
	{
		if (!m_init)
		{
			return string.Empty;
		}
		List<InAppItem> inappItemList = SingletonMonoBehaviour<AndroidPluginManager>.Instance.m_InappItemList;
		if (inappItemList != null && inappItemList.Count > 0)
		{
			for (int i = 0; i < inappItemList.Count; i++)
			{
				if (inappItemList[i].m_ProductID.Equals(item))
				{
					return inappItemList[i].m_Price;
				}
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Only sends the purchase request. BuyItemAdd does the granting separately.
	/// </summary>
	public void BuyProductID(string item)
	{
		if (m_init)
		{
			SingletonMonoBehaviour<AndroidPluginManager>.Instance.SendMessageToAndroid("ItemBuy", item);
		}
	}

	/// <summary>
	/// Clears the account shop's ruby flag, so a later ruby grant neither increments
	/// CountShopUsedCount nor closes that shop.
	/// </summary>
	public void BuyItemFail()
	{
		if (SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_UIAcountShop.GetComponent<UIAcountShop>().m_BuyCountRuby)
		{
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_UIAcountShop.GetComponent<UIAcountShop>().m_BuyCountRuby = false;
		}
	}

	public void BuyItemAdd(string key)
	{
		if (!m_init)
		{
			return;
		}
		// An unknown key matches nothing and has no effect. A key listed twice is granted twice.
		for (int i = 0; i < m_ProductList.Count; i++)
		{
			if (!m_ProductList[i].Equals(key))
			{
				continue;
			}
			TBShop shop = SingletonMonoBehaviour<TableManager>.Instance.GetShop(key);
			if (shop.Item.Equals("Ruby"))
			{
				// Adds the row's Value to the balance: Value 100 on a balance of 50 gives 150.
				SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby += SingletonMonoBehaviour<TableManager>.Instance.GetShop(key).Value;
				SingletonMonoBehaviour<GameManager>.Instance.UIManager.UpdateRubyPointLabel();
				// If the purchase came through the account shop, the use is counted and that shop
				// is closed.
				if (SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_UIAcountShop.GetComponent<UIAcountShop>().m_BuyCountRuby)
				{
					SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_UIAcountShop.GetComponent<UIAcountShop>().m_BuyCountRuby = false;
					SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CountShopUsedCount++;
					SingletonMonoBehaviour<GameManager>.Instance.UIManager.CloseAcountShop();
				}
				// The cloud save starts after the balance and UI are updated.
				SingletonMonoBehaviour<GameManager>.Instance.GameController.StartCoroutine("StartCloudSave");
				for (int j = 0; j < SingletonMonoBehaviour<AndroidPluginManager>.Instance.m_InappItemList.Count; j++)
				{
					if (SingletonMonoBehaviour<AndroidPluginManager>.Instance.m_InappItemList[j].m_ProductID == key)
					{
						string page = "상점_루비구매_" + SingletonMonoBehaviour<TableManager>.Instance.GetShop(key).Value;
						// The price in micro units is scaled by 1E-06, so 1,990,000 becomes 1.99.
						// The second argument is RevivalCount minus one.
						SingletonMonoBehaviour<AnalyticsManager>.Instance.SendTransaction(page, (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount - 1).ToString(), (double)SingletonMonoBehaviour<AndroidPluginManager>.Instance.m_InappItemList[j].m_PriceMicro * 1E-06, SingletonMonoBehaviour<AndroidPluginManager>.Instance.m_InappItemList[j].m_PriceCode, 0L, 0L);
						break;
					}
				}
			}
			if (shop.Item.Equals("Set"))
			{
				// The article is found by the shop row's Description. Number sets how many of the
				// six Item/Value pairs are granted: 3 grants Item01 to Item03, and any value above
				// 6 acts as 6.
				TBSetArticle setArticle = SingletonMonoBehaviour<TableManager>.Instance.GetSetArticle(shop.Description);
				if (setArticle != null)
				{
					int number = setArticle.Number;
					if (number >= 1)
					{
						SingletonMonoBehaviour<GameManager>.Instance.AddItem(ItemNameFilter(setArticle.Item01), setArticle.Value01);
					}
					if (number >= 2)
					{
						SingletonMonoBehaviour<GameManager>.Instance.AddItem(ItemNameFilter(setArticle.Item02), setArticle.Value02);
					}
					if (number >= 3)
					{
						SingletonMonoBehaviour<GameManager>.Instance.AddItem(ItemNameFilter(setArticle.Item03), setArticle.Value03);
					}
					if (number >= 4)
					{
						SingletonMonoBehaviour<GameManager>.Instance.AddItem(ItemNameFilter(setArticle.Item04), setArticle.Value04);
					}
					if (number >= 5)
					{
						SingletonMonoBehaviour<GameManager>.Instance.AddItem(ItemNameFilter(setArticle.Item05), setArticle.Value05);
					}
					if (number >= 6)
					{
						SingletonMonoBehaviour<GameManager>.Instance.AddItem(ItemNameFilter(setArticle.Item06), setArticle.Value06);
					}
				}
				// The set id is recorded even when no article was found.
				SingletonMonoBehaviour<GameManager>.Instance.UserInfo.SpecialItem.Add(shop.Idx);
				if (shop.Idx.Equals("onetime_set01"))
				{
					SingletonMonoBehaviour<GameManager>.Instance.GameController.m_BoughtPackage01 = true;
				}
				// If ad_image_no is already owned, the set grants 15 rubies instead. Otherwise it
				// turns ads off and records ad_image_no, which a later set purchase will then
				// find.
				bool flag = false;
				if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.SpecialItem != null && SingletonMonoBehaviour<GameManager>.Instance.UserInfo.SpecialItem.Count > 0)
				{
					for (int k = 0; k < SingletonMonoBehaviour<GameManager>.Instance.UserInfo.SpecialItem.Count; k++)
					{
						if (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.SpecialItem[k].Equals("ad_image_no"))
						{
							flag = true;
							SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Ruby += 15L;
							SingletonMonoBehaviour<GameManager>.Instance.UIManager.UpdateRubyPointLabel();
							break;
						}
					}
				}
				if (!flag)
				{
					SingletonMonoBehaviour<GameManager>.Instance.GameController.m_NoAd = true;
					SingletonMonoBehaviour<GameManager>.Instance.CloseBanner();
					SingletonMonoBehaviour<GameManager>.Instance.UserInfo.SpecialItem.Add("ad_image_no");
					SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_UIArdor.GetComponent<UIArdor>().ButtonRemove();
				}
				SingletonMonoBehaviour<GameManager>.Instance.UIManager.ClosePackageShop();
				SingletonMonoBehaviour<GameManager>.Instance.GameController.StartCoroutine("StartCloudSave");
				// This loop has no break, unlike the ruby branch, so each plugin entry matching
				// the key sends its own transaction.
				for (int l = 0; l < SingletonMonoBehaviour<AndroidPluginManager>.Instance.m_InappItemList.Count; l++)
				{
					if (SingletonMonoBehaviour<AndroidPluginManager>.Instance.m_InappItemList[l].m_ProductID == key)
					{
						SingletonMonoBehaviour<AnalyticsManager>.Instance.SendTransaction("상점_패키지", (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount - 1).ToString(), (double)SingletonMonoBehaviour<AndroidPluginManager>.Instance.m_InappItemList[l].m_PriceMicro * 1E-06, SingletonMonoBehaviour<AndroidPluginManager>.Instance.m_InappItemList[l].m_PriceCode, 0L, 0L);
					}
				}
			}
			if (shop.Item.Equals("RemoveAD"))
			{
				SingletonMonoBehaviour<GameManager>.Instance.GameController.m_NoAd = true;
				SingletonMonoBehaviour<GameManager>.Instance.CloseBanner();
				// Records the product id itself, not ad_image_no.
				SingletonMonoBehaviour<GameManager>.Instance.UserInfo.SpecialItem.Add(shop.Idx);
				SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_UIArdor.GetComponent<UIArdor>().ButtonRemove();
				SingletonMonoBehaviour<GameManager>.Instance.GameController.StartCoroutine("StartCloudSave");
				for (int m = 0; m < SingletonMonoBehaviour<AndroidPluginManager>.Instance.m_InappItemList.Count; m++)
				{
					if (SingletonMonoBehaviour<AndroidPluginManager>.Instance.m_InappItemList[m].m_ProductID == key)
					{
						SingletonMonoBehaviour<AnalyticsManager>.Instance.SendTransaction("상점_광고제거", (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount - 1).ToString(), (double)SingletonMonoBehaviour<AndroidPluginManager>.Instance.m_InappItemList[m].m_PriceMicro * 1E-06, SingletonMonoBehaviour<AndroidPluginManager>.Instance.m_InappItemList[m].m_PriceCode, 0L, 0L);
					}
				}
			}
		}
	}

	/// <summary>
	/// Renames two set item names before AddItem, so Auto becomes AutoTouch. Any other name passes
	/// through unchanged.
	/// </summary>
	private string ItemNameFilter(string name)
	{
		if (name.Equals("Festival"))
		{
			return "FestivalPoint";
		}
		if (name.Equals("Auto"))
		{
			return "AutoTouch";
		}
		return name;
	}
}
