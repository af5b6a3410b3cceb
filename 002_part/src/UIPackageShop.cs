/*
 * Fills a one-off package purchase panel from table data and hands the purchase to the in-app
 * manager. Init runs UISetting once. UISetting loads captions, looks up the shop row
 * "onetime_set01", then looks up the set-article row named by that row's Description and copies
 * the set's item values onto the matching value labels. BuyPackageItem and Popup both reuse the
 * stored shop row, so Init must run before either. Popup(true) keeps the panel open only if the
 * in-app manager reports the product; otherwise it asks UIManager to close it.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections.Generic;

public class UIPackageShop : UIMenu 
{
    public Transform m_CloseButton;

    public UILabel m_UILabelTitle;          //타이틀
    public UILabel m_UILabelDescription;

    public UIButton m_UIButtonBuyItem;
    public UILabel m_UILabelBuyItem;
    public UILabel m_UILabelPrice;
    public UILabel m_UILabelPriceValue;

    public UILabel m_UILabelRuby;
    public UILabel m_UILabelFestival;
    public UILabel m_UILabelArdor;
    public UILabel m_UILabelAutoTouch;
    public UILabel m_UILabelAutoTouchIcon;

    /// <summary>
    /// Each array holds all labels that show one reward amount. Every non-null entry receives the
    /// same value, so one amount can appear in several places.
    /// </summary>
    public UILabel[] m_UILabelRubyValue;
    public UILabel[] m_UILabelFestivalValue;
    public UILabel[] m_UILabelArdorValue;
    public UILabel[] m_UILabelAutoTouchValue;

    /// <summary>
    /// Loaded once in UISetting. It stays null if the table has no "onetime_set01" row; then no
    /// price or rewards are filled and a buy click does nothing.
    /// </summary>
    private TBShop m_TBShopPackage = null;
    /// <summary>
    /// Holds up to six item name/value pairs; Number says how many of them are used.
    /// </summary>
    private TBSetArticle m_TBSetArticlePackage = null;

    public UILabel m_UILabelMoveAd;
    public UILabel m_UILabelAleadyBuy;
    public UILabel m_UILabelMoveAdRuby;

    void Start()
    {
    }

    public override void Init()
    {
        // Text and table data are filled before the buttons are bound and the object is hidden.
        UISetting();

        // Close is routed by method name to UIManager.ClosePackageShop; the buy button calls this
        // class's private BuyPackageItem.
        MUtil.AddNGUIButtonOnClickEvent(m_CloseButton, SingletonMonoBehaviour<GameManager>.Instance.UIManager, "ClosePackageShop");
        MUtil.AddNGUIButtonOnClickEvent(m_UIButtonBuyItem, this, "BuyPackageItem");

        this.gameObject.SetActive(false);
    }

    private void UISetting()
    {
        m_UILabelTitle.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("PackageShop_Title");
        m_UILabelDescription.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("PackageShop_Description");

        m_UILabelBuyItem.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Buy");
        m_UILabelPrice.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Price");

        m_UILabelRuby.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Ruby");
        m_UILabelFestival.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Festival");
        m_UILabelArdor.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Ardor");
        m_UILabelAutoTouch.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Auto");
        m_UILabelAutoTouchIcon.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Auto_English");

        m_TBShopPackage = SingletonMonoBehaviour<TableManager>.Instance.GetShop("onetime_set01");

        m_UILabelMoveAd.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("RemoveAd_Description");
        m_UILabelAleadyBuy.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("PackageShop_etc01");

        if (m_TBShopPackage != null)
        {
            m_TBSetArticlePackage = SingletonMonoBehaviour<TableManager>.Instance.GetSetArticle(m_TBShopPackage.Description);
            // The price is the raw Cost value with default number formatting.
            m_UILabelPriceValue.text = m_TBShopPackage.Cost.ToString();

            if (m_TBSetArticlePackage != null)
            {
                List<string> itemlist = new List<string>();
                List<string> valuelist = new List<string>();

                // These cascading checks collect the first Number pairs in slot order. Number 3
                // takes Item01 to Item03, a Number of 0 or less leaves both lists empty, and
                // anything above 6 still stops at Item06. The loop below relies on itemlist and
                // valuelist staying index-aligned.
                if (m_TBSetArticlePackage.Number >= 1)
                {
                    itemlist.Add(m_TBSetArticlePackage.Item01);
                    valuelist.Add(m_TBSetArticlePackage.Value01.ToString());
                }
                if (m_TBSetArticlePackage.Number >= 2)
                {
                    itemlist.Add(m_TBSetArticlePackage.Item02);
                    valuelist.Add(m_TBSetArticlePackage.Value02.ToString());
                }
                if (m_TBSetArticlePackage.Number >= 3)
                {
                    itemlist.Add(m_TBSetArticlePackage.Item03);
                    valuelist.Add(m_TBSetArticlePackage.Value03.ToString());
                }
                if (m_TBSetArticlePackage.Number >= 4)
                {
                    itemlist.Add(m_TBSetArticlePackage.Item04);
                    valuelist.Add(m_TBSetArticlePackage.Value04.ToString());
                }
                if (m_TBSetArticlePackage.Number >= 5)
                {
                    itemlist.Add(m_TBSetArticlePackage.Item05);
                    valuelist.Add(m_TBSetArticlePackage.Value05.ToString());
                }
                if (m_TBSetArticlePackage.Number >= 6)
                {
                    itemlist.Add(m_TBSetArticlePackage.Item06);
                    valuelist.Add(m_TBSetArticlePackage.Value06.ToString());
                }

                if (itemlist.Count > 0)
                {
                    // Names are matched exactly and case-sensitively; other names are skipped, and
                    // labels for absent items keep their previous text. Example: Number 2 with
                    // Item01 "Ruby"/500 and Item02 "Auto"/1 sets every Ruby label to "500" and
                    // every Auto label to "1". If a name appears twice, the later slot overwrites
                    // the earlier one.
                    for(int i=0; i < itemlist.Count; i++)
                    {
                        if (itemlist[i].Equals("Ruby") && m_UILabelRubyValue.Length > 0)
                        {
                            for (int j = 0; j < m_UILabelRubyValue.Length; j++)
                            {
                                if (m_UILabelRubyValue[j] != null)
                                {
                                    m_UILabelRubyValue[j].text = valuelist[i];
                                }
                            }
                        }
                        if (itemlist[i].Equals("Festival") && m_UILabelFestivalValue.Length > 0)
                        {
                            for (int j = 0; j < m_UILabelFestivalValue.Length; j++)
                            {
                                if (m_UILabelFestivalValue[j] != null)
                                {
                                    m_UILabelFestivalValue[j].text = valuelist[i];
                                }
                            }
                        }
                        if (itemlist[i].Equals("Ardor") && m_UILabelArdorValue.Length > 0)
                        {
                            for (int j = 0; j < m_UILabelArdorValue.Length; j++)
                            {
                                if (m_UILabelArdorValue[j] != null)
                                {
                                    m_UILabelArdorValue[j].text = valuelist[i];
                                }
                            }
                        }
                        if (itemlist[i].Equals("Auto") && m_UILabelAutoTouchValue.Length > 0)
                        {
                            for (int j = 0; j < m_UILabelAutoTouchValue.Length; j++)
                            {
                                if (m_UILabelAutoTouchValue[j] != null)
                                {
                                    m_UILabelAutoTouchValue[j].text = valuelist[i];
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    //패키지 구매
    private void BuyPackageItem()
    {
        if (m_TBShopPackage != null)
        {
            // The purchase uses the shop row's Idx as the product id.
            SingletonMonoBehaviour<GameManager>.Instance.InAppManager.BuyProductID(m_TBShopPackage.Idx);
        }
    }

    public override void Popup(bool on)
    {
        if (on == true)
        {
            // When the in-app manager reports no product for this Idx, the panel is closed through
            // UIManager instead of staying up.
            bool result = SingletonMonoBehaviour<GameManager>.Instance.InAppManager.GetProductExtis(m_TBShopPackage.Idx);
            if (result == true)
            {
            }
            else
            {
                SingletonMonoBehaviour<GameManager>.Instance.UIManager.ClosePackageShop();
            }
        }
        else
        {
            // Closing only deactivates the object; the loaded table data stays for the next
            // opening.
            gameObject.SetActive(false);
        }
    }
}
