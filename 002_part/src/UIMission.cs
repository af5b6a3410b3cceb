/*
 * Shows the daily missions. When no missions exist, or the stored day differs from today, it picks
 * one mission per table category and stores it in UserInfo with parallel completion and progress
 * lists, then spawns one mission button per entry under a grid. Init does this setup and wires the
 * close button. Popup(true) then fills every spawned button from the mission table and the stored
 * lists and updates the success and total counters. The three UserInfo lists and
 * m_MissionPrefabList are read by the same index, so they must keep equal lengths.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMission : UIMenu 
{	
	public UIButton 							m_CloseButton;
	public UILabel 								m_UILabelTitle;
	public UILabel 								m_UILabelSucessCount;
	public UILabel 								m_UILabelTargetCount;
	public UIGrid 								m_MissionGrid;
	/// <summary>
	/// Holds one spawned mission button per entry of UserInfo.MissionList, in the same order.
	/// </summary>
	private List<Transform>						m_MissionPrefabList = new List<Transform>();
				
	public override void Awake()
	{}
	
	public override void Start()
	{}

	//===========================================================================
	// Initialize
	//===========================================================================	
	public override void Init ()
	{
		m_UILabelTitle.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("UiMission_01");
		
		SetMissionList();
		
		MUtil.AddNGUIButtonOnClickEvent(m_CloseButton, SingletonMonoBehaviour<GameManager>.Instance.UIManager, "CloseMission", null, null);	
		
		this.gameObject.SetActive (false);
	}
	
	private void SetMissionList()
	{	
		// 첫 시작이거나.. 아니면 날짜가 변경되었을 경우.. Mission Reset
		if(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionList.Count == 0 ||
			SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionGivenDay != UnbiasedTime.Instance.Now().Date )
		{
			//========================================
			// Category
			//========================================
			int category = 0;
			// The highest Category in the mission table sets how many missions are picked. For
			// example, categories 1, 2, 3 and 3 give 3, so one mission each is drawn for
			// categories 1 to 3. An empty table leaves 0 and therefore an empty mission list.
			List<TBMission> tbList = SingletonMonoBehaviour<TableManager>.Instance.GetMissionList();					
			for(int i=0; i<tbList.Count; i++)
			{
				if(tbList[i].Category > category)
					category = tbList[i].Category;				
			}
			
			//========================================
			// List
			//========================================
			SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionList = MissionSet(category);
			
			//========================================
			// Complete List
			//========================================
			SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionCompleteList = new List<bool>();
			SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionEffectList = new List<long>();
			// Every new mission starts incomplete, with one false per mission so that the flags
			// line up with MissionList by index.
			for(int i=0; i<SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionList.Count; i++)
			{
				SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionCompleteList.Add(false);
			}
			
			List<int> list = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionList;
			// Stores a starting value per mission: the city level at the time of assignment for
			// CityLv missions, and 0 for every other effect type.
			for(int i=0; i<list.Count; i++)
			{
				TBMission tb = SingletonMonoBehaviour<TableManager>.Instance.GetMission(list[i]);
				if(tb.Effect.Equals("CityLv"))
				{
					SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionEffectList.Add(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CityLevel);
				}
				else
				{
					SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionEffectList.Add(0);
				}
			}	
			
			// Set Mission Day & 일일 미션 달성 체크 시작			
			SingletonMonoBehaviour<GameManager>.Instance.GameController.m_PopDailyMission = true;			
			// Setting m_PopDailyMission and stamping today's date from UnbiasedTime keeps the
			// reset above from running again until the date changes.
			SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionGivenDay = UnbiasedTime.Instance.Now().Date;
		}	
		
		// The button list is rebuilt each time this runs: one UIButtonMission is spawned under the
		// grid per mission, at unit scale and zero local position.
		m_MissionPrefabList = new List<Transform>();		
		for(int i=0; i<SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionList.Count; i++)
		{
			Transform go = SingletonMonoBehaviour<SpawnManager>.Instance.Spawn("UI", "UIButtonMission", DirectoryPath.Prefabs_UI, m_MissionGrid.transform);
			go.localScale = Vector3.one;
			go.localPosition = Vector3.zero;
			m_MissionPrefabList.Add(go);
		}
	}
	
	/// <summary>
	/// Returns the Idx of the mission that GetMissionForCategory gives for each category from 1 to
	/// count, in category order; a count of 0 returns an empty list.
	/// </summary>
	private List<int> MissionSet(int count)
	{
		List<int> list = new List<int>();
		for(int i=1; i<=count; i++)
		{
			list.Add(SingletonMonoBehaviour<TableManager>.Instance.GetMissionForCategory(i).Idx);
		}
		return list;
	}
	
	/// <summary>
	/// On true, it only refreshes the grid contents; on false, it deactivates the panel.
	/// </summary>
	public override void Popup(bool on)
	{
		if(on)
		{
			SetMissionGrid();
		}
		else
		{
			this.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Fills each spawned button from the mission at the same index and counts the completed ones;
	/// Init must have run first so that m_MissionPrefabList has a button for every mission.
	/// </summary>
	private void SetMissionGrid()
	{
		List<int> list = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionList;
		int total_count = 0, sucess_count = 0;
		for(int i=0; i<list.Count; i++)
		{
			total_count ++;
			TBMission tb = SingletonMonoBehaviour<TableManager>.Instance.GetMission(list[i]);			
			
			MUtil.FindChildCompoenet<UILabel>(m_MissionPrefabList[i], "UILabelTitle").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption(tb.Discription);
			// TargetCaption is a format string whose placeholder receives EffetValue.
			MUtil.FindChildCompoenet<UILabel>(m_MissionPrefabList[i], "UILabelEffect").text = string.Format(SingletonMonoBehaviour<TableManager>.Instance.GetCaption(tb.TargetCaption), tb.EffetValue);
			MUtil.FindChildCompoenet<UISprite>(m_MissionPrefabList[i], "UISpriteMissionIcon").spriteName = tb.Icon;
			
			// All three reward icons are hidden first, and then only the one matching Reward is
			// shown; any other Reward value leaves all three hidden.
			MUtil.FindChild(m_MissionPrefabList[i], "UIRewardAuto").gameObject.SetActive(false);
			MUtil.FindChild(m_MissionPrefabList[i], "UIRewardRuby").gameObject.SetActive(false);
			MUtil.FindChild(m_MissionPrefabList[i], "UIRewardArdor").gameObject.SetActive(false);
			
			MUtil.FindChildCompoenet<UILabel>(m_MissionPrefabList[i], "UILabelRewardPoint").text = tb.RewardValue.ToString();
			if(tb.Reward.Equals("Ruby"))
				MUtil.FindChild(m_MissionPrefabList[i], "UIRewardRuby").gameObject.SetActive(true);
			else if(tb.Reward.Equals("Auto"))
				MUtil.FindChild(m_MissionPrefabList[i], "UIRewardAuto").gameObject.SetActive(true);	
			else if(tb.Reward.Equals("Ardor"))
				MUtil.FindChild(m_MissionPrefabList[i], "UIRewardArdor").gameObject.SetActive(true);	
			
			// A completed mission shows the UiMission_03 caption in place of its progress value;
			// an open one shows the value stored in MissionEffectList.
			if(SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionCompleteList[i])
			{
				sucess_count ++;
				MUtil.FindChild(m_MissionPrefabList[i], "UILabelEffectValue").gameObject.SetActive(false);
				MUtil.FindChild(m_MissionPrefabList[i], "UILabelComplete").gameObject.SetActive(true);
				MUtil.FindChildCompoenet<UILabel>(m_MissionPrefabList[i], "UILabelComplete").text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("UiMission_03");				
			}
			else
			{
				MUtil.FindChild(m_MissionPrefabList[i], "UILabelComplete").gameObject.SetActive(false);
				MUtil.FindChild(m_MissionPrefabList[i], "UILabelEffectValue").gameObject.SetActive(true);
				MUtil.FindChildCompoenet<UILabel>(m_MissionPrefabList[i], "UILabelEffectValue").text = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.MissionEffectList[i].ToString();	
			}			
		}	
		
		// total_count equals the list length, and sucess_count is the number of true completion
		// flags.
		m_UILabelTargetCount.text = total_count.ToString();
		m_UILabelSucessCount.text = sucess_count.ToString();
	}
	
	public override void Update()
	{}
}
