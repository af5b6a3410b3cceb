/*
 * Shows the revival-point upgrade panel: the player's revival points and five upgrade buttons.
 * Init binds the close button and hides the panel. Each Popup(true) first refreshes revival points
 * through UIManager, then rebuilds every button from UserInfo levels and the revival table. All
 * five SetButton methods follow one pattern. Each binds a click to a GameController method by
 * name, sets the caption texts, and shows the current level's table Value and the gain to the next
 * level as percentages.
 */
using UnityEngine;
using DG.Tweening;

public class UIResurrection : UIMenu
{
    public Transform m_CloseButton;

    public UILabel m_GuideTop;
    public UILabel m_GuideBottom;
    public UILabel m_Point;
    public UILabel m_PointValue;

    /// <summary>
    /// The SetButton methods find the child labels under each of these transforms by name:
    /// UILabelCaption, UILabelDiscription, UILabelCurrentPoint, UILabelPercent, UILabelDifference
    /// and UILabelEffect.
    /// </summary>
    public Transform m_RivivalUpCity;
    public Transform m_RivivalUpPR;
    public Transform m_RivivalUpTap;
    public Transform m_RivivalUpTax;
    public Transform m_RivivalUpTimeResult;

    /// <summary>
    /// Caches the gameObject from Init; Popup(false) uses it to hide the panel.
    /// </summary>
    private GameObject m_Go;

    /// <summary>
    /// This is an empty override with no base call, so the base Awake does not run for this panel.
    /// </summary>
    public override void Awake() {}

    public override void Init()
    {
        // Base Init runs first, then the caption is set, and the object is hidden last so the
        // panel starts closed.
        base.Init();

        m_Point.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Point_English");
        m_Go = base.gameObject;

        // The close click calls UIManager.ClosePop by name with a bool argument of true.
        MUtil.AddNGUIButtonOnClickEvent(m_CloseButton, SingletonMonoBehaviour<GameManager>.Instance.UIManager, "ClosePop", typeof(bool), true);

        m_Go.SetActive(false);
    }

    public override void Popup(bool on)
    {
        // Base Popup runs for both opening and closing before this class's own work.
        base.Popup(on);

        if (on == true)
        {
            // The refresh through UIManager happens before the label reads UserInfo.RevivalPoint,
            // so the label shows the value as it stands after that call.
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.UpdateRevivalPoint();
            m_GuideTop.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Guide_RevivalPoint");
            m_GuideBottom.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Guide_InvestmentPoint");

            m_PointValue.text = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPoint.ToString();

            // All five buttons are rebuilt on each opening, so levels and percentages come from
            // the current UserInfo. Each call also binds the button's click again.
            SetButtonCity();
            SetButtonPR();
            SetButtonTap();
            SetButtonTax();
            SetButtonTimeResult();
        }
        else
        {
            m_Go.SetActive(false);
        }
    }

