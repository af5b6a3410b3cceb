/*
 * Plays the Game scene, reached from the intro or from an edited save, and checks the HUD's start
 * values, tap and tax income, and the upgrade screen's costs, refusals and maximums.
 * StartGameWithSave writes the edited user info before the Game scene loads it. Most tests end
 * with NoExceptions, so an error thrown in any frame fails them.
 */
using System.Linq;
using Stubs;
using UnityEngine;
using Xunit;

public class GameTests : GameTest
{
    [Fact]
    public void FromTheIntroTheCityShowsItsHudAndTheFirstGameTip()
    {
        Load( "Intro" );
        // Three seconds let the intro's plug-ins answer so the tap is taken, and eight more cover
        // the loading into Game.
        Frames( 3 );
        Tap();
        Frames( 8 );
        Assert.Equal( "Game", Engine.LoadedScene );
        Assert.Equal( "0", Label( "UILabelTotalGold" ) );
        Assert.Equal( "1", Label( "UILabelCityLevel" ) );
        Assert.Equal( "Player", Label( "UILabelUserName" ) );
        Assert.Equal( "15", Label( "UILabelUserRubyPoint" ) );
        Assert.Equal( "8", Label( "UILabelUserArdorPoint" ) );
        Assert.Equal( "5", Label( "UILabelAutoCount" ) );
        Assert.Equal( "5", Label( "FestivalCount" ) );
        Assert.Equal( "2", Label( "MayerBank/ArdorText" ) );
        // On a first login the game tip is open over the city.
        Assert.True( Find<UIGameTip>().gameObject.activeSelf );
        NoExceptions();
    }

    [Fact]
    public void ClosingTheGameTipGivesTapsAndVehiclesBack()
    {
        Load( "Game" );
        Frames( 3 );
        // While the tip is still open, a tap earns nothing and no vehicle has been sent.
        Tap();
        Assert.Equal( 0, User.TotalGold );
        Assert.Empty( SingletonMonoBehaviour<GameManager>.Instance.VehicleManager.m_VehicleList );

        Click( "UIGameTip/CloseButton" );
        Frames( 1 );
        long tapGold = SingletonMonoBehaviour<GameManager>.Instance.VehicleManager.GetTapGold();
        Assert.True( tapGold > 0 );
        Tap();
        // Gold starts at 0, so after one tap the label shows exactly one tap's gold.
        Assert.Equal( tapGold.ToString(), Label( "UILabelTotalGold" ) );
        NoExceptions();
    }

    [Fact]
    public void VehiclesPayTaxIntoTheGoldAndRaiseThePopulation()
    {
        StartGame();
        Frames( 10 );
        // Ten seconds of tax give 10 gold and 10 EXP, and the population label reads 20.
        Assert.Equal( 10, User.TotalGold );
        Assert.Equal( 10, User.EXP );
        Assert.Equal( "20", Label( "UILabelPopulation" ) );
        string[] vehicles = Printed( "vehicle" );
        Assert.StartsWith( "vehicle Car01 at (", vehicles[0] );
        Frames( 1 );
        // One second later the printed vehicle lines differ, so the vehicles are moving.
        Assert.NotEqual( vehicles, Printed( "vehicle" ) );
        NoExceptions();
    }

    [Fact]
    public void TapOnAMenuBlockEarnsNothing()
    {
        StartGame();
        Frames( 1 );
        Tap( "TapBlockTopMenu" );
        Assert.Equal( 0, User.TotalGold );
    }

    [Fact]
    public void CityLevelUpGrowsABuildingAndMovesTheHud()
    {
        StartGameWithSave( user => { user.TotalGold = 100; user.EXP = 40; } );
        Assert.Null( Label( "Building2/Build" ) );
        Click( "UIButtonUpgrade" );
        Click( "UpgradeCity" );
        Assert.Equal( 2, User.CityLevel );
        // Going from level 1 to 2 costs 30 gold: 100 − 30 = 70.
        Assert.Equal( 70, User.TotalGold );
        Assert.Equal( "2", Label( "UILabelCityLevel" ) );
        Assert.Equal( "LV 2", Label( "UpgradeCity/UILabelLevel" ) );

        Click( "UIUpgrade/CloseButton" );
        // The new building and the mayor bank's ardor text of 4 show only after the upgrade window
        // is closed and two seconds pass.
        Frames( 2 );
        Assert.Equal( "Building2", Label( "Building2/Build" ) );
        Assert.Equal( "4", Label( "MayerBank/ArdorText" ) );
        Assert.Equal( 1, SingletonMonoBehaviour<GameManager>.Instance.VehicleManager.m_TrainLaneNumber );
        NoExceptions();
    }

