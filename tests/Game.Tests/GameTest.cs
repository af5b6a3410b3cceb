using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Stubs;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

/// <summary>
/// Each test starts from a reset engine, an empty data folder and the host's scenes, with the log
/// captured.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly StringWriter Log = new StringWriter();
    readonly TextWriter m_Console = Console.Out;
    protected readonly string DataPath = Path.Combine( Path.GetTempPath(), "citygame-" + Guid.NewGuid().ToString( "N" ) );

    protected GameTest()
    {
        UnityEngine.Random.InitState( 1 );
        Environment.SetEnvironmentVariable( "UNITY_DATA_PATH", DataPath );
        Environment.SetEnvironmentVariable( "UNITY_SYSTEM_LANGUAGE", null );
        Console.SetOut( Log );
        Restart();
    }

    /// <summary>The program starts again on the same data folder.</summary>
    protected static void Restart()
    {
        Engine.Reset();
        Scenes.Register();
        // The game's plain singletons live as long as the process; each start is without them.
        foreach( Type type in new[] { typeof( Singleton<GooglePlayManager> ), typeof( Singleton<DataManager> ) } )
            type.GetField( "instance", BindingFlags.NonPublic | BindingFlags.Static ).SetValue( null, null );
    }

    public void Dispose()
    {
        Console.SetOut( m_Console );
        Engine.Reset();
        if( Directory.Exists( DataPath ) )
            Directory.Delete( DataPath, true );
    }

    protected static void Frames( float seconds ) { Engine.Run( seconds ); }

    protected static void Load( string scene )
    {
        Engine.LoadScene( scene );
        Engine.Step();
    }

    protected static UserInfo User { get { return SingletonMonoBehaviour<GameManager>.Instance.UserInfo; } }

    protected static GameController Game { get { return SingletonMonoBehaviour<GameManager>.Instance.GameController; } }

    protected static UIManager UI { get { return SingletonMonoBehaviour<GameManager>.Instance.UIManager; } }

    /// <summary>The sound manager's own source, which plays the background music.</summary>
    protected static AudioSource BGM { get { return Find<SoundManager>().GetComponent<AudioSource>(); } }

    /// <summary>The Game scene with the first login's game tip closed.</summary>
    protected static void StartGame()
    {
        Load( "Game" );
        Click( "UIGameTip/CloseButton" );
    }

    /// <summary>A save the test writes before the Game scene loads it.</summary>
    protected static void StartGameWithSave( Action<UserInfo> edit )
    {
        Load( "Intro" );
        Frames( 1 );
        User.LoginCount = 1;
        edit( User );
        Singleton<DataManager>.Instance.Save();
        Engine.LoadScene( "Game" );
        Engine.Step();
    }

    protected static void Click( string path )
    {
        Player.Click( path );
        Engine.Step();
    }

    protected static void Key( string name )
    {
        Input.Device.Key( name );
        Engine.Step();
    }

    protected static void Tap( string target = null )
    {
        Input.Device.Tap( target );
        Engine.Step();
    }

    protected static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    /// <summary>The lines of one kind (label, vehicle ...) that `print` shows now.</summary>
    protected static string[] Printed( string kind )
    {
        StringWriter screen = new StringWriter();
        Player.Print( screen );
        return screen.ToString().Split( '\n' ).Where( l => l.StartsWith( kind + " " ) ).Select( l => l.TrimEnd( '\r' ) ).ToArray();
    }

    /// <summary>The text of the active label at that path (or ending in it).</summary>
    protected static string Label( string path )
    {
        foreach( string line in Printed( "label" ) )
        {
            int colon = line.IndexOf( ": " );
            string labelPath = line.Substring( 6, colon - 6 );
            if( labelPath == path || labelPath.EndsWith( "/" + path ) )
                return line.Substring( colon + 2 );
        }
        return null;
    }

    protected int Count( string text ) { return Log.ToString().Split( text ).Length - 1; }

    protected void NoExceptions()
    {
        Assert.True( Engine.Exceptions.Count == 0, string.Join( "\n", Engine.Exceptions.Select( e => e.ToString() ) ) );
    }
}
