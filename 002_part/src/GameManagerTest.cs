using UnityEngine;

/// <summary>
/// A developer's aid, absent in play: enabled on the GameManager object, it has GameController fill the
/// save with the amounts its scene sets when the game scene starts, to try the upgrades and shops.
/// </summary>
public class GameManagerTest : MonoBehaviour
{
    public long m_TotalGold;
    public long m_EXP;
    public long m_Ruby;
    public long m_PassionPoint;

    public void SetTestData()
    {
        UserInfo userInfo = SingletonMonoBehaviour<GameManager>.Instance.UserInfo;
        userInfo.TotalGold = m_TotalGold;
        userInfo.EXP = m_EXP;
        userInfo.Ruby = m_Ruby;
        userInfo.PassionPoint = m_PassionPoint;
    }
}
