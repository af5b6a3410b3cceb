/*
 * Opens the option screen and uses the system keys in the Game scene to check volume, language,
 * coupons, cloud save and load, Escape handling, pause, periodic saving and achievements.
 * Persistence is tested across Restart, which resets the engine and the plain singletons but keeps
 * the data folder. Popups are answered by clicking their OK or Cancel buttons and are read back
 * through their labels, while log-line counts show the calls the game made to its platform
 * services.
 */
using System.IO;
using Stubs;
using UnityEngine;
using Xunit;

public class OptionTests : GameTest
{
    static UIOption Option { get { return UI.m_UIOption.GetComponent<UIOption>(); } }

    [Fact]
    public void VolumeSliderSetsAllVolumesAndTheSoundIconAndOutlastsARestart()
    {
        StartGame();
        Click( "UIButtonOption" );
        Assert.Equal( "On", Label( "UIOption/UISoundOn" ) );
        // Setting the slider value alone, without a step, already writes the preference, sets the
        // music volume and swaps the sound icon.
        Option.m_UISliderVolue.value = 0f;
        Assert.Equal( 0f, PlayerPrefs.GetFloat( "config_sound_bgm", 1f ) );
        Assert.Equal( 0f, BGM.volume );
        Assert.Equal( "Off", Label( "UIOption/UISoundOff" ) );
        Assert.Null( Label( "UIOption/UISoundOn" ) );

        // After a quit, two seconds, Restart and a fresh Game scene, the slider and the music come
        // back at 0 from the stored preference.
        Engine.Quit();
        Frames( 2 );
        Restart();
        Load( "Game" );
        Assert.Equal( 0f, Option.m_UISliderVolue.value );
        Assert.Equal( 0f, BGM.volume );
    }

    [Fact]
    public void LanguageChangeAsksThenRestartsInTheNewLanguage()
    {
        StartGame();
        Click( "UIButtonOption" );
        Option.m_LanguageList.value = "日本語";
        // Cancel puts the list back on English and closes the question.
        Click( "UITextMessage/CancelButton" );
        Assert.Equal( "English", Option.m_LanguageList.value );
        Assert.Null( Label( "UITextMessage/UILabelText" ) );

        Option.m_LanguageList.value = "日本語";
        Assert.Equal( "Change the language to 日本語? The game will restart. [JP]", Label( "UITextMessage/UILabelText" ) );
        // OK restarts the game; after six seconds the tables use JP and the HUD shows their JP
        // text.
        Click( "UITextMessage/OKButton" );
        Frames( 6 );
        Assert.Equal( "JP", SingletonMonoBehaviour<TableManager>.Instance.Language );
        Assert.Equal( "CITY LV [JP]", Label( "UILabelCityEnglish" ) );
        NoExceptions();
    }

    [Fact]
    public void OptionsShowTheVersion()
    {
        StartGame();
        Click( "UIButtonOption" );
        Assert.Equal( "Version.1.0", Label( "UIOption/UILabelVersionCode" ) );
    }

    static void Coupon( string code )
    {
        // The code is written straight into the coupon label before the input button is clicked.
        Option.m_UILabelCoupon.text = code;
        Click( "UIButtonInputCoupon" );
    }

    [Fact]
    public void ACouponCodeFromTheSheetIsCredited()
    {
        // Both welcome codes are marked used, so no login gift pays out before the check.
        StartGameWithSave( user => user.CouponUseage["AUTO_WELCOME01"] = user.CouponUseage["AUTO_WELCOME02"] = true );
        Click( "UIButtonOption" );
        Assert.Contains( "/sheet?sheet=Coupon ok", Log.ToString() );
        Coupon( "TAPTAP" );
        // The code credits 5 auto touches and reports them in the sub-text.
        Assert.Equal( 5, User.AutoCount );
        Assert.Equal( "Auto : 5", Label( "UITextMessage/UILabelSubText" ) );
        Assert.True( User.CouponUseage["TAPTAP"] );
    }

