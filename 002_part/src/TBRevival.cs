/// <summary>One row of the Revival table.</summary>
public class TBRevival
{
    public int Idx;
    public string Type;
    public int TypeLevel;
    public float Value;
    public string Caption;
}
