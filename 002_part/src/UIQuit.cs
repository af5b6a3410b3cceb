/*
 * Quit-confirmation panel. OK calls GameController.OnApplicationQuit and close calls
 * UIManager.CloseQuit. Two link buttons each open a store page and send an analytics event. Init
 * binds these buttons and hides the panel, and Popup(false) hides it again.
 */
using UnityEngine;

public class UIQuit : UIMenu
{
    public Transform m_CloseButton;
    public Transform m_OKButton;
    
    public UILabel m_UILabelQuit;               //타이틀
    public UILabel m_UILabelPrepare;

    public Transform m_LinkButton01;
    public Transform m_LinkButton02;

    public override void Init()
    {
        MUtil.AddNGUIButtonOnClickEvent(m_OKButton, SingletonMonoBehaviour<GameManager>.Instance.GameController, "OnApplicationQuit");
        MUtil.AddNGUIButtonOnClickEvent(m_CloseButton, SingletonMonoBehaviour<GameManager>.Instance.UIManager, "CloseQuit");

        MUtil.AddNGUIButtonOnClickEvent(m_LinkButton01, this, "LinkUrl01", null, null, true);
        MUtil.AddNGUIButtonOnClickEvent(m_LinkButton02, this, "LinkUrl02", null, null, true);

        m_UILabelQuit.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_Exit");

        // This is fixed text, not looked up from the caption table like the quit message.
        m_UILabelPrepare.text = "Prepare";

        this.gameObject.SetActive(false);
    }

    public void LinkUrl01()
    {
        Application.OpenURL("market://details?id=com.example.minibingo");
        SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("종료창링크체크", "미니빙고");
    }

    public void LinkUrl02()
    {
        Application.OpenURL("market://details?id=com.example.scissors");
        SingletonMonoBehaviour<AnalyticsManager>.Instance.SendEvent("종료창링크체크", "가위바위보");
    }

    /// <summary>
    /// These are empty overrides of Awake, Start and Update with no base calls, so the base class
    /// versions do not run for this panel.
    /// </summary>
    public override void Awake()
    {
        
    }

    public override void Start()
    {

    }

    public override void Update()
    {
    }

    public override void Popup(bool on)
    {
        if (on == true)
        {

        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }
}
