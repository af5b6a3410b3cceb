/// <summary>One row of the ArdorShop_Vehicle table.</summary>
public class TBArdorVehicle
{
    public string Idx;
    /// <summary>
    /// VehicleManager turns this into a VehicleType with Enum.Parse, so a value that names no enum
    /// member throws at spawn time.
    /// </summary>
    public string Type;
    public int CityLevel;
    public string Prefab;
    public string BuyType;
    public long BuyCost;
    public int TapMargin;
    public int TaxMargin;
    public float Speed;
    public float StanBy;
    public string Icon;
    public long CityExp;
    public string NameCaption;
}
