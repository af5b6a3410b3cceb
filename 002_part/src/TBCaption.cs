/// <summary>One row of the Caption table: one text per language code.</summary>
public class TBCaption
{
    public string Idx;
    public string KR;
    public string US;
    public string JP;
    public string CN;
    public string TW;
    public string VN;
    public string ID;
    public string TR;
}
