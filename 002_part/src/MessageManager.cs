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

	private List<UIMessage> m_MessageList = new List<UIMessage>();

	public void Init()
	{
		m_MessageParentTr = null;
		m_MessageList = new List<UIMessage>();
	}

	private void Awake()
	{
		Object.DontDestroyOnLoad(base.gameObject);
		List<Transform> list = SingletonMonoBehaviour<SpawnManager>.Instance.Create(2, m_MessagePrefabSort, m_MessagePrefabFileName, m_MessagePrefabDirectory, base.transform);
		if (list.Count <= 0)
		{
			return;
		}
		for (int i = 0; i < list.Count; i++)
		{
			UIMessage component = list[i].GetComponent<UIMessage>();
			if (component != null)
			{
				m_MessageList.Add(component);
			}
		}
	}

	public UIMessage PopOn(string titleMessage, string MessageText, List<EventDelegate> del = null, bool isOnCancel = false, List<EventDelegate> canceldel = null)
	{
		if (titleMessage == string.Empty)
		{
			titleMessage = "Message";
		}
		int num = m_DefaultSortNumber;
		bool flag = false;
		if (m_MessageList.Count > 0)
		{
			for (int i = 0; i < m_MessageList.Count; i++)
			{
				if (m_MessageList[i].m_IsPopOn)
				{
					if (num < m_MessageList[i].m_SortNumber)
					{
						num = m_MessageList[i].m_SortNumber;
					}
					flag = true;
				}
			}
		}
		if (!flag && m_MessageList.Count > 0)
		{
			for (int j = 0; j < m_MessageList.Count; j++)
			{
				m_MessageList[j].m_SortNumber = m_DefaultSortNumber;
				m_MessageList[j].m_UIPannel.depth = m_DefaultPannelDepthNumber;
			}
		}
		UIMessage uIMessage = null;
		bool flag2 = false;
		if (m_MessageList.Count > 0)
		{
			for (int k = 0; k < m_MessageList.Count; k++)
			{
				if (!m_MessageList[k].m_IsPopOn)
				{
					uIMessage = m_MessageList[k];
					flag2 = true;
					break;
				}
			}
		}
		Transform transform = flag2 ? uIMessage.transform : SingletonMonoBehaviour<SpawnManager>.Instance.Spawn(m_MessagePrefabSort, m_MessagePrefabFileName, m_MessagePrefabDirectory, base.transform);
		uIMessage = transform.GetComponent<UIMessage>();
		if (!flag2)
		{
			m_MessageList.Add(uIMessage);
		}
		if (uIMessage != null)
		{
			uIMessage.m_IsPopOn = true;
			uIMessage.m_UIMessageBox.SetActive(true);
			uIMessage.m_UIButtonMessageOK.SetActive(true);
			uIMessage.m_UIButtonMessageCancel.SetActive(isOnCancel);
			if ((bool)uIMessage.m_UILabelMessageTitle)
			{
				uIMessage.m_UILabelMessageTitle.text = titleMessage;
			}
			if ((bool)uIMessage.m_UILabelMessage)
			{
				uIMessage.m_UILabelMessage.text = MessageText;
			}
			uIMessage.m_UIPannel.depth = num + 1;
			uIMessage.m_SortNumber = num + 1;
			uIMessage.transform.parent = m_MessageParentTr;
			uIMessage.transform.localScale = Vector3.one;
			uIMessage.transform.localPosition = new Vector3(0f, 0f, 500f);
			if (del != null)
			{
				del.Add(GetClosePop(uIMessage));
				del = GetDistinctValues(del);
				uIMessage.m_UIButtonMessageOK.GetComponent<UIButton>().onClick = del;
			}
			else
			{
				List<EventDelegate> list = new List<EventDelegate>();
				list.Add(GetClosePop(uIMessage));
				list = GetDistinctValues(list);
				uIMessage.m_UIButtonMessageOK.GetComponent<UIButton>().onClick = list;
			}
			if (isOnCancel)
			{
				if (canceldel != null)
				{
					canceldel.Add(GetClosePop(uIMessage));
					canceldel = GetDistinctValues(canceldel);
					uIMessage.m_UIButtonMessageCancel.GetComponent<UIButton>().onClick = canceldel;
				}
				else
				{
					List<EventDelegate> list2 = new List<EventDelegate>();
					list2.Add(GetClosePop(uIMessage));
					list2 = GetDistinctValues(list2);
					uIMessage.m_UIButtonMessageCancel.GetComponent<UIButton>().onClick = list2;
				}
			}
			return uIMessage;
		}
		return null;
	}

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

	private EventDelegate GetClosePop(UIMessage message)
	{
		EventDelegate.Parameter parameter = new EventDelegate.Parameter();
		parameter.value = message;
		parameter.expectedType = typeof(UIMessage);
		EventDelegate eventDelegate = new EventDelegate(this, "ClosePop");
		eventDelegate.parameters[0] = parameter;
		return eventDelegate;
	}

	public void ClosePop(UIMessage message)
	{
		message.m_SortNumber = m_DefaultSortNumber;
		message.transform.parent = base.transform;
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

	public bool OnClosePopMaxDepth()
	{
		int num = m_DefaultSortNumber;
		bool flag = false;
		if (m_MessageList.Count > 0)
		{
			for (int i = 0; i < m_MessageList.Count; i++)
			{
				if (m_MessageList[i].m_IsPopOn)
				{
					if (num < m_MessageList[i].m_SortNumber)
					{
						num = m_MessageList[i].m_SortNumber;
					}
					flag = true;
				}
			}
		}
		if (flag)
		{
			bool result = false;
			if (m_MessageList.Count > 0)
			{
				for (int j = 0; j < m_MessageList.Count; j++)
				{
					if (m_MessageList[j].m_SortNumber == num && m_MessageList[j].m_IsPopOn)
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
