/// <summary>Current bonus values: boosts and sales are extra fractions (0 = none), FestivalRatio a multiplier (1 = none).</summary>
public class AdjustMent
{
    public float CityLevelTapBoost = 0f;
    public float CityLevelTaxBoost = 0f;
    public float TapBoost = 0f;
    public float TaxBoost = 0f;
    public float RevivalTapBoost = 0f;
    public float RevivalTaxBoost = 0f;
    public float RevivalCityCostSale = 0f;
    public float RevivalPRCostSale = 0f;
    public float RevivalTimeResult = 0f;
    public float FestivalRatio = 1f;
}
