/*
 * At Start, sets the UILabel on the same GameObject once to the caption-table text for the key in
 * Idx; without a UILabel it does nothing.
 */
using UnityEngine;

public class UILocalText : MonoBehaviour 
{
	[SerializeField]
	private string m_Idx = "";
	public string Idx
	{
		get
		{
			return m_Idx;
		}
		set
		{
			m_Idx = value;
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		ChangeText();
	}
	
	void ChangeText()
	{
		UILabel label = gameObject.GetComponent<UILabel>();
		if(label != null)
		{
			label.text = SingletonMonoBehaviour<TableManager>.Instance.GetCaption(m_Idx);
		}
	}
}
