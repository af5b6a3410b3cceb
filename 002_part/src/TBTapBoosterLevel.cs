/// <summary>One row of the TapBoosterLv table.</summary>
public class TBTapBoosterLevel
{
    public int Idx;
    public long Cost;
    public float Booster;
    public int CityLevel;
    public int PRLevel;
    public long CityExp;
    public string Caption;
}
