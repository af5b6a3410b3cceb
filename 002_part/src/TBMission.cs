/// <summary>One row of the Mission table.</summary>
public class TBMission
{
    public int Idx;
    public string Type;
    public int Category;
    public string Reward;
    /// <summary>
    /// Paired with Reward above, as EffetValue is with Effect; both amounts are longs, so values
    /// past int range fit.
    /// </summary>
    public long RewardValue;
    public string Effect;
    public long EffetValue;
    public string Icon;
    public string TargetCaption;
    public string Discription;
    public string ETC;
}
