/*
 * Play-through tests for the timed parts of the game: the stock event, festivals and their shop,
 * auto-touch items, missions, city ruin and revival upgrades, notices, the review prompt and the
 * shake event. Most tests start from a save edited by StartWithSave, drive the game with clicks,
 * taps and elapsed frames, and then assert on the user's values, the AdjustMent values and label
 * text. Several tests step the game until a button re-enables or a count runs out, so the amount
 * of time that passes depends on the game. Tests that end with NoExceptions also expect the run to
 * have raised none.
 */
using System;
using System.Collections.Generic;
using Stubs;
using UnityEngine;
using Xunit;

public class TimedEventTests : GameTest
{
    /// <summary>
    /// Read through the GameManager singleton on every use rather than kept in a field.
    /// </summary>
    static AdjustMent Adjust { get { return SingletonMonoBehaviour<GameManager>.Instance.AdjustMent; } }

    /// <summary>A save at a later login: the welcome coupons received, today's missions given.</summary>
    static void StartWithSave( Action<UserInfo> edit )
    {
        StartGameWithSave( user =>
        {
            user.CouponUseage["AUTO_WELCOME01"] = true;
            user.CouponUseage["AUTO_WELCOME02"] = true;
            Missions( user, new[] { 2, 4, 6, 7 }, new long[4] );
            // Runs last so a test can override the defaults set above, as the new-day test does
            // with the mission day.
            edit( user );
        } );
    }

    static void Missions( UserInfo user, int[] list, long[] progress )
    {
        // The three mission lists are kept the same length: the completion list is built from the
        // mission list's length, and the caller passes an equal-length progress array.
        user.MissionList = new List<int>( list );
        user.MissionEffectList = new List<long>( progress );
        user.MissionCompleteList = new List<bool>( new bool[list.Length] );
        // Today's date at midnight marks the missions as already given today.
        user.MissionGivenDay = DateTime.Now.Date;
    }

    [Fact]
    public void StockEventFillsWithTimeThenPaysTheBoostedResult()
    {
        StartWithSave( user => user.RevivalTimeResultLevel = 3 );
        Click( "UIButtonTimeEvent" );
        Frames( 5 );
        Assert.False( UI.m_UIButtonTimeEvent.isEnabled );
        // Partway through the event the button stays disabled, the fill is about half and the coin
        // label shows a partial result of 14 to 18.
        Assert.InRange( UI.m_UISpriteTimeEvent.fillAmount, 0.45f, 0.55f );
        Assert.InRange( long.Parse( Label( "UICoinLabel2" ) ), 14, 18 );

        long gold = User.TotalGold;
        while( !UI.m_UIButtonTimeEvent.isEnabled )
        {
            // Gold is recorded before each step, so after the loop it holds the total from just
            // before the step that re-enabled the button; that step is expected to pay 33.
            gold = User.TotalGold;
            Engine.Step();
        }
        Assert.Equal( gold + 33, User.TotalGold );
        Assert.Equal( 1f, UI.m_UISpriteTimeEvent.fillAmount );
        NoExceptions();
    }

    [Fact]
    public void FestivalSpendsAPointAndBoostsTapsForItsTime()
    {
        StartWithSave( user => user.FestivalPoint = 1 );
        Click( "UIButtonFestival" );
        Assert.Equal( 0, User.FestivalPoint );
        Assert.Equal( 1, User.FestivalEXP );
        Assert.True( UI.m_FestivalLogo.activeSelf );
        Assert.Equal( "Festival x" + Adjust.FestivalRatio, Label( "UILableFestvialProgress" ) );
        Assert.InRange( Adjust.FestivalRatio, 2f, 3f );
        Assert.Equal( "FestivalBGM", BGM.clip.name );

        long gold = User.TotalGold;
        long tap = SingletonMonoBehaviour<GameManager>.Instance.VehicleManager.GetTapGold();
        Tap();
        // The boosted tap is the base tap gold times the ratio, with the cast dropping any
        // fraction.
        Assert.Equal( gold + (long)( tap * Adjust.FestivalRatio ), User.TotalGold );

        Frames( 16 );
        // By this point the festival is expected to have ended: the ratio is back to 1 and the
        // normal music plays again.
        Assert.Equal( 1f, Adjust.FestivalRatio );
        Assert.Equal( "GameBGM", BGM.clip.name );
        Assert.True( UI.m_UIButtonFestival.isEnabled );

        Click( "UIButtonFestivalLevelEffect" );
        Assert.Equal( "1", Label( "UIFestivalLevelEffect/UserCurrentLevel/Level" ) );
        Assert.Equal( "1", Label( "UIFestivalLevelEffect/UILabelFestivalLevel" ) );
        NoExceptions();
    }

