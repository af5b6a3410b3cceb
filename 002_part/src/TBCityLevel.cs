/// <summary>One row of the CityLv table.</summary>
public class TBCityLevel
{
    public int Idx;
    public long Exp;
    public int CostCondition;
    public long Cost;
    public float TapBooster;
    public float TaxBooster;
    public int Camera;
    public int Building;
    public int SubBuild;
    /// <summary>
    /// Helicopter through Train are lane counts per vehicle type, copied by
    /// VehicleManager.RefreshLanePoint; a 0 keeps that type waiting for a lane.
    /// </summary>
    public int Helicopter;
    public int LightPlane;
    public int Plane;
    public int Car;
    public int Ship;
    public int Train;
    public string Caption;
}
