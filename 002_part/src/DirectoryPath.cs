/// <summary>Resources folder prefixes; the spawn folders end in a slash, Prefabs_Texture does not because its caller adds one.</summary>
public static class DirectoryPath
{
    public const string Prefabs_UI = "Prefabs/UI/";
    public const string Prefabs_Particle = "Prefabs/Particle/";
    public const string Prefabs_NPC = "Prefabs/NPC/";
    public const string Prefabs_Vehicle = "Prefabs/Vehicle/";
    public const string Prefabs_Texture = "Prefabs/Texture";
}