    [Fact]
    public void UsedOutOfDateUnknownAndAutoCodesAreRefusedAndAMissingSheetIsFetchedAgain()
    {
        StartGameWithSave( user => user.CouponUseage["AUTO_WELCOME01"] = user.CouponUseage["AUTO_WELCOME02"] = user.CouponUseage["TAPTAP"] = true );
        Click( "UIButtonOption" );
        string[,] answers = {
            { "TAPTAP", "This coupon was already used." },
            { "CITY2019", "This coupon is not valid now." },
            { "NOPE", "Coupon not found." },
            { "AUTO_WELCOME01", "Coupon not found." } };
        // Each code is tried in turn, and its message is read and closed; a used code, one outside
        // its dates, an unknown one and an auto code typed by hand are all refused.
        for( int i = 0; i < answers.GetLength( 0 ); i++ )
        {
            Coupon( answers[i, 0] );
            Assert.Equal( answers[i, 1], Label( "UITextMessage/UILabelText" ) );
            Click( "UITextMessage/OKButton" );
        }
        // Nothing was credited, and CITY2019 stays unused after its refusal.
        Assert.Equal( 0, User.AutoCount );
        Assert.False( User.CouponUseage["CITY2019"] );

        // With the table marked unloaded, no code can be checked: the player gets the network
        // message, and the sheet is fetched again within one second.
        SingletonMonoBehaviour<GameManager>.Instance.LoadCouponTable = false;
        Coupon( "NOPE" );
        Assert.Equal( "Please check your network connection.", Label( "UITextMessage/UILabelText" ) );
        Frames( 1 );
        Assert.True( SingletonMonoBehaviour<GameManager>.Instance.LoadCouponTable );
    }

    [Fact]
    public void AutoCouponsArePaidAtTheNextLogin()
    {
        // No code is marked used, so a welcome code pays 500 gold and opens the Welcome Gift
        // message within two seconds.
        StartGameWithSave( user => { } );
        Frames( 2 );
        Assert.Equal( 500, User.TotalGold );
        Assert.Equal( "Welcome Gift", Label( "UITextMessage/UILabelTitle" ) );
        Assert.True( User.CouponUseage["AUTO_WELCOME01"] );
    }

    [Fact]
    public void CloudSaveThenCloudLoadRestoresTheCloudCopyAndRestarts()
    {
        StartGameWithSave( user => { } );
        Frames( 2 );
        Click( "UITextMessage/OKButton" );
        User.PassionPoint = 77;
        Click( "UIButtonOption" );
        Click( "UIButtonCloudSave" );
        Click( "UITextMessage/OKButton" );
        // Two seconds let the cloud write finish before the result message shows.
        Frames( 2 );
        Assert.Equal( "Cloud save complete.", Label( "UITextMessage/UILabelText" ) );
        Click( "UITextMessage/OKButton" );

        User.PassionPoint = 1;
        Click( "UIButtonCloudLoad" );
        Click( "UITextMessage/OKButton" );
        // Loading the copy restarts the game; after six seconds the HUD shows the saved 77, not 1.
        Frames( 6 );
        Assert.Equal( "77", Label( "UILabelUserArdorPoint" ) );
        NoExceptions();
    }

    [Fact]
    public void CloudLoadFailsWithoutSignInAndWithoutACopy()
    {
        StartGame();
        Click( "UIButtonOption" );
        // The first pass runs before sign-in and the second after it, with no copy to read; both
        // end in the failure message, and the game stays in its scene.
        for( int i = 0; i < 2; i++ )
        {
            Click( "UIButtonCloudLoad" );
            Click( "UITextMessage/OKButton" );
            Frames( 1 );
            Assert.Equal( "Cloud load failed.", Label( "UITextMessage/UILabelText" ) );
            Click( "UITextMessage/OKButton" );
        }
        Assert.True( Singleton<GooglePlayManager>.Instance.bLogin );
        Assert.Contains( "[GooglePlay] OpenAndRead CitySave", Log.ToString() );
        Assert.Equal( "Game", Engine.LoadedScene );
    }

    [Fact]
    public void EscapeAsksToQuitItsLinksOpenTheStoreAndOkSavesThenQuits()
    {
        StartGameWithSave( user => user.CouponUseage["AUTO_WELCOME01"] = user.CouponUseage["AUTO_WELCOME02"] = true );
        Frames( 3 );
        User.TotalGold = 1234;
        Option.m_UISliderVolue.value = 0.5f;
        Key( "Escape" );
        Assert.Null( Label( "UIMission/UILabelTitle" ) );
        Assert.Null( Label( "UILabelQuit" ) );
        // Only this second Escape opens the quit dialog.
        Key( "Escape" );
        Assert.Equal( "Quit the game?", Label( "UILabelQuit" ) );
        Click( "UIQuit/LinkButton01" );
        Click( "UIQuit/LinkButton02" );
        // Each link opens a store address and logs one event, so two clicks give two of each.
        Assert.Equal( 2, Count( "[Application] OpenURL market://" ) );
        Assert.Equal( 2, Count( "LogEvent category=\"종료창링크체크\"" ) );
        Click( "UIQuit/CloseButton" );
        Assert.Null( Label( "UILabelQuit" ) );

        Key( "Escape" );
        Click( "UIQuit/OKButton" );
        // OK saves and asks the engine to quit; two seconds later the save holds the 1234 gold,
        // and analytics has been disposed once.
        Frames( 2 );
        Assert.True( Engine.QuitRequested );
        Assert.Contains( "\"TotalGold\":1234", File.ReadAllText( Path.Combine( DataPath, "UserInfo.sav" ) ) );
        Assert.Equal( 1, Count( "[Analytics] Dispose" ) );
        Restart();
        Load( "Game" );
        // The 0.5 volume set before quitting comes back after the restart.
        Assert.Equal( 0.5f, BGM.volume );
    }