    [Fact]
    public void WithNoPointsTheFestivalShopSellsThemForRubyAndForAnAd()
    {
        StartWithSave( user => user.Ruby = 10 );
        Click( "UIButtonFestival" );
        Click( "BuyFestvial01" );
        // The buy button only opens a confirmation; no ruby is taken until OK is pressed.
        Assert.Equal( 10, User.Ruby );
        Click( "UITextMessage/OKButton" );
        Assert.Equal( 3, User.FestivalPoint );
        // OK trades 3 ruby for 3 festival points and closes the festival screen.
        Assert.Equal( 7, User.Ruby );
        Assert.False( UI.m_UIFestival.gameObject.activeSelf );

        // Runs festivals until every point is spent, so the next open of the screen shows the shop
        // with no points.
        while( User.FestivalPoint > 0 )
        {
            Click( "UIButtonFestival" );
            Frames( 20 );
        }
        Click( "UIButtonFestival" );
        Click( "Adview" );
        Frames( 0.1f );
        // Watching the ad is expected to grant one or two points within a short time.
        Assert.InRange( User.FestivalPoint, 1, 2 );
        Assert.Equal( User.FestivalPoint.ToString(), Label( "FestivalCount" ) );
        Assert.False( UI.m_UIFestival.gameObject.activeSelf );
        NoExceptions();
    }

    [Fact]
    public void TapsGrantAutoItemsAndAutoTouchTapsByItselfAndChains()
    {
        StartGame();
        for( int i = 0; i < 50; i++ )
            Tap();
        // 50 taps from a fresh game are expected to earn 6 auto items.
        Assert.Equal( "6", Label( "UILabelAutoCount" ) );

        Click( "AutoContinueToggle" );
        Click( "UIButtonAutoTouch" );
        long gold = User.TotalGold;
        Frames( 10.5f );
        Assert.True( User.TotalGold > gold + 30 );
        // With the continue toggle on, the run is expected to use two items, one to start and one
        // chained, taking the count from 6 to 4.
        Assert.Equal( 4, User.AutoCount );
        Assert.False( UI.m_UIButtonAutoTouch.isEnabled );

        Click( "AutoContinueToggle" );
        Frames( 10 );
        // After the toggle is turned off, the current run ends without starting another, so the
        // count stays 4 and the button re-enables.
        Assert.Equal( 4, User.AutoCount );
        Assert.True( UI.m_UIButtonAutoTouch.isEnabled );
        NoExceptions();
    }

    [Fact]
    public void CompletedMissionsPopTheirRewardAndTheScreenShowsThem()
    {
        // The first mission is 2 short of a target at 48, so the test expects the two taps below
        // to complete it and show a Ruby 2 reward.
        StartWithSave( user => { user.TotalGold = 100; Missions( user, new[] { 1, 4, 5, 7 }, new long[] { 48, 1, 1, 0 } ); } );
        Frames( 1.5f );
        Tap();
        Tap();
        Assert.Equal( "[ffe400]Ruby 2[-]", Label( "UITextMessage/UILabelSubText" ) );
        Click( "UITextMessage/OKButton" );
        Assert.Equal( 2, User.Ruby );

        Click( "UIButtonUpgrade" );
        Click( "UpgradePR" );
        Assert.Equal( "Raise the PR level", Label( "UITextMessage/UILabelSubTitle" ) );
        Click( "UITextMessage/OKButton" );
        Click( "UIUpgrade/CloseButton" );
        Click( "UIButtonMission" );
        // Two of the four missions are complete: the tap mission and the one finished by the PR
        // upgrade.
        Assert.Equal( "2", Label( "UIMission/UILabelSucessCount" ) );
        Assert.Equal( "4", Label( "UIMission/UILabelTargetCount" ) );
        Assert.Equal( "Complete", Label( "UIButtonMission/UILabelComplete" ) );
        Assert.Equal( "1", Label( "UIButtonMission/UILabelEffectValue" ) );
        NoExceptions();
    }

