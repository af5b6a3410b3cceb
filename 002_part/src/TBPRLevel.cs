/// <summary>One row of the PrLv table.</summary>
public class TBPRLevel
{
    /// <summary>
    /// Idx is the PR level; VehicleManager keeps a vehicle for each row whose Idx is at most the
    /// player's PR level.
    /// </summary>
    public int Idx;
    public string Type;
    public int TypeValue;
    public string Prefab;
    public long Cost;
    public int TapMargin;
    public int TaxMargin;
    public float Speed;
    public float StanBy;
    public int CityLevel;
    public long CityExp;
    public string Caption;
}
