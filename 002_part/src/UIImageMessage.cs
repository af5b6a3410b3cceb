/*
 * Shows a full-screen result message with an image, a title, a description and the player's last
 * city stats, and keeps its close button hidden until a delay has passed. Init wires the close
 * button to the UI manager's CloseImageMessage handler and leaves the panel inactive. PopMessage
 * then fills the labels from the caption table and game state, moves the shared NPC model into
 * this panel, and starts the CloseButtonOn coroutine, which re-enables the close button 3.5
 * seconds later. UpdateMayorBank refreshes three mayor bank counters from the city level, and
 * CloseMessage hides the Twitter group and deletes the saved screenshot file.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIImageMessage : UIMenu 
{		
	public UILabel m_UILabelTitle;
	public UILabel m_UILabelAnimText;
	public UILabel m_UILabelRevival;
	public UILabel m_UILabelRevivalCount;
	public UILabel m_UILabelCityLevel;
	public UILabel m_UILabelCityLevelCount;		
	public UILabel m_UILabelPopulation;
	public UILabel m_UILabelPopulationCount;		

	public UITexture m_UITextureMainImage;
	public Transform m_NPCPos;
	public Transform m_CloseButton;

	public UILabel m_UILabelDiscription;
	public UILabel m_UILabelDiscriptionDefault;
	public UILabel m_UILabelMaintainPoint;

	public GameObject m_UIButtonTwitter;
	public GameObject m_TwitterButtonParent;	

	// Post Twitter?
	bool m_PostTwitter = false;

	#region Mayor
	/// <summary>
	/// Groups the icon and count label of each of the three mayor bank items so they can be
	/// assigned as one block in the inspector.
	/// </summary>
	[Serializable]
	public class MayorBank
	{
		public UISprite ArdorIcon;
		public UILabel ArdorText;
		
		public UISprite AutoIcon;
		public UILabel AutoText;
		
		public UISprite FestivalIcon;
		public UILabel FestivalText;
	}
	public MayorBank MayerBank;
	#endregion		

	public override void Awake()
	{
	}

	//===========================================================================
	// Initialize
	//===========================================================================
	public override void Init()
	{
		//============================================
		// Post Twitter
		//============================================
		m_PostTwitter = false;			

		//============================================
		// Event
		//============================================	
		MUtil.AddNGUIButtonOnClickEvent(m_CloseButton, SingletonMonoBehaviour<GameManager>.Instance.UIManager, "CloseImageMessage", null, null);	
		
		// The Twitter share group starts hidden here, and CloseMessage hides it again.
		m_TwitterButtonParent.SetActive(false);

		// The panel is left inactive once its button is wired.
		this.gameObject.SetActive(false);

		if(this.gameObject.activeSelf)
		   m_CloseButton.gameObject.SetActive(false);
	}

	public override void Update()
	{
		base.Update();	
	}

	/// <summary>
	/// Reads the current city level and shows how many of each mayor bank item it gives, as
	/// computed by the Global helpers.
	/// </summary>
	public void UpdateMayorBank(bool effect = false)
	{
		long cityLv = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel;
		
		long ardor = Global.GetMayorBankArdorCount(cityLv);
		long auto = Global.GetMayorBankAutoCount(cityLv);
		long festival = Global.GetMayorBankFestivalCount(cityLv);
		MayerBank.ArdorText.text = ardor.ToString();
		MayerBank.AutoText.text = auto.ToString();
		MayerBank.FestivalText.text = festival.ToString();
	
	}

	/// <summary>
	/// caption, discription and title are caption-table keys, while image is a texture name under
	/// the Prefabs_Texture resource folder; if no texture has that name, the as cast leaves
	/// mainTexture null.
	/// </summary>
	public void PopMessage(string caption, string discription, string image, string title)
	{
		// Hides the close button so the message cannot be dismissed before CloseButtonOn shows it
		// again; this only happens when the panel is already active.
		if(this.gameObject.activeSelf)
		   m_CloseButton.gameObject.SetActive(false);

		// When the shared NPC exists, it is reparented under m_NPCPos and its local transform is
		// reset so it sits exactly on that anchor at unit scale, and then its Cry animation
		// trigger is set.
		if(SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_NPC != null)
		{
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_NPC.gameObject.SetActive(true);
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_NPC.parent = m_NPCPos;
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_NPC.localScale = Vector3.one;
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_NPC.localPosition = Vector3.zero;
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_NPC.localRotation = Quaternion.identity;
			SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_NPCAnim.SetTrigger("Cry");
		}

		m_UITextureMainImage.mainTexture = Resources.Load(DirectoryPath.Prefabs_Texture+"/"+image, typeof(Texture)) as Texture;
		m_UILabelTitle.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption(title);
		m_UILabelRevival.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_ChallengeCount");
		// Shows RevivalCount minus one; for example, a RevivalCount of 3 displays 2.
		m_UILabelRevivalCount.text = (SingletonMonoBehaviour<GameManager>.Instance.UserInfo.RevivalCount-1).ToString();
		m_UILabelCityLevel.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_CityLevel");
		m_UILabelCityLevelCount.text = SingletonMonoBehaviour<GameManager>.Instance.LastLevel.ToString();
		m_UILabelPopulation.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Population");
		m_UILabelPopulationCount.text = SingletonMonoBehaviour<GameManager>.Instance.LastPopulation.ToString();
		m_UILabelAnimText.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption(caption);
		m_UILabelMaintainPoint.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("KeepPoint");

		// The key CityFail_D_01 is already shown by the default description label below, so the
		// extra label is hidden rather than showing the same text twice; any other key turns that
		// label on with its caption.
		if(discription.Equals("CityFail_D_01"))
		{
			if(m_UILabelDiscription.gameObject.activeSelf)
				m_UILabelDiscription.gameObject.SetActive(false);
		}
		else
		{
			m_UILabelDiscription.gameObject.SetActive(true);
			m_UILabelDiscription.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption(discription);
		}
		m_UILabelDiscriptionDefault.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("CityFail_D_01");

		// Unity does not run coroutines on inactive objects, so this GameObject must be active
		// when the coroutine starts.
		StartCoroutine("CloseButtonOn");
	}

	/// <summary>
	/// Waits 3.5 seconds of scaled game time, so a time scale of zero holds it back, and then shows
	/// the close button that PopMessage hid.
	/// </summary>
	IEnumerator CloseButtonOn()
	{
		yield return new WaitForSeconds(3.5f);
		m_CloseButton.gameObject.SetActive(true);
	}

	#region SNS
	// Hide Twitter Button
	void HideTwitterButton()
	{
		if(m_TwitterButtonParent.activeSelf)
			m_TwitterButtonParent.SetActive(false);
	}

	/// <summary>
	/// Hides the Twitter group and removes the file named by GameManager's ScreenShotFileName under
	/// the persistent data path; when that file does not exist, nothing is deleted.
	/// </summary>
	public void CloseMessage()
	{
		m_TwitterButtonParent.SetActive(false);

		if(System.IO.File.Exists(Application.persistentDataPath+"/"+SingletonMonoBehaviour<GameManager>.Instance.ScreenShotFileName))
		{
			System.IO.File.Delete(Application.persistentDataPath+"/"+SingletonMonoBehaviour<GameManager>.Instance.ScreenShotFileName);
		}
	}
	#endregion	
	
	//===========================================================================
	//===========================================================================
	public override void Start()
	{		
		base.Start();
	}
}