    [Fact]
    public void ReachingANewCameraPointMovesTheCamera()
    {
        StartGameWithSave( user => { user.TotalGold = 1000; user.EXP = 250; user.CityLevel = 5; } );
        Camera camera = SingletonMonoBehaviour<GameManager>.Instance.CameraController.m_Camera;
        Assert.Equal( new Vector3( 0f, 10f, -10f ), camera.transform.position );
        Click( "UIButtonUpgrade" );
        Click( "UpgradeCity" );
        Click( "UIUpgrade/CloseButton" );
        Frames( 2 );
        // Going from level 5 to 6 moves the camera from (0, 10, −10) to (0, 15, −15).
        Assert.Equal( new Vector3( 0f, 15f, -15f ), camera.transform.position );
    }

    [Fact]
    public void UpgradeRowsAnswerShortageAndMaxMessages()
    {
        StartGameWithSave( user => { user.EXP = 40; } );
        Click( "UIButtonUpgrade" );
        Click( "UpgradeCity" );
        Assert.Equal( "Not enough gold.", Label( "UITextMessage/UILabelText" ) );
        Click( "UITextMessage/OKButton" );
        Click( "UpgradePR" );
        Assert.Equal( "Not enough gold.", Label( "UITextMessage/UILabelText" ) );
        Click( "UITextMessage/OKButton" );

        User.TotalGold = 100000;
        User.EXP = 0;
        // With plenty of gold but 0 EXP, the city upgrade is refused for population; the first PR
        // click goes through, and the second is refused for the city level.
        Click( "UpgradeCity" );
        Assert.Equal( "Not enough population.", Label( "UITextMessage/UILabelText" ) );
        Click( "UITextMessage/OKButton" );
        Click( "UpgradePR" );
        Click( "UpgradePR" );
        Assert.Equal( "The city level is too low.", Label( "UITextMessage/UILabelText" ) );
        Click( "UITextMessage/OKButton" );
        User.CityLevel = 15;
        // The loop stops at the first message, or at level 10 so it cannot spin forever; the
        // message it expects is the PR-level cap on the tap booster.
        while( User.TapBoosLevel < 10 && Label( "UITextMessage/UILabelText" ) == null )
            Click( "UpgradeTap" );
        Assert.Equal( "The PR level is too low.", Label( "UITextMessage/UILabelText" ) );
        NoExceptions();
    }

    [Fact]
    public void BoostersAndStockLevelRiseAndStopAtTheirMax()
    {
        StartGameWithSave( user => { user.TotalGold = 10000000; user.CityLevel = 15; user.PRLevel = 12; } );
        Click( "UIButtonUpgrade" );
        Click( "UpgradeTap" );
        Assert.Equal( 2, User.TapBoosLevel );
        // The game's tap boost takes the table's booster value for level 2.
        Assert.Equal( SingletonMonoBehaviour<TableManager>.Instance.GetTapBoosterLevel( 2 ).Booster, SingletonMonoBehaviour<GameManager>.Instance.AdjustMent.TapBoost );
        Click( "UpgradeTax" );
        Assert.Equal( 2, User.TaxBoosLevel );
        Click( "UpgradeTimeResult" );
        Assert.Equal( 2, User.TimeResultLevel );
        while( User.TaxBoosLevel < 10 )
            Click( "UpgradeTax" );
        // The click past level 10 is refused as the highest level.
        Click( "UpgradeTax" );
        Assert.Equal( "Already at the highest level.", Label( "UITextMessage/UILabelText" ) );
        NoExceptions();
    }
}
