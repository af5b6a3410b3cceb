/// <summary>Caption language codes, matching the TableManager.Language values.</summary>
public enum Languages
{
    KR,
    US,
    JP,
    CN,
    TW,
    VN,
    ID,
    TR
}
