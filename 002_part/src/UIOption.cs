/*
 * Runs the options panel: an effect volume slider with on/off icons, a language picker, cloud save
 * and load buttons, a coupon input and the app version. Init reads the current volume and
 * language, orders the language list so the current language comes first, wires every control and
 * then hides the panel. Picking another language opens a confirmation message. Agreeing stores the
 * new language code, saves and restarts the game, while cancelling restores the previous
 * selection. Popup(true) starts a download of the coupon table when it has not been loaded and the
 * network is reachable.
 */
using UnityEngine;

public class UIOption : UIMenu 
{
	public UISlider m_UISliderVolue;
	public UILabel m_UILabelCoupon;
	public UILabel m_UILabelOption;
	public UILabel m_UILabelVolume;

	public Transform m_CloseButton;
	public Transform m_UIButtonCloudSave;
	public Transform m_UIButtonCloudLoad;
	public Transform m_UIButtonInputCoupon;
	public GameObject m_UISoundOn;
	public GameObject m_UISoundOff;
	public UIPopupList m_LanguageList;
	/// <summary>
	/// Display names in their default order, which is kept when the language is KR; Init swaps
	/// entries so that the current language sits at index 0.
	/// </summary>
	private string[] m_LanguageNames = new string[]{"한국어","English","简体中文","繁體中文","日本語","bahasa Indonesia","ไทย","tiếng Việt"};
	private GameObject m_Go = null;
	/// <summary>
	/// The display name selected when Init ran; it is used to ignore changes back to that language
	/// and to restore the selection on cancel.
	/// </summary>
	private string m_CurrentLanguage;
	
	public GameObject m_Coupon= null;
	
