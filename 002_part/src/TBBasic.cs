/// <summary>One key-value row of the Basic settings table.</summary>
public class TBBasic
{
    public string Idx;
    public string Value;
}
