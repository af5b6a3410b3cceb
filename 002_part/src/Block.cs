using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A city block: a group of buildings numbered m_FirstBuildGrade to m_LastBuildGrade, the numbers the
/// CityLv table's Building column gives each city level. Init hides them all; GameController then shows
/// those of the levels reached.
/// </summary>
public class Block : MonoBehaviour
{
    public int m_FirstBuildGrade;
    public int m_LastBuildGrade;
    public List<Building> m_BuilingList = new List<Building>();

    public void Init()
    {
        for (int i = 0; i < m_BuilingList.Count; i++)
        {
            if (m_BuilingList[i] != null)
            {
                m_BuilingList[i].SetGrowUp(false);
                m_BuilingList[i].SetActive(false);
            }
        }
    }

    public int SetBlock(int startNumber)
    {
        int number = startNumber - 1;
        for (int i = 0; i < m_BuilingList.Count; i++)
        {
            if (m_BuilingList[i] != null)
            {
                number++;
                m_BuilingList[i].m_BuildingNumber = number;
            }
        }

        m_FirstBuildGrade = startNumber;
        m_LastBuildGrade = number;
        return number;
    }
}
