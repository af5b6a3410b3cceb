using UnityEngine;

/// <summary>
/// The text message box: a title, a text and a sub-title/sub-text pair, with the secretary NPC
/// beside it playing an animation. OK closes the box and then runs the caller's OK event; the
/// cancel button, shown only for a question, closes it and then runs the caller's cancel event.
/// </summary>
public class UITextMessage : UIMenu
{
    public UILabel m_UILabelTitle;
    public UILabel m_UILabelText;
    public UILabel m_UILabelSubTitle;
    public UILabel m_UILabelSubText;

    public Transform m_NPCPos;
    public Transform m_OKButton;
    public Transform m_CancelButton;

    private EventDelegate m_OkEvent;
    private EventDelegate m_CancelEvent;
    private EventDelegate m_CloseEvent;

    public override void Awake() {}

    public override void Init()
    {
        base.Init();

        MUtil.AddNGUIButtonOnClickEvent(m_OKButton, this, "OnClickOK");
        MUtil.AddNGUIButtonOnClickEvent(m_CancelButton, this, "OnClickCancel");

        // UIManager.CloseTextMessage is private: it puts the NPC back and then calls CloseMessage.
        m_CloseEvent = new EventDelegate(SingletonMonoBehaviour<GameManager>.Instance.UIManager, "CloseTextMessage");

        base.gameObject.SetActive(false);
    }

    public void PopMessage(string text, string title, string subText, string subTitle, string anim, EventDelegate okEvent, bool select, EventDelegate cancelEvent)
    {
        m_OkEvent = okEvent;
        m_CancelEvent = cancelEvent;

        base.gameObject.SetActive(true);

        m_UILabelTitle.text = title;
        SetLabel(m_UILabelText, text);
        SetLabel(m_UILabelSubTitle, subTitle);
        SetLabel(m_UILabelSubText, subText);

        m_OKButton.gameObject.SetActive(true);
        m_CancelButton.gameObject.SetActive(select);

        UIManager uiManager = SingletonMonoBehaviour<GameManager>.Instance.UIManager;
        if (uiManager.m_NPC != null)
        {
            uiManager.m_NPC.parent = m_NPCPos;
            uiManager.m_NPC.localScale = Vector3.one;
            uiManager.m_NPC.localPosition = Vector3.zero;
            uiManager.m_NPC.localRotation = Quaternion.identity;
            uiManager.m_NPC.gameObject.SetActive(true);

            if (uiManager.m_NPCAnim != null && !string.IsNullOrEmpty(anim))
            {
                uiManager.m_NPCAnim.Play(anim);
            }
        }
    }

    private void SetLabel(UILabel label, string text)
    {
        label.text = text;
        label.gameObject.SetActive(!string.IsNullOrEmpty(text));
    }

    // Closes first, then runs the OK event: many OK events pop a message of their own (a shortage,
    // a purchase result, the next mission reward, the review reward), and that new message must
    // not be closed by this one's close.
    private void OnClickOK()
    {
        EventDelegate okEvent = m_OkEvent;

        m_CloseEvent.Execute();

        if (okEvent != null)
        {
            okEvent.Execute();
        }
    }

    // Closes first, then runs the cancel event when given: most callers pass CloseTextMessage
    // itself (closing twice does no harm), but UIOption's NoChangeRanguage only resets the list
    // and would leave the question open.
    private void OnClickCancel()
    {
        EventDelegate cancelEvent = m_CancelEvent;

        m_CloseEvent.Execute();

        if (cancelEvent != null)
        {
            cancelEvent.Execute();
        }
    }

    public void CloseMessage()
    {
        m_OkEvent = null;
        m_CancelEvent = null;

        base.gameObject.SetActive(false);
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
            base.gameObject.SetActive(true);
        }
        else
        {
            CloseMessage();
        }
    }
}
