using System.Text;
using GooglePlayGames;
using UnityEngine;

/// <summary>
/// Sign-in, achievements, leaderboards and the cloud copy of the save through the Google Play
/// games service; answers GameController (CloudSaveResponse, LoadFail) when a call ends.
/// </summary>
public class GooglePlayManager
{
    private const string m_SaveName = "CitySave";
    private const string m_LeaderBoardScore = "leaderboard-score";
    private const string m_LeaderBoardTime = "leaderboard-time";

    public bool bLogin;

    public void Init()
    {
        PlayGamesPlatform.Activate();
        PlayGamesPlatform.Instance.localUser.Authenticate( ( bool success ) =>
        {
            bLogin = success;
            MUtil.Log( "GooglePlay Login : " + success );
            if( success && SingletonMonoBehaviour<GameManager>.Instance.GameController != null )
                SingletonMonoBehaviour<GameManager>.Instance.GameController.SetUserName();
        } );
    }

    public string GetName()
    {
        return bLogin ? PlayGamesPlatform.Instance.localUser.userName : string.Empty;
    }

    public string GetUserName()
    {
        return GetName();
    }

    /// <summary>
    /// Unlocks the achievement; once the service took it, the save marks it done.
    /// </summary>
    public void ActiveAchievements( string id )
    {
        if( !bLogin )
            return;

        PlayGamesPlatform.Instance.ReportProgress( id, 100.0, ( bool success ) =>
        {
            if( success && SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Acheivement.ContainsKey( id ) )
                SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Acheivement[id] = true;
        } );
    }

    /// <summary>
    /// Posts the score to the total-score board, or with total false to the play-time board.
    /// </summary>
    public void SetScoreOnLeaderBoard( long score, bool total = true )
    {
        if( !bLogin )
            return;

        PlayGamesPlatform.Instance.ReportScore( score, total ? m_LeaderBoardScore : m_LeaderBoardTime, ( bool success ) => { } );
    }

    /// <summary>
    /// Sends the save (an empty one with clear) to the cloud; false when signed out.
    /// </summary>
    public bool SaveToCloud( bool clear = false )
    {
        if( !bLogin )
            return false;

        string text = clear ? string.Empty : Singleton<DataManager>.Instance.SaveText();
        PlayGamesPlatform.Instance.SavedGame.OpenAndWrite( m_SaveName, Encoding.UTF8.GetBytes( text ), ( bool success, string message ) =>
        {
            if( !clear && SingletonMonoBehaviour<GameManager>.Instance.GameController != null )
                SingletonMonoBehaviour<GameManager>.Instance.GameController.CloudSaveResponse( success, message );
        } );
        return true;
    }

    /// <summary>
    /// Reads the cloud copy; a copy takes the save's place and the game restarts on it.
    /// </summary>
    public bool LoadFromCloud()
    {
        if( !bLogin )
            return false;

        PlayGamesPlatform.Instance.SavedGame.OpenAndRead( m_SaveName, ( bool success, byte[] data ) =>
        {
            GameController gameController = SingletonMonoBehaviour<GameManager>.Instance.GameController;
            string text = success && data != null ? Encoding.UTF8.GetString( data ) : string.Empty;
            if( text == string.Empty || !Singleton<DataManager>.Instance.Load( text ) )
            {
                if( gameController != null )
                    gameController.LoadFail();
                return;
            }

            Singleton<DataManager>.Instance.Save();
            if( gameController != null )
                gameController.RestartGame( false );
        } );
        return true;
    }
}
