/// <summary>One queued secretary speech bubble shown by UIManager.</summary>
public class SimpleMessage
{
    public string m_Message;
    public float m_OnTime;
    public bool m_Byforce;
    public float m_Dealy;
}