    [Fact]
    public void AFestivalCountEventRuinsTheCityThenItRestartsAtLevelOne()
    {
        // A festival count of 4 makes the coming festival trigger the ruin event on a level 10
        // city.
        StartWithSave( user => { user.CityLevel = 10; user.Population = 500; user.FestivalCount = 4; user.FestivalPoint = 1; } );
        long ardor = User.PassionPoint;
        Click( "UIButtonFestival" );
        Frames( 20 );
        Assert.Equal( "City Ruined", Label( "UIImageMessage/UILabelTitle" ) );
        Assert.Equal( "10", Label( "UIImageMessage/UILabelCityLevelCount" ) );
        // The message shows the population at the moment of ruin, grown to between 500 and 600,
        // while the saved population is reset to 0.
        Assert.InRange( long.Parse( Label( "UIImageMessage/UILabelPopulationCount" ) ), 500, 600 );
        Assert.Equal( 0, User.Population );
        Assert.Equal( ardor + 20, User.PassionPoint );
        Assert.Equal( 3, User.AutoCount );
        // The point spent on the festival is back to 1 after the ruin.
        Assert.Equal( 1, User.FestivalPoint );
        Assert.Equal( 2, User.RevivalCount );
        Assert.Equal( 1, User.RevivalPoint );
        Assert.Contains( "[GooglePlay] ReportScore 55 on leaderboard-score", Log.ToString() );

        Click( "UIImageMessage/CloseButton" );
        Frames( 5 );
        // Closing the message reloads the Game scene, starting again at city level 1 with the
        // revival count shown.
        Assert.Equal( "Game", Engine.LoadedScene );
        Assert.Equal( "1", Label( "UILabelCityLevel" ) );
        Assert.Equal( "2", Label( "UILabelRevivalCount" ) );
        Assert.Equal( "The city fell. Let us build it again!", Label( "UILabelSimpleMessage" ) );
        NoExceptions();
    }

    [Fact]
    public void RevivalPointsBuyTheFiveUpgradesThatChangeBoostsAndDiscounts()
    {
        StartWithSave( user => user.RevivalPoint = 5 );
        Click( "UIButtonUpgrade" );
        foreach( string row in new[] { "RivivalUpCity", "RivivalUpPR", "RivivalUpTap", "RivivalUpTax", "RivivalUpTimeResult" } )
            Click( row );
        // Each upgrade costs one revival point here and gives a 0.05 value, so the five points are
        // all spent.
        Assert.Equal( 0, User.RevivalPoint );
        Assert.Equal( 0.05f, Adjust.RevivalCityCostSale );
        Assert.Equal( 0.05f, Adjust.RevivalPRCostSale );
        Assert.Equal( 0.05f, Adjust.RevivalTapBoost );
        Assert.Equal( 0.05f, Adjust.RevivalTaxBoost );
        Assert.Equal( 0.05f, Adjust.RevivalTimeResult );
        // 29 is the city upgrade cost shown after the 5% discount.
        Assert.Equal( "29", Label( "UpgradeCity/UILabelCost" ) );
        Assert.Equal( "0", Label( "UIResurrection/PointValue" ) );
        NoExceptions();
    }

    [Fact]
    public void NoticesCycleAndALevelUpForcesItsCaption()
    {
        StartWithSave( user => { user.TotalGold = 100; user.EXP = 40; } );
        Frames( 2 );
        // Notices follow a fixed order over time: the tap notice first, then after more time the
        // invest notice.
        Assert.Equal( "Tap the city to earn gold.", Label( "UILabelSimpleMessage" ) );
        Frames( 10 );
        Assert.Equal( "Invest your gold to grow the city.", Label( "UILabelSimpleMessage" ) );

        Click( "UIButtonUpgrade" );
        Click( "UpgradeCity" );
        Click( "UIUpgrade/CloseButton" );
        Frames( 1 );
        // The city upgrade is expected to override the notice cycle with the level-up caption.
        Assert.Equal( "The city has grown!", Label( "UILabelSimpleMessage" ) );
        NoExceptions();
    }

    [Fact]
    public void ReachingTheReviewLevelAsksForAReviewThatRewardsArdor()
    {
        StartWithSave( user => { user.CityLevel = 29; user.EXP = 1000000; user.TotalGold = 1000000; } );
        Click( "UIButtonUpgrade" );
        Click( "UpgradeCity" );
        // Upgrading from level 29 is expected to raise the review prompt.
        Assert.Equal( "Enjoying the game? Please leave a review.", Label( "UITextMessage/UILabelText" ) );
        Click( "UITextMessage/OKButton" );
        Assert.Contains( "OpenURL", Log.ToString() );
        Frames( 2.5f );
        // Ardor is read before pressing OK because the reward is only credited when the thank-you
        // message is confirmed.
        long ardor = User.PassionPoint;
        Assert.Equal( "Thank you! Your reward: Ardor 20", Label( "UITextMessage/UILabelText" ) );
        Click( "UITextMessage/OKButton" );
        Assert.Equal( ardor + 20, User.PassionPoint );
        NoExceptions();
    }

