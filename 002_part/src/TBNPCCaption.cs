/// <summary>One row of the Npc_Caption table.</summary>
public class TBNPCCaption
{
    public string Idx;
    public string NPC;
    public float NoticeTime;
    public int Order;
    public string Type;
    public float Delay;
    /// <summary>
    /// The eight text columns, KR through TR, are the same language codes TBCaption holds, one text
    /// per code.
    /// </summary>
    public string KR;
    public string US;
    public string JP;
    public string CN;
    public string TW;
    public string VN;
    public string ID;
    public string TR;
}