	public override void Init ()
	{
		base.Init();
		
		m_Go = this.gameObject;
		
		MUtil.AddNGUIButtonOnClickEvent(m_CloseButton, SingletonMonoBehaviour<GameManager>.Instance.UIManager, "CloseOption", null, null);		

		// The slider starts at the effect volume, and the icons follow it: any value above 0 shows
		// the sound-on icon, and 0 shows the sound-off icon.
		if(m_UISliderVolue)
		{
			m_UISliderVolue.sliderValue = SingletonMonoBehaviour<SoundManager>.Instance.GetEffectVolume();		
			if(m_UISliderVolue.sliderValue > 0)
			{
				m_UISoundOff.SetActive(false);
				m_UISoundOn.SetActive(true);
			}
			else 
			{
				m_UISoundOn.SetActive(false);
				m_UISoundOff.SetActive(true);
			}

			// The delegate's first parameter is bound to the slider's value property, so
			// OnValueChanged receives the new float each time the slider changes.
			EventDelegate onVolumeChange = new EventDelegate(this, "OnValueChanged");
			onVolumeChange.parameters[0] = new EventDelegate.Parameter(m_UISliderVolue, "value");
			EventDelegate.Add(m_UISliderVolue.onChange, onVolumeChange);
		}	
		
		// Each branch swaps the current language with Korean. For JP, index 0 becomes 日本語 and
		// index 4 becomes 한국어, so the list reads 日本語, English, 简体中文, 繁體中文, 한국어 and then the rest.
		// KR or an unlisted code keeps the default order.
		if(SingletonMonoBehaviour<TableManager>.Instance.Language == "US") 
		{
			m_LanguageNames[0] = "English";
			m_LanguageNames[1] = "한국어";
		}
		else if(SingletonMonoBehaviour<TableManager>.Instance.Language == "CN") 
		{
			m_LanguageNames[0] = "简体中文";
			m_LanguageNames[2] = "한국어";
		}
		else if(SingletonMonoBehaviour<TableManager>.Instance.Language == "TW") 
		{
			m_LanguageNames[0] = "繁體中文";
			m_LanguageNames[3] = "한국어";
		}
		else if(SingletonMonoBehaviour<TableManager>.Instance.Language == "JP") 
		{
			m_LanguageNames[0] = "日本語";
			m_LanguageNames[4] = "한국어";
		}
		else if(SingletonMonoBehaviour<TableManager>.Instance.Language == "ID") 
		{
			m_LanguageNames[0] = "bahasa Indonesia";
			m_LanguageNames[5] = "한국어";
		}
		else if(SingletonMonoBehaviour<TableManager>.Instance.Language == "TR") 
		{
			m_LanguageNames[0] = "ไทย";
			m_LanguageNames[6] = "한국어";
		}
		else if(SingletonMonoBehaviour<TableManager>.Instance.Language == "VN") 
		{
			m_LanguageNames[0] = "tiếng Việt";
			m_LanguageNames[7] = "한국어";
		}
		
		
		m_LanguageList.Clear();
		for(int i=0; i<m_LanguageNames.Length; i++)
		{
			m_LanguageList.AddItem(m_LanguageNames[i]);
		}
		
		// The selection is set before ChangeRanguage is added to onChange, so this initial Set
		// cannot open the confirmation message.
		m_LanguageList.Set(m_LanguageNames[0], true);
		
		m_CurrentLanguage = m_LanguageNames[0];
		EventDelegate onLanguageChange = new EventDelegate(this, "ChangeRanguage");
		EventDelegate.Add(m_LanguageList.onChange, onLanguageChange);
		
		MUtil.FindChildCompoenet<UILabel>(m_LanguageList.transform, "UILabelButtonName").text = 
			SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_LanguageChange");
		
		// Cloud Save / Load
		MUtil.AddNGUIButtonOnClickEvent(m_UIButtonCloudSave, SingletonMonoBehaviour<GameManager>.Instance.GameController, "SaveCloud", null, null);
		MUtil.AddNGUIButtonOnClickEvent(m_UIButtonCloudLoad, SingletonMonoBehaviour<GameManager>.Instance.GameController, "LoadCloud", null, null);			
		MUtil.FindChildCompoenet<UILabel>(m_UIButtonCloudSave, "UILabelButtonName").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Save");
		MUtil.FindChildCompoenet<UILabel>(m_UIButtonCloudLoad, "UILabelButtonName").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Load");
		
		// Version
		MUtil.FindChildCompoenet<UILabel>(transform, "UILabelVersionCode").text = "Version."+Application.version;		
		
		// Coupon
		MUtil.AddNGUIButtonOnClickEvent(m_UIButtonInputCoupon, this, "InputCoupon", null, null);
		MUtil.FindChildCompoenet<UILabel>(m_UIButtonInputCoupon, "UILabelButtonName").text =
			SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_InputCoupon");
		
		// Text
		m_UILabelOption.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Option_English");
		m_UILabelVolume.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Volume_Englsih");
		
		// Hides the panel once all wiring is done.
		m_Go.SetActive(false);
	}
	
	/// <summary>
	/// Runs on every change of the language list; a value equal to m_CurrentLanguage does nothing,
	/// so restoring the selection in NoChangeRanguage does not reopen the message.
	/// </summary>
	void ChangeRanguage()
	{
		if(m_CurrentLanguage != m_LanguageList.value)
		{
			// The agree delegate carries the chosen display name as its string argument, so
			// SetChangeRanguage receives it when the player confirms.
			EventDelegate agree = new EventDelegate(this, "SetChangeRanguage");
			EventDelegate.Parameter param = new EventDelegate.Parameter();
			param.value = m_LanguageList.value;
			param.expectedType = typeof(string);
			agree.parameters[0] = param;
			
			// The display name is mapped to its code only to fetch the confirmation caption for
			// that code; a name outside the list leaves the code empty.
			string languageCode = "";
			if(m_LanguageList.value == "한국어")
				languageCode = "KR";
			else if(m_LanguageList.value == "English") 
				languageCode = "US";
			else if(m_LanguageList.value == "日本語")
				languageCode = "JP";
			else if(m_LanguageList.value == "简体中文")
				languageCode = "CN";
			else if(m_LanguageList.value == "繁體中文")
				languageCode = "TW";
			else if(m_LanguageList.value == "bahasa Indonesia")
				languageCode = "ID";
			else if(m_LanguageList.value == "ไทย")
				languageCode = "TR";
			else if(m_LanguageList.value == "tiếng Việt")
				languageCode = "VN";		
			
			EventDelegate cancel = new EventDelegate(this, "NoChangeRanguage");
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.PopTextMessage(
				string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Msg_ChangeLanguage", languageCode), m_LanguageList.value), 
				SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_LanguageChange"),
				"", "", "", agree, true, cancel);
		}
	}
	
