/// <summary>One row of the Festival_Lv table.</summary>
public class TBFestivalLevel
{
    public int Idx;
    public long Exp;
    public int RatioMin;
    public int RatioMax;
    public float TimeMin;
    public float TimeMax;
    public int ADResultCountMin;
    public int ADResultCountMax;
}