    [Fact]
    public void FestivalExpRaisesTheLevelAndTheRestCarriesOver()
    {
        StartWithSave( user => { user.FestivalPoint = 1; user.FestivalEXP = 3; } );
        Click( "UIButtonFestival" );
        Assert.Equal( 2, User.FestivalLevel );
        Assert.True( UI.m_FestivalLevelUp.activeSelf );
        Assert.Equal( "2", Label( "UILabelFestivalLevel" ) );
        // One festival adds 1 EXP, making 4; 4 less the 2 needed for the first level leaves 2, and
        // the 2/3 slider shows that the second level needs 3.
        Assert.Equal( 2, User.FestivalEXP );
        Assert.Equal( 2f / 3f, UI.m_UISliderFestivalExp.value, 3 );
    }

    [Fact]
    public void AtTheLastFestivalLevelFullExpKeepsTheLevel()
    {
        StartWithSave( user => { user.FestivalPoint = 1; user.FestivalLevel = 10; user.FestivalEXP = 999998; } );
        Click( "UIButtonFestival" );
        // At level 10 the EXP reaches its limit but the level is not raised any further.
        Assert.Equal( 10, User.FestivalLevel );
        Assert.Equal( "10", Label( "UILabelFestivalLevel" ) );
        NoExceptions();
    }

    [Fact]
    public void AutoItemConditionShrinksByAGrowingStepEachLevel()
    {
        // 50 taps less 5 a level above the first, less 1 + 2 for the levels above the second.
        StartWithSave( user => user.AutoConditionLevel = 4 );
        Assert.Equal( "32", Label( "UILabelAutoCondition" ) );
    }

    [Fact]
    public void ANewDayGivesNewMissionsAndPopsTheirScreen()
    {
        StartWithSave( user =>
        {
            user.CityLevel = 3;
            Missions( user, new[] { 1, 3, 5, 7 }, new long[] { 50, 2, 5, 1 } );
            user.MissionCompleteList = new List<bool> { true, true, true, true };
            user.MissionGivenDay = DateTime.Now.Date.AddDays( -1 );
        } );
        Frames( 1.5f );
        // Yesterday's date makes the game hand out a fresh set of four missions for today, with
        // none complete.
        Assert.Equal( DateTime.Now.Date, User.MissionGivenDay );
        Assert.Equal( 4, User.MissionList.Count );
        Assert.DoesNotContain( true, User.MissionCompleteList );
        Assert.Equal( "0", Label( "UIMission/UILabelSucessCount" ) );
        for( int i = 0; i < 4; i++ )
            Assert.Equal( SingletonMonoBehaviour<TableManager>.Instance.GetMission( User.MissionList[i] ).Effect == "CityLv" ? 3 : 0, User.MissionEffectList[i] );
    }

    static void Shake( float seconds )
    {
        // Holds a strong acceleration for the given time, then clears it and lets two more units
        // pass so the outcome can show.
        Input.Device.SetAxis( "Acceleration", 3f );
        Frames( seconds );
        Input.Device.SetAxis( "Acceleration", 0f );
        Frames( 2 );
    }

    [Fact]
    public void AnEventAtProbabilityZeroNeverRuinsAndAtOneAlways()
    {
        StartWithSave( user => { } );
        TBEvent gyro = SingletonMonoBehaviour<TableManager>.Instance.GetEvent( "Event04" );
        // Changes the table entry in place; the test expects the game to read this same object
        // when it rolls the event.
        gyro.Probability = 0f;
        Shake( 1 );
        // With probability 0 even a full second of shaking leaves the revival count at 1.
        Assert.Equal( 1, User.RevivalCount );

        gyro.Probability = 1f;
        Shake( 0.2f );
        // With probability 1 a short shake is enough to ruin the city and raise the revival count.
        Assert.Equal( 2, User.RevivalCount );
        Assert.Equal( "The ground shook!", Label( "UIImageMessage/UILabelAnimText" ) );
    }

    [Fact]
    public void ARevivalUpgradeStopsAtItsMax()
    {
        StartWithSave( user => user.RevivalPoint = 6 );
        Click( "UIButtonUpgrade" );
        for( int i = 0; i < 5; i++ )
            Click( "RivivalUpTax" );
        Assert.Equal( 5, User.RevivalTaxBoosterLevel );
        // The upgrade reaches its top level of 5 with 2 of the 6 points left, and the last click
        // is refused with the highest-level message.
        Assert.Equal( 2, User.RevivalPoint );
        Assert.Equal( 0.2f, Adjust.RevivalTaxBoost );
        Assert.Equal( "Already at the highest level.", Label( "UITextMessage/UILabelText" ) );
    }
}
