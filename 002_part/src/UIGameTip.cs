using UnityEngine;

/// <summary>
/// The game tip: a title and a text on how to play, with a close button. It opens by itself at
/// the first login, when taps and vehicle spawning wait for it; closing it gives them back.
/// </summary>
public class UIGameTip : UIMenu
{
    public Transform m_CloseButton;

    public UILabel m_UILabelTitle;
    public UILabel m_UILabelText;

    public override void Awake() {}

    public override void Init()
    {
        base.Init();

        MUtil.AddNGUIButtonOnClickEvent(m_CloseButton, SingletonMonoBehaviour<GameManager>.Instance.UIManager, "CloseGameTip");

        m_UILabelTitle.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("GameTip_Title");
        m_UILabelText.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("GameTip_Text");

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
            base.gameObject.SetActive(false);

            // The first-login tip stopped taps and vehicle spawning (GameController.Start).
            GameController gameController = SingletonMonoBehaviour<GameManager>.Instance.GameController;
            if (gameController != null && gameController.m_OnFirstGameTip)
            {
                gameController.m_OnFirstGameTip = false;
                SingletonMonoBehaviour<GameManager>.Instance.VehicleManager.m_isSpawn = true;
            }
        }
    }
}
