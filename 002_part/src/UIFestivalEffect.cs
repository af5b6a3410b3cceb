/*
 * Shows a table of festival levels with their ratio, time and result-count ranges, and marks the
 * user's current level. UISet fills the captions and spawns one row per table entry into the grid,
 * each named with its zero-padded level, plus one extra highlight row. Popup finds the row whose
 * name matches the user's FestivalLevel, hides it, and moves the highlight row onto its position
 * with that level's values; it also fills m_UserCurrentLevel. Rows spawned in UISet stay in
 * m_SpawnObjectList from one opening to the next.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIFestivalEffect : UIMenu 
{
	public UIScrollView m_UIScrollViewFestivalLevel;
	public UIGrid m_UIGridFestivalLevel;
	
	public Transform m_CloseButton;
	public UILabel m_UILabelTitle;
	public UILabel m_UILabelFestivalLevel;
	public UILabel m_UILabelRatio;
	public UILabel m_UILabelTime;
	public UILabel m_UIlabelPoint;
	public UILabel m_Discription;
	public UILabel m_UILabelLV;
	public UILabel m_UILabelFLV;
	
	/// <summary>
	/// Highlight row, spawned after the level rows; it stays null if the table had no levels.
	/// </summary>
	private Transform m_NowLevelRow;
	/// <summary>
	/// A separate display, filled with the same values as the highlight row.
	/// </summary>
	public Transform m_UserCurrentLevel; 

	/// <summary>
	/// Level rows in table order; Popup matches the user's level against their names.
	/// </summary>
	public List<Transform> m_SpawnObjectList = new List<Transform>();
	public List<TBFestivalLevel> m_FestivalLevelList = new List<TBFestivalLevel>();

	// Use this for initialization
	void Start () {
	
	}
	
	public override void Init()
	{
		// Built once at init; Popup retries only if no rows were spawned.
		UISet ();
		MUtil.AddNGUIButtonOnClickEvent(m_CloseButton, SingletonMonoBehaviour<GameManager>.Instance.UIManager, "CloseFestivalLevelList");
		gameObject.SetActive(false);
	}
	
	private void UISet()
	{
		string min = SingletonMonoBehaviour<TableManager>.Instance.GetCaption ("Name_Min");
		string max = SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Max");

		m_UILabelTitle.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption ("FestivalEffect_Title");		
		m_UILabelRatio.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption ("FestivalEffect_Ratio");		
		m_UILabelTime.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption ("FestivalEffect_Time");		
		m_UIlabelPoint.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption ("FestivalEffect_Point");	

		MUtil.FindChildCompoenet<UILabel>(m_UILabelRatio.transform, "UILabel_Min").text = min;
		MUtil.FindChildCompoenet<UILabel>(m_UILabelRatio.transform, "UILabel_Max").text = max;
		MUtil.FindChildCompoenet<UILabel>(m_UILabelTime.transform, "UILabel_Min").text = min;
		MUtil.FindChildCompoenet<UILabel>(m_UILabelTime.transform, "UILabel_Max").text = max;
		MUtil.FindChildCompoenet<UILabel>(m_UIlabelPoint.transform, "UILabel_Min").text = min;
		MUtil.FindChildCompoenet<UILabel>(m_UIlabelPoint.transform, "UILabel_Max").text = max;
		
		m_Discription.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption ("FestivalEffect_Discription");		
		m_UILabelLV.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption ("Name_Level_English");		
		m_UILabelFLV.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption ("FestivalLevelFLV");		

		
		// The level list is replaced on each call, while the spawned rows are appended to
		// m_SpawnObjectList.
		m_FestivalLevelList = SingletonMonoBehaviour<TableManager>.Instance.GetFestivalLevelList();

		// On an empty table neither the rows nor the highlight row are spawned, so
		// m_SpawnObjectList stays empty and the next Popup tries again.
		if (m_FestivalLevelList.Count > 0) 
		{
			//사용하는 UI 프리팹 이름
			string pName = "UILabelLevelEffect";
			
			for(int i=0; i< m_FestivalLevelList.Count; i++)
			{
				//위치 잡아줄 Grid, pName은 프리팹의 이름이 Text와 같다는 전제로 사용하는 컨트롤합니다.
				Transform t = SingletonMonoBehaviour<SpawnManager>.Instance.Spawn("UI", pName, DirectoryPath.Prefabs_UI, m_UIGridFestivalLevel.transform);
				string rowName = string.Empty;
				// Levels below 10 get a leading zero, e.g. 7 becomes "07" and 12 stays "12". Popup
				// builds its search name the same way, so the two must stay in step.
				if(m_FestivalLevelList[i].Idx < 10)
				{
					rowName = "0" + m_FestivalLevelList[i].Idx.ToString();
				}
				else
				{
					rowName = m_FestivalLevelList[i].Idx.ToString();
				}

				t.name = rowName;
				// A temporary placement by index; the grid's Reposition after the loop sets the
				// layout.
				t.localPosition = new Vector3(0 , i, 0);
				t.localScale = Vector3.one;
				MUtil.FindChildCompoenet<UILabel>(t, "Level").text = m_FestivalLevelList[i].Idx.ToString();

				MUtil.FindChildCompoenet<UILabel>(t, "UILabelRange_Min").text = m_FestivalLevelList[i].RatioMin.ToString();
				MUtil.FindChildCompoenet<UILabel>(t, "UILabelRange_Max").text = m_FestivalLevelList[i].RatioMax.ToString();
				
				MUtil.FindChildCompoenet<UILabel>(t, "UILabelTime_Min").text = m_FestivalLevelList[i].TimeMin.ToString();
				MUtil.FindChildCompoenet<UILabel>(t, "UILabelTime_Max").text = m_FestivalLevelList[i].TimeMax.ToString();
				
				MUtil.FindChildCompoenet<UILabel>(t, "UILabelResultCount_Min").text = m_FestivalLevelList[i].ADResultCountMin.ToString();
				MUtil.FindChildCompoenet<UILabel>(t, "UILabelResultCount_Max").text = m_FestivalLevelList[i].ADResultCountMax.ToString();
				
				m_SpawnObjectList.Add(t);
			}
			
			m_UIGridFestivalLevel.Reposition();

			// Spawned under the same grid after Reposition, and left at the origin until Popup
			// moves it.
			m_NowLevelRow = SingletonMonoBehaviour<SpawnManager>.Instance.Spawn("UI", "UILabelNowLevelEffect", DirectoryPath.Prefabs_UI, m_UIGridFestivalLevel.transform);
			m_NowLevelRow.localPosition = Vector3.zero;
			m_NowLevelRow.localScale = Vector3.one;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public override void Popup(bool on)
	{
		if(on)
		{
			// This guard keeps UISet from appending a second set of rows, since UISet adds to
			// m_SpawnObjectList on every call.
			if (m_SpawnObjectList.Count == 0) 
			{
				UISet ();
			}

			int bestFestivalLevel = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.FestivalLevel;
			// Looked up once and read only in the matching branch of the loop below.
			TBFestivalLevel festivalLevelInfo = SingletonMonoBehaviour<TableManager>.Instance.GetFestivalLevel (bestFestivalLevel);

			m_UILabelFestivalLevel.text = bestFestivalLevel.ToString ();
			
			string levelName = string.Empty;
			if(bestFestivalLevel < 10)
			{
				levelName = "0" + bestFestivalLevel.ToString();
			}
			else
			{
				levelName = bestFestivalLevel.ToString();
			}
			
			if(m_SpawnObjectList.Count > 0)
			{
				for(int i=0; i<m_SpawnObjectList.Count; i++)
				{
					// For the matching row, the highlight row takes its world position and name so
					// it stands in that slot.
					if(m_SpawnObjectList[i].name.Equals(levelName))
					{
						m_NowLevelRow.position = m_SpawnObjectList[i].position;
						
						m_NowLevelRow.name = m_SpawnObjectList[i].name;
						MUtil.FindChildCompoenet<UILabel>(m_NowLevelRow, "Level").text = festivalLevelInfo.Idx.ToString();
						
						MUtil.FindChildCompoenet<UILabel>(m_NowLevelRow, "UILabelRange_Min").text = festivalLevelInfo.RatioMin.ToString();
						MUtil.FindChildCompoenet<UILabel>(m_NowLevelRow, "UILabelRange_Max").text = festivalLevelInfo.RatioMax.ToString();
						
						MUtil.FindChildCompoenet<UILabel>(m_NowLevelRow, "UILabelTime_Min").text = festivalLevelInfo.TimeMin.ToString();
						MUtil.FindChildCompoenet<UILabel>(m_NowLevelRow, "UILabelTime_Max").text = festivalLevelInfo.TimeMax.ToString();
						
						MUtil.FindChildCompoenet<UILabel>(m_NowLevelRow, "UILabelResultCount_Min").text = festivalLevelInfo.ADResultCountMin.ToString();
						MUtil.FindChildCompoenet<UILabel>(m_NowLevelRow, "UILabelResultCount_Max").text = festivalLevelInfo.ADResultCountMax.ToString();

						// Hidden so only the highlight row shows this level; the else branch shows
						// it again once the user's level changes.
						m_SpawnObjectList[i].gameObject.SetActive(false);
						
						MUtil.FindChildCompoenet<UILabel>(m_UserCurrentLevel, "Level").text = festivalLevelInfo.Idx.ToString();						
						MUtil.FindChildCompoenet<UILabel>(m_UserCurrentLevel, "UILabelRange_Min").text = festivalLevelInfo.RatioMin.ToString();
						MUtil.FindChildCompoenet<UILabel>(m_UserCurrentLevel, "UILabelRange_Max").text = festivalLevelInfo.RatioMax.ToString();
						
						MUtil.FindChildCompoenet<UILabel>(m_UserCurrentLevel, "UILabelTime_Min").text = festivalLevelInfo.TimeMin.ToString();
						MUtil.FindChildCompoenet<UILabel>(m_UserCurrentLevel, "UILabelTime_Max").text = festivalLevelInfo.TimeMax.ToString();
						
						MUtil.FindChildCompoenet<UILabel>(m_UserCurrentLevel, "UILabelResultCount_Min").text = festivalLevelInfo.ADResultCountMin.ToString();
						MUtil.FindChildCompoenet<UILabel>(m_UserCurrentLevel, "UILabelResultCount_Max").text = festivalLevelInfo.ADResultCountMax.ToString();
					}
					else
					{
						// Rows hidden by an earlier opening for a different level become visible
						// again.
						if(!m_SpawnObjectList[i].gameObject.activeSelf)
						{
							m_SpawnObjectList[i].gameObject.SetActive(true);
						}
					}
				}
				
				// The grid is laid out again after the visibility changes, and the scroll view is
				// returned to its start.
				m_UIGridFestivalLevel.Reposition();
				m_UIScrollViewFestivalLevel.ResetPosition();
			}
		}
		else
		{
			// Closing only deactivates the panel; the spawned rows are kept for the next opening.
			gameObject.SetActive(false);
		}
	}
}
