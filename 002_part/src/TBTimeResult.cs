/// <summary>One row of the TimeResult table.</summary>
public class TBTimeResult
{
    public int Idx;
    public long Cost;
    public int Time;
    public int Result;
    public int CityLevel;
    public int PRLevel;
    public long CityExp;
    public string Caption;
}
