using System.IO;
using Stubs;
using UnityEngine;
using Xunit;

public class OptionTests : GameTest
{
    static UIOption Option { get { return SingletonMonoBehaviour<GameManager>.Instance.UIManager.m_UIOption.GetComponent<UIOption>(); } }

    [Fact]
    public void VolumeSliderSetsAllVolumesAndTheSoundIcon()
    {
        StartGame();
        Click( "UIButtonOption" );
        Option.m_UISliderVolue.value = 0f;
        Assert.Equal( 0f, PlayerPrefs.GetFloat( "config_sound_bgm", 1f ) );
        Assert.True( Option.m_UISoundOff.activeSelf );
        Assert.False( Option.m_UISoundOn.activeSelf );
    }

    [Fact]
    public void LanguageChangeAsksThenRestartsInTheNewLanguage()
    {
        StartGame();
        Click( "UIButtonOption" );
        Option.m_LanguageList.value = "日本語";
        Assert.Equal( "Change the language to 日本語? The game will restart. [JP]", Label( "UITextMessage/UILabelText" ) );
        Click( "UITextMessage/OKButton" );
        Frames( 6 );
        Assert.Equal( "JP", SingletonMonoBehaviour<TableManager>.Instance.Language );
        Assert.Equal( "CITY LV [JP]", Label( "UILabelCityEnglish" ) );
        NoExceptions();
    }

    [Fact]
    public void CouponIsCreditedOnceAndUnknownCodesAreRefused()
    {
        StartGameWithSave( user => user.CouponUseage["AUTO_WELCOME01"] = user.CouponUseage["AUTO_WELCOME02"] = true );
        Click( "UIButtonOption" );
        Option.m_UILabelCoupon.text = "TAPTAP";
        Click( "UIButtonInputCoupon" );
        Assert.Equal( 5, User.AutoCount );
        Click( "UITextMessage/OKButton" );
        Click( "UIButtonInputCoupon" );
        Assert.Equal( "This coupon was already used.", Label( "UITextMessage/UILabelText" ) );
        Click( "UITextMessage/OKButton" );
        Option.m_UILabelCoupon.text = "NOPE";
        Click( "UIButtonInputCoupon" );
        Assert.Equal( "Coupon not found.", Label( "UITextMessage/UILabelText" ) );
        Assert.Equal( 5, User.AutoCount );
    }

    [Fact]
    public void AutoCouponsArePaidAtTheNextLogin()
    {
        StartGameWithSave( user => { } );
        Frames( 2 );
        Assert.Equal( 500, User.TotalGold );
        Assert.Equal( "Welcome Gift", Label( "UITextMessage/UILabelTitle" ) );
        Assert.True( User.CouponUseage["AUTO_WELCOME01"] );
    }

    [Fact]
    public void CloudLoadRestoresTheCloudCopyAndRestarts()
    {
        StartGameWithSave( user => { } );
        Frames( 2 );
        Click( "UITextMessage/OKButton" );
        User.PassionPoint = 77;
        Click( "UIButtonOption" );
        Click( "UIButtonCloudSave" );
        Click( "UITextMessage/OKButton" );
        Frames( 2 );
        Assert.Equal( "Cloud save complete.", Label( "UITextMessage/UILabelText" ) );
        Click( "UITextMessage/OKButton" );

        User.PassionPoint = 1;
        Click( "UIButtonCloudLoad" );
        Click( "UITextMessage/OKButton" );
        Frames( 6 );
        Assert.Equal( "77", Label( "UILabelUserArdorPoint" ) );
        NoExceptions();
    }

    [Fact]
    public void EscapeAsksToQuitAndOkSavesThenQuits()
    {
        StartGame();
        Frames( 1 );
        User.TotalGold = 1234;
        Input.Device.Key( "Escape" );
        Engine.Step();
        Assert.Equal( "Quit the game?", Label( "UILabelQuit" ) );
        Click( "UIQuit/LinkButton01" );
        Assert.Contains( "[Application] OpenURL market://", Log.ToString() );
        Click( "UIQuit/OKButton" );
        Frames( 2 );
        Assert.True( Engine.QuitRequested );
        Assert.Contains( "\"TotalGold\":1234", File.ReadAllText( Path.Combine( DataPath, "UserInfo.sav" ) ) );
    }

    [Fact]
    public void PauseSavesAndResumePlaysTheMusicAgain()
    {
        StartGame();
        User.TotalGold = 42;
        Engine.Pause( true );
        Assert.Contains( "\"TotalGold\":42", File.ReadAllText( Path.Combine( DataPath, "UserInfo.sav" ) ) );
        Engine.Pause( false );
        NoExceptions();
    }

    [Fact]
    public void AchievementsAreUnlockedAndShownWithTheLeaderboard()
    {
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
