/// <summary>One row of the TaxBoosterLv table.</summary>
public class TBTaxBoosterLevel
{
    public int Idx;
    public long Cost;
    public float Booster;
    public int CityLevel;
    public int PRLevel;
    public long CityExp;
    public string Caption;
}
