using UnityEngine;

/// <summary>
/// The investment screen: one row each for the city level, the PR level, the tap and tax boosters
/// and the stock (time result) level, showing the level, the row's caption, the next level-up's
/// cost (less the revival discount for city and PR), the row's value, and Max at the top level;
/// a row's button asks GameController for that level-up, which pops this screen again to refresh
/// it. It holds the revival-points panel, shown with it.
/// </summary>
public class UIUpgrade : UIMenu
{
    public Transform m_CloseButton;

    public UILabel m_UILabelTitle;

    public Transform m_UpgradeCity;
    public Transform m_UpgradePR;
    public Transform m_UpgradeTap;
    public Transform m_UpgradeTax;
    public Transform m_UpgradeTimeResult;

    public UIResurrection m_UIResurrection;

    private GameObject m_Go;

    public override void Awake() {}

    public override void Init()
    {
        base.Init();

        m_Go = base.gameObject;

        GameController gameController = SingletonMonoBehaviour<GameManager>.Instance.GameController;

        MUtil.AddNGUIButtonOnClickEvent(m_UpgradeCity, gameController, "TryCityLevelUp");
        MUtil.AddNGUIButtonOnClickEvent(m_UpgradePR, gameController, "TryPRLevelUp");
        MUtil.AddNGUIButtonOnClickEvent(m_UpgradeTap, gameController, "TryTapBoostLevelUp");
        MUtil.AddNGUIButtonOnClickEvent(m_UpgradeTax, gameController, "TryTaxBoostLevelUp");
        MUtil.AddNGUIButtonOnClickEvent(m_UpgradeTimeResult, gameController, "TryTimeEventLevelUp");

        MUtil.AddNGUIButtonOnClickEvent(m_CloseButton, SingletonMonoBehaviour<GameManager>.Instance.UIManager, "ClosePop", typeof(bool), true);

        m_UILabelTitle.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Investment");

        m_UIResurrection.Init();

        m_Go.SetActive(false);
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Popup(bool on)
    {
        base.Popup(on);

        if (on == true)
        {
            m_Go.SetActive(true);

            SetRowCity();
            SetRowPR();
            SetRowTap();
            SetRowTax();
            SetRowTimeResult();
            SingletonMonoBehaviour<GameManager>.Instance.UIManager.UpdateMayorBank(true);

            m_UIResurrection.gameObject.SetActive(true);
            m_UIResurrection.Popup(true);

            // The revival-point upgrades change the points and the city/PR discounts but do not
            // refresh any screen: refresh after them (added after the panel's own handlers).
            AddRefresh(m_UIResurrection.m_RivivalUpCity);
            AddRefresh(m_UIResurrection.m_RivivalUpPR);
            AddRefresh(m_UIResurrection.m_RivivalUpTap);
            AddRefresh(m_UIResurrection.m_RivivalUpTax);
            AddRefresh(m_UIResurrection.m_RivivalUpTimeResult);
        }
        else
        {
            m_UIResurrection.Popup(false);
            m_Go.SetActive(false);
        }
    }

    private void AddRefresh(Transform button)
    {
        MUtil.AddNGUIButtonOnClickEvent(button, this, "RefreshAfterRevivalUp", null, null, false);
    }

    private void RefreshAfterRevivalUp()
    {
        if (m_Go.activeSelf)
        {
            Popup(true);
        }
    }

    private void SetRowCity()
    {
        UserInfo userInfo = SingletonMonoBehaviour<GameManager>.Instance.UserInfo;
        TBCityLevel tb = SingletonMonoBehaviour<TableManager>.Instance.GetCityLevel(userInfo.CityLevel);
        if (tb == null) return;

        bool max = SingletonMonoBehaviour<TableManager>.Instance.GetCityLevel(userInfo.CityLevel + 1, true) == null;
        long cost = tb.Cost - SingletonMonoBehaviour<GameManager>.Instance.GetCityUpDiscount(tb.Cost);

        // Value: the population (EXP) the next city level needs.
        SetRow(m_UpgradeCity, userInfo.CityLevel, tb.Caption, cost, max, tb.Exp.ToString());
    }

    private void SetRowPR()
    {
        UserInfo userInfo = SingletonMonoBehaviour<GameManager>.Instance.UserInfo;
        TBPRLevel tb = SingletonMonoBehaviour<TableManager>.Instance.GetPRLevel(userInfo.PRLevel);
        if (tb == null) return;

        bool max = SingletonMonoBehaviour<TableManager>.Instance.GetPRLevel(userInfo.PRLevel + 1, true) == null;
        long cost = tb.Cost - SingletonMonoBehaviour<GameManager>.Instance.GetPRUpDiscount(tb.Cost);

        // Value: the city level the next PR level needs.
        SetRow(m_UpgradePR, userInfo.PRLevel, tb.Caption, cost, max, tb.CityLevel.ToString());
    }

    private void SetRowTap()
    {
        UserInfo userInfo = SingletonMonoBehaviour<GameManager>.Instance.UserInfo;
        TBTapBoosterLevel tb = SingletonMonoBehaviour<TableManager>.Instance.GetTapBoosterLevel(userInfo.TapBoosLevel);
        if (tb == null) return;

        bool max = SingletonMonoBehaviour<TableManager>.Instance.GetTapBoosterLevel(userInfo.TapBoosLevel + 1, true) == null;

        // Value: the tap booster now, in percent.
        SetRow(m_UpgradeTap, userInfo.TapBoosLevel, tb.Caption, tb.Cost, max, (tb.Booster * 100f).ToString("0.00"));
    }

    private void SetRowTax()
    {
        UserInfo userInfo = SingletonMonoBehaviour<GameManager>.Instance.UserInfo;
        TBTaxBoosterLevel tb = SingletonMonoBehaviour<TableManager>.Instance.GetTaxBoosterLevel(userInfo.TaxBoosLevel);
        if (tb == null) return;

        bool max = SingletonMonoBehaviour<TableManager>.Instance.GetTaxBoosterLevel(userInfo.TaxBoosLevel + 1, true) == null;

        // Value: the tax booster now, in percent.
        SetRow(m_UpgradeTax, userInfo.TaxBoosLevel, tb.Caption, tb.Cost, max, (tb.Booster * 100f).ToString("0.00"));
    }

    private void SetRowTimeResult()
    {
        UserInfo userInfo = SingletonMonoBehaviour<GameManager>.Instance.UserInfo;
        TBTimeResult tb = SingletonMonoBehaviour<TableManager>.Instance.GetTimeResult(userInfo.TimeResultLevel);
        if (tb == null) return;

        bool max = SingletonMonoBehaviour<TableManager>.Instance.GetTimeResult(userInfo.TimeResultLevel + 1, true) == null;

        // Value: the stock event's return now.
        SetRow(m_UpgradeTimeResult, userInfo.TimeResultLevel, tb.Caption, tb.Cost, max, tb.Result.ToString());
    }

    // The button stays enabled at the top level: GameController answers it with Msg_UPe_Level_Max.
    private void SetRow(Transform row, int level, string caption, long cost, bool max, string value)
    {
        MUtil.FindChildCompoenet<UILabel>(row, "UILabelLevel").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Level_English") + " " + level.ToString();
        MUtil.FindChildCompoenet<UILabel>(row, "UILabelName").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption(caption);
        MUtil.FindChildCompoenet<UILabel>(row, "UILabelValue").text = value;
        MUtil.FindChildCompoenet<UILabel>(row, "UILabelCost").text = max ? SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Max") : cost.ToString();
    }
}
