/// <summary>One row of the Event table.</summary>
public class TBEvent
{
    public string Idx;
    public string Type;
    public string Effect;
    public string Image;
    /// <summary>
    /// Both effect values are stored as strings, so a reader that needs numbers must parse them
    /// itself.
    /// </summary>
    public string EffectValue01;
    public string EffectValue02;
    public int CityLevel;
    public int RewardPoint;
    public float Probability;
    public long Challenge;
    public float ChallengeProbability;
    public float Defence;
    public float MinProbability;
    public string Caption;
    public string Discription;
    public string Title;
    /// <summary>
    /// Held as a string, so any ordering by it compares text, not numbers.
    /// </summary>
    public string Sort;
}
