/// <summary>One row of the Shop table.</summary>
public class TBShop
{
    public string Idx;
    public string Item;
    public string CostType;
    /// <summary>
    /// All amount fields are longs, so values beyond int range load without overflow.
    /// </summary>
    public long Cost;
    public long Value;
    public long Min;
    public long Max;
    public long Etc01;
    public long Etc02;
    public string Description;
    public string Caption;
}