    private void SetButtonCity()
    {
        MUtil.AddNGUIButtonOnClickEvent(m_RivivalUpCity, SingletonMonoBehaviour<GameManager>.Instance.GameController, "RevivalUpCityLevel");
        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpCity, "UILabelCaption").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("RevivalUP_City_Caption");
        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpCity, "UILabelDiscription").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("RevivalUP_City_Discription");
        // The shown level is the stored level minus one, in two digits. For example, stored level
        // 1 shows "00" and level 3 shows "02".
        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpCity, "UILabelCurrentPoint").text = (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCityCostSaleLevel - 1).ToString("00");

        // The table Value is a fraction converted to a percent; for example, Value 0.05 gives
        // 5.00.
        float lvValue       = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("CityCostSale", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCityCostSaleLevel).Value * 100f;
        float differValue   = 0f;

        // This is the row for the next level. It is null when no such row exists.
        TBRevival tbRevival = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("CityCostSale", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCityCostSaleLevel + 1);

        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpCity, "UILabelPercent").text = lvValue.ToString("0.00");

        if (tbRevival != null)
        {
            // This is the gain to the next level in percentage points. Example: current 0.05 and
            // next 0.07 give 5.00 and a difference of 2.00. With no next row, the difference stays
            // 0.00.
            differValue = (tbRevival.Value * 100f) - lvValue;
        }

        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpCity, "UILabelDifference").text = differValue.ToString("0.00");
        // City and PR costs are captioned as a decrease; tap, tax and time result use
        // Name_Increase.
        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpCity, "UILabelEffect").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Decrease");
    }

    private void SetButtonPR()
    {
        // Same pattern as SetButtonCity, but with the "PrCostSale" table type and
        // RevivalPRCostSaleLevel. The effect caption is set before the numbers here, which does
        // not change the result.
        MUtil.AddNGUIButtonOnClickEvent(m_RivivalUpPR, SingletonMonoBehaviour<GameManager>.Instance.GameController, "RevivalUpPRLevel");
        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpPR, "UILabelCaption").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("RevivalUP_PR_Caption");
        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpPR, "UILabelDiscription").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("RevivalUP_PR_Discription");
        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpPR, "UILabelEffect").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Decrease");
        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpPR, "UILabelCurrentPoint").text = (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPRCostSaleLevel - 1).ToString("00");

        float lvValue = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("PrCostSale", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPRCostSaleLevel).Value * 100f;
        float differValue = 0f;

        TBRevival tbRevival = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("PrCostSale", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalPRCostSaleLevel + 1);

        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpPR, "UILabelPercent").text = lvValue.ToString("0.00");

        if (tbRevival != null)
        {
            differValue = (tbRevival.Value * 100f) - lvValue;
        }

        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpPR, "UILabelDifference").text = differValue.ToString("0.00");
    }

    private void SetButtonTap()
    {
        // Same pattern with the "TapBooster" table type and RevivalTapBoosterLevel, captioned as
        // an increase.
        MUtil.AddNGUIButtonOnClickEvent(m_RivivalUpTap, SingletonMonoBehaviour<GameManager>.Instance.GameController, "RevivalUpTapBoostLevel");
        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpTap, "UILabelCaption").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("RevivalUP_Tap_Caption");
        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpTap, "UILabelDiscription").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("RevivalUP_Tap_Discription");
        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpTap, "UILabelEffect").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Increase");
        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpTap, "UILabelCurrentPoint").text = (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTapBoosterLevel - 1).ToString("00");

        float lvValue = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("TapBooster", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTapBoosterLevel).Value * 100f;
        float differValue = 0f;

        TBRevival tbRevival = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("TapBooster", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTapBoosterLevel + 1);

        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpTap, "UILabelPercent").text = lvValue.ToString("0.00");

        if (tbRevival != null)
        {
            differValue = (tbRevival.Value * 100f) - lvValue;
        }

        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpTap, "UILabelDifference").text = differValue.ToString("0.00");
    }

    private void SetButtonTax()
    {
        // Same pattern with the "TaxBooster" table type and RevivalTaxBoosterLevel, captioned as
        // an increase.
        MUtil.AddNGUIButtonOnClickEvent(m_RivivalUpTax, SingletonMonoBehaviour<GameManager>.Instance.GameController, "RevivalUpTaxBoostLevel");
        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpTax, "UILabelCaption").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("RevivalUP_Tax_Caption");
        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpTax, "UILabelDiscription").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("RevivalUP_Tax_Discription");
        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpTax, "UILabelEffect").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Increase");
        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpTax, "UILabelCurrentPoint").text = (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTaxBoosterLevel - 1).ToString("00");


        float lvValue = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("TaxBooster", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTaxBoosterLevel).Value * 100f;
        float differValue = 0f;

        TBRevival tbRevival = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("TaxBooster", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTaxBoosterLevel + 1);

        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpTax, "UILabelPercent").text = lvValue.ToString("0.00");

        if (tbRevival != null)
        {
            differValue = (tbRevival.Value * 100f) - lvValue;
        }

        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpTax, "UILabelDifference").text = differValue.ToString("0.00");
    }

    private void SetButtonTimeResult()
    {
        // Same pattern with the "TimeResult" table type and RevivalTimeResultLevel, captioned as
        // an increase.
        MUtil.AddNGUIButtonOnClickEvent(m_RivivalUpTimeResult, SingletonMonoBehaviour<GameManager>.Instance.GameController, "RevivalUpTimeResultLevel");
        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpTimeResult, "UILabelCaption").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("RevivalUP_TimeResult_Caption");
        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpTimeResult, "UILabelDiscription").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("RevivalUP_TimeResult_Discription");
        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpTimeResult, "UILabelEffect").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Increase");
        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpTimeResult, "UILabelCurrentPoint").text = (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTimeResultLevel - 1).ToString("00");

        float lvValue = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("TimeResult", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTimeResultLevel).Value * 100f;
        float differValue = 0f;

        TBRevival tbRevival = SingletonMonoBehaviour<TableManager>.Instance.GetRevivalByType("TimeResult", SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalTimeResultLevel + 1);

        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpTimeResult, "UILabelPercent").text = lvValue.ToString("0.00");

        if (tbRevival != null)
        {
            differValue = (tbRevival.Value * 100f) - lvValue;
        }

        MUtil.FindChildCompoenet<UILabel>(m_RivivalUpTimeResult, "UILabelDifference").text = differValue.ToString("0.00");
    }

    public override void Start()
    {
        // Calls through to the base Start, unlike Awake, which is left empty.
        base.Start();
    }
}
