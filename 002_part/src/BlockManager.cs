/*
 * Numbers the blocks in m_BlockList in order, starting at m_StartNumber, and records the running
 * index where the numbering ended.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockManager : MonoBehaviour
{

    public int m_StartNumber = 1;
    public int m_LastNumber = -1;

    public List<Block> m_BlockList = new List<Block>();

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetBlock()
    {
        // Each non-null block gets the running index plus one and returns the new running index;
        // null entries use no number. With an empty list and m_StartNumber 1, m_LastNumber becomes
        // 0.
        int index = (m_StartNumber - 1);
        if(m_BlockList != null && m_BlockList.Count > 0)
        { 
            for (int i = 0; i < m_BlockList.Count; i++)
            {
                if (m_BlockList[i] != null)
                {
                    index = m_BlockList[i].SetBlock(index + 1);
                }
            }
        }    

        m_LastNumber = index;
    }
}
