using System.Collections;
using UnityEngine;

/// <summary>
/// One building of a block, named by its number in the CityLv table's Building column. It stays hidden
/// until its city level is reached; grown, its Build child (the model) shows at full size, at once when
/// the game loads or rising over m_GrowUpTime when the level is bought.
/// </summary>
public class Building : MonoBehaviour
{
    public int m_BuildingNumber;
    public Transform m_Build;
    public float m_GrowUpTime = 1.0f;

    private Vector3 m_BuildScale = Vector3.one;

    void Awake()
    {
        if (m_Build != null)
        {
            m_BuildScale = m_Build.localScale;
        }
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    public void SetGrowUp(bool growUp)
    {
        if (m_Build != null)
        {
            m_Build.localScale = m_BuildScale;
            m_Build.gameObject.SetActive(growUp);
        }
    }

    public void GrowUpBuilding(bool growUp)
    {
        if (growUp == false || m_Build == null || gameObject.activeInHierarchy == false)
        {
            SetGrowUp(growUp);
            return;
        }

        m_Build.gameObject.SetActive(true);
        m_Build.localScale = new Vector3(m_BuildScale.x, 0f, m_BuildScale.z);

        Hashtable hash = new Hashtable();
        hash.Add("scale", m_BuildScale);
        hash.Add("time", m_GrowUpTime);
        hash.Add("easetype", iTween.EaseType.easeInOutSine);

        iTween.ScaleTo(m_Build.gameObject, hash);
    }
}