    [Fact]
    public void EscapeClosesTheTopPopupFirstAndTheQuitDialogLast()
    {
        StartGame();
        Frames( 3 );
        Click( "UIButtonOption" );
        Option.m_LanguageList.value = "日本語";
        // Escape closes the topmost popup first: the language question, then the option screen.
        // Only with nothing open does it show the quit dialog, which the next Escape closes.
        Key( "Escape" );
        Assert.Null( Label( "UITextMessage/UILabelText" ) );
        Assert.True( Option.gameObject.activeSelf );
        Key( "Escape" );
        Assert.False( Option.gameObject.activeSelf );
        Assert.Null( Label( "UILabelQuit" ) );
        Key( "Escape" );
        Assert.Equal( "Quit the game?", Label( "UILabelQuit" ) );
        Key( "Escape" );
        Assert.Null( Label( "UILabelQuit" ) );

        // With FestivalPoint at 0, the festival button opens its popup, and Escape closes it
        // without reaching the quit dialog.
        User.FestivalPoint = 0;
        Click( "UIButtonFestival" );
        Assert.True( UI.m_UIFestival.gameObject.activeSelf );
        Key( "Escape" );
        Assert.False( UI.m_UIFestival.gameObject.activeSelf );
        Assert.Null( Label( "UILabelQuit" ) );
    }

    [Fact]
    public void PauseSavesAndStopsTheMusicAndResumePlaysItAgain()
    {
        StartGame();
        User.TotalGold = 42;
        // Pausing saves at once, before any step, and stops the music; resuming plays it again.
        Engine.Pause( true );
        Assert.Contains( "\"TotalGold\":42", File.ReadAllText( Path.Combine( DataPath, "UserInfo.sav" ) ) );
        Assert.False( BGM.isPlaying );
        Engine.Pause( false );
        Assert.True( BGM.isPlaying );
        NoExceptions();
    }

    [Fact]
    public void ASoundFromASubfolderIsFoundAgainInItsSlot()
    {
        SoundManager sound = SingletonMonoBehaviour<SoundManager>.Instance;
        AudioSource first = sound.FindAudioSource( "Effect/InStockEvent" );
        // Runs on the bare engine the constructor started, with no scene; a path with a subfolder
        // finds the same source the second time.
        Assert.Same( first, sound.FindAudioSource( "Effect/InStockEvent" ) );
    }

    [Fact]
    public void PlaySavesEveryMinuteAndAQuitFromTheSystemSavesFirst()
    {
        StartGame();
        User.PassionPoint = 77;
        string save = Path.Combine( DataPath, "UserInfo.sav" );
        // 58 seconds fall short of the first periodic save, and five more pass the minute.
        Frames( 58 );
        Assert.False( File.Exists( save ) );
        Frames( 5 );
        Assert.Contains( "\"PassionPoint\":77", File.ReadAllText( save ) );
        User.PassionPoint = 78;
        // Quit returns false because it is held back; two seconds later it goes through, and the
        // save already holds the newer 78.
        Assert.False( Engine.Quit() );
        Frames( 2 );
        Assert.True( Engine.QuitRequested );
        Assert.Contains( "\"PassionPoint\":78", File.ReadAllText( save ) );
    }

    [Fact]
    public void AchievementsAreUnlockedAndShownWithTheLeaderboard()
    {
        // With Npc02 as secretary, unlocks are logged within eight seconds, and every achievement
        // in the user info ends up true.
        StartGameWithSave( user => user.Secretary = "Npc02" );
        Frames( 8 );
        Assert.Contains( "(unlocked)", Log.ToString() );
        Assert.DoesNotContain( false, User.Acheivement.Values );
        Click( "UIButtonAcheivement" );
        Click( "UIButtonLeaderBoard" );
        Assert.Contains( "[GooglePlay] ShowAchievementsUI 1 unlocked", Log.ToString() );
        Assert.Contains( "[GooglePlay] ShowLeaderboardUIForWeek", Log.ToString() );
    }
}