	/// <summary>
	/// Maps the display name back to its code and sets TableManager.Language; an unknown name
	/// leaves the language unchanged, but the game is still saved and restarted.
	/// </summary>
	void SetChangeRanguage(string language)
	{
		if(language == "한국어")
			SingletonMonoBehaviour<TableManager>.Instance.Language = "KR";
		else if(language == "English") 
			SingletonMonoBehaviour<TableManager>.Instance.Language = "US";
		else if(language == "日本語")
			SingletonMonoBehaviour<TableManager>.Instance.Language = "JP";
		else if(language == "简体中文")
			SingletonMonoBehaviour<TableManager>.Instance.Language = "CN";
		else if(language == "繁體中文")
			SingletonMonoBehaviour<TableManager>.Instance.Language = "TW";
		else if(language == "bahasa Indonesia")
			SingletonMonoBehaviour<TableManager>.Instance.Language = "ID";
		else if(language == "ไทย")
			SingletonMonoBehaviour<TableManager>.Instance.Language = "TR";
		else if(language == "tiếng Việt")
			SingletonMonoBehaviour<TableManager>.Instance.Language = "VN";		
		
		// Save
		SingletonMonoBehaviour<GameManager>.Instance.GameController.SaveImmediate();
		
		// Restart
		SingletonMonoBehaviour<GameManager>.Instance.GameController.RestartGame(false);
	}
	
	/// <summary>
	/// Cancelling reselects the language that was current when Init ran.
	/// </summary>
	void NoChangeRanguage()
	{
		m_LanguageList.Set(m_CurrentLanguage, true);
	}
	
	void InputCoupon()
	{
		// Passes the coupon label's current text to GameController.InputCoupon.
		SingletonMonoBehaviour<GameManager>.Instance.GameController.InputCoupon(m_UILabelCoupon.text);
	}
	
	void Start () 
	{}
	
	/// <summary>
	/// Receives the slider value, sets all volumes to it and switches the icons by the same rule as
	/// Init, so 0 shows the sound-off icon.
	/// </summary>
	public void OnValueChanged (float value) 
	{
		SingletonMonoBehaviour<SoundManager>.Instance.SetVolumeAll(value);
		if(value > 0)
		{
			m_UISoundOff.SetActive(false);
			m_UISoundOn.SetActive(true);
		}
		else 
		{
			m_UISoundOn.SetActive(false);
			m_UISoundOff.SetActive(true);
		}
	}
	
	/// <summary>
	/// Opening does not activate the panel here, while closing deactivates it. On open, the coupon
	/// table is requested from CouponURL only while LoadCouponTable is false and the device reports
	/// some network reachability.
	/// </summary>
	public override void Popup (bool on)
	{
		base.Popup(on);		
		
		if(on)
		{
			// Load Coupon Table
			if(!SingletonMonoBehaviour<GameManager>.Instance.LoadCouponTable)
			{
				if(Application.internetReachability != NetworkReachability.NotReachable)
				{
					// Google Docs 테이블 건들지 말 것		
					GoSheets.GetGoogleDocText(SingletonMonoBehaviour<GameManager>.Instance.CouponURL, "Coupon");
				}
			}
		}
		else this.gameObject.SetActive(on);
	}
		
	void Update () {}
}
