/*
 * Keeps a reusable pool of popup message boxes and stacks open ones by depth. Awake spawns two
 * boxes. PopOn reuses the first box that is not showing, or spawns and pools a new one, places it
 * one level above the highest open box, and wires its OK and optional Cancel buttons so each click
 * ends in ClosePop. ClosePop marks a box free for reuse, and OnClosePopMaxDepth closes the topmost
 * open boxes. Every method coordinates through each UIMessage's m_IsPopOn flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class MessageManager : SingletonMonoBehaviour<MessageManager>
{
	public Transform m_MessageParentTr;

	public string m_MessagePrefabDirectory = "UI";

	public string m_MessagePrefabFileName = "UIMessage";

	public string m_MessagePrefabSort = "Message";

	public int m_DefaultPannelDepthNumber = 100;

	public int m_DefaultSortNumber = 100;

	/// <summary>
	/// Holds every box handed out. Entries are only flagged free by ClosePop, never removed, except
	/// when Init replaces the whole list.
	/// </summary>
	private List<UIMessage> m_MessageList = new List<UIMessage>();

	/// <summary>
	/// Boxes spawned before this call are no longer tracked.
	/// </summary>
	public void Init()
	{
		m_MessageParentTr = null;
		m_MessageList = new List<UIMessage>();
	}

	private void Awake()
	{
		// Keeps the pool across scene loads.
		Object.DontDestroyOnLoad(gameObject);
		// Spawned prefabs without a UIMessage component are left out of the pool.
		List<Transform> list = SingletonMonoBehaviour<SpawnManager>.Instance.Create(2, m_MessagePrefabSort, m_MessagePrefabFileName, m_MessagePrefabDirectory, transform);
		if (list.Count <= 0)
		{
			return;
		}
		for (int i = 0; i < list.Count; i++)
		{
			UIMessage message = list[i].GetComponent<UIMessage>();
			if (message != null)
			{
				m_MessageList.Add(message);
			}
		}
	}

	public UIMessage PopOn(string titleMessage, string messageText, List<EventDelegate> del = null, bool isOnCancel = false, List<EventDelegate> cancelDel = null)
	{
		// Only the exact empty string is replaced; null is kept.
		if (titleMessage == string.Empty)
		{
			titleMessage = "Message";
		}
		// Starts from the default and takes the highest sort number among open boxes. With open
		// boxes at 101 and 102 the result is 102, and the new box gets 103.
		int maxSortNumber = m_DefaultSortNumber;
		bool anyPopOn = false;
		if (m_MessageList.Count > 0)
		{
			for (int i = 0; i < m_MessageList.Count; i++)
			{
				if (m_MessageList[i].m_IsPopOn)
				{
					if (maxSortNumber < m_MessageList[i].m_SortNumber)
					{
						maxSortNumber = m_MessageList[i].m_SortNumber;
					}
					anyPopOn = true;
				}
			}
		}
		// With nothing open, every box resets to the defaults, so numbering restarts at default +
		// 1.
		if (!anyPopOn && m_MessageList.Count > 0)
		{
			for (int j = 0; j < m_MessageList.Count; j++)
			{
				m_MessageList[j].m_SortNumber = m_DefaultSortNumber;
				m_MessageList[j].m_UIPannel.depth = m_DefaultPannelDepthNumber;
			}
		}
		UIMessage message = null;
		bool foundFree = false;
		if (m_MessageList.Count > 0)
		{
			for (int k = 0; k < m_MessageList.Count; k++)
			{
				if (!m_MessageList[k].m_IsPopOn)
				{
					message = m_MessageList[k];
					foundFree = true;
					break;
				}
			}
		}
		// If no box is free, a new one is spawned and appended to the pool.
		Transform messageTr = foundFree ? message.transform : SingletonMonoBehaviour<SpawnManager>.Instance.Spawn(m_MessagePrefabSort, m_MessagePrefabFileName, m_MessagePrefabDirectory, transform);
		message = messageTr.GetComponent<UIMessage>();
		if (!foundFree)
		{
			m_MessageList.Add(message);
		}
		if (message != null)
		{
			message.m_IsPopOn = true;
			message.m_UIMessageBox.SetActive(true);
			message.m_UIButtonMessageOK.SetActive(true);
			message.m_UIButtonMessageCancel.SetActive(isOnCancel);
			if (message.m_UILabelMessageTitle)
			{
				message.m_UILabelMessageTitle.text = titleMessage;
			}
			if (message.m_UILabelMessage)
			{
				message.m_UILabelMessage.text = messageText;
			}
			message.m_UIPannel.depth = maxSortNumber + 1;
			message.m_SortNumber = maxSortNumber + 1;
			// Moves the box under m_MessageParentTr. ClosePop later moves it back under this
			// manager.
			message.transform.parent = m_MessageParentTr;
			message.transform.localScale = Vector3.one;
			message.transform.localPosition = new Vector3(0f, 0f, 500f);
			if (del != null)
			{
				// Appends the close delegate to the caller's own list, changing it. The
				// deduplicated copy becomes onClick.
				del.Add(GetClosePop(message));
				del = GetDistinctValues(del);
				message.m_UIButtonMessageOK.GetComponent<UIButton>().onClick = del;
			}
			else
			{
				List<EventDelegate> list = new List<EventDelegate>();
				list.Add(GetClosePop(message));
				list = GetDistinctValues(list);
				message.m_UIButtonMessageOK.GetComponent<UIButton>().onClick = list;
			}
			if (isOnCancel)
			{
				if (cancelDel != null)
				{
					cancelDel.Add(GetClosePop(message));
					cancelDel = GetDistinctValues(cancelDel);
					message.m_UIButtonMessageCancel.GetComponent<UIButton>().onClick = cancelDel;
				}
				else
				{
					List<EventDelegate> list2 = new List<EventDelegate>();
					list2.Add(GetClosePop(message));
					list2 = GetDistinctValues(list2);
					message.m_UIButtonMessageCancel.GetComponent<UIButton>().onClick = list2;
				}
			}
			return message;
		}
		return null;
	}

	/// <summary>
	/// Removes duplicates while keeping order, using List.Contains, so cost grows with the square
	/// of the length and equality comes from T.
	/// </summary>
	public List<T> GetDistinctValues<T>(List<T> array)
	{
		List<T> list = new List<T>();
		for (int i = 0; i < array.Count; i++)
		{
			if (!list.Contains(array[i]))
			{
				list.Add(array[i]);
			}
		}
		return list;
	}

	/// <summary>
	/// Builds an EventDelegate that calls ClosePop by name on this manager, with the given box as
	/// its only argument.
	/// </summary>
	private EventDelegate GetClosePop(UIMessage message)
	{
		EventDelegate.Parameter parameter = new EventDelegate.Parameter();
		parameter.value = message;
		parameter.expectedType = typeof(UIMessage);
		EventDelegate eventDelegate = new EventDelegate(this, "ClosePop");
		eventDelegate.parameters[0] = parameter;
		return eventDelegate;
	}

	/// <summary>
	/// Resets the sort number but leaves the panel depth unchanged, then hands the box's
	/// m_UIMessageBox transform to DeSpawn.
	/// </summary>
	public void ClosePop(UIMessage message)
	{
		message.m_SortNumber = m_DefaultSortNumber;
		message.transform.parent = transform;
		message.m_IsPopOn = false;
		SingletonMonoBehaviour<SpawnManager>.Instance.DeSpawn(m_MessagePrefabSort, message.m_UIMessageBox.transform, false, null);
	}

	public bool IsOnMessagePop()
	{
		if (m_MessageList.Count > 0)
		{
			for (int i = 0; i < m_MessageList.Count; i++)
			{
				if (m_MessageList[i].m_IsPopOn)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Repeats PopOn's scan for the top sort number, then closes every open box at that number, so
	/// tied boxes close together. Returns false when nothing is open.
	/// </summary>
	public bool OnClosePopMaxDepth()
	{
		int maxSortNumber = m_DefaultSortNumber;
		bool anyPopOn = false;
		if (m_MessageList.Count > 0)
		{
			for (int i = 0; i < m_MessageList.Count; i++)
			{
				if (m_MessageList[i].m_IsPopOn)
				{
					if (maxSortNumber < m_MessageList[i].m_SortNumber)
					{
						maxSortNumber = m_MessageList[i].m_SortNumber;
					}
					anyPopOn = true;
				}
			}
		}
		if (anyPopOn)
		{
			bool result = false;
			if (m_MessageList.Count > 0)
			{
				for (int j = 0; j < m_MessageList.Count; j++)
				{
					if (m_MessageList[j].m_SortNumber == maxSortNumber && m_MessageList[j].m_IsPopOn)
					{
						ClosePop(m_MessageList[j]);
						result = true;
					}
				}
			}
			return result;
		}
		return false;
	}
}
