/// <summary>One row of the SetArticle table: up to six item and value pairs.</summary>
public class TBSetArticle
{
    public string Idx;
    public int Number;
    public string Item01;
    public long Value01;
    public string Item02;
    public long Value02;
    public string Item03;
    public long Value03;
    public string Item04;
    public long Value04;
    public string Item05;
    public long Value05;
    public string Item06;
    public long Value06;
}
