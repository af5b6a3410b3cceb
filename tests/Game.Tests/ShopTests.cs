/*
 * Buys in the Game scene's ardor, vehicle, count and package shops and checks prices, what each
 * purchase credits, refusals, the screens shown at set popup counts, and ad cooldowns. Every test
 * starts from an edited save and waits for the intro's product list. Store purchases are answered
 * by AndroidDevice.PurchaseAnswer; where a test leaves it unset, the purchase is logged as not
 * paid.
 */
using System;
using System.Linq;
using Stubs;
using Xunit;

public class ShopTests : GameTest
{
    static GameManager Manager { get { return SingletonMonoBehaviour<GameManager>.Instance; } }

    /// <summary>The Game scene from an edited save, after the intro's plug-ins answered (the store's product list).</summary>
    static void StartAfterIntro( Action<UserInfo> edit )
    {
        StartGameWithSave( edit );
        Frames( 1.5f );
    }

    /// <summary>A row's purchase asked and agreed to, and its result message (when it has one) closed.</summary>
    static void Buy( string row, bool result = true )
    {
        Click( row );
        Click( "UITextMessage/OKButton" );
        // Rows whose purchase ends without a result message pass false, so no extra OK is clicked.
        if( result )
            Click( "UITextMessage/OKButton" );
    }

    [Fact]
    public void ArdorShopSellsOnItsFourTabs()
    {
        StartAfterIntro( user => { user.PassionPoint = 63; user.Ruby = 40; } );
        Click( "UIButtonArdor" );
        Click( "UIArdor/CarParent/UIGridCar/ardor_car01" );
        // With 63 ardor and 40 rubies, the first car asks for 8 ardor.
        Assert.Equal( "Spend 8 ardor?", Label( "UITextMessage/UILabelSubText" ) );
        Click( "UITextMessage/OKButton" );
        Assert.Equal( "Purchased Red Coupe ", Label( "UITextMessage/UILabelSubText" ) );
        Click( "UITextMessage/OKButton" );
        Assert.Equal( "Owned", Label( "UIArdor/CarParent/UIGridCar/ardor_car01/UILabelMax" ) );

        Click( "UIArdor/UIButtonETC" );
        Buy( "UIArdor/ETCParent/UIGridETC/UIButtonArdorAutoBuy" );
        Buy( "UIArdor/ETCParent/UIGridETC/UIButtonArdorAuto", false );
        Buy( "UIArdor/ETCParent/UIGridETC/UIButtonArdorAuto 2", false );
        Buy( "UIArdor/ETCParent/UIGridETC/UIButtonArdorPoint", false );
        Buy( "UIArdor/ETCParent/UIGridETC/UIButtonArdorPointPluck" );
        // The five ETC rows raise the auto count to 5 and both auto levels to 2, turn on the ardor
        // additive and spend 10 of the 40 rubies; the ardor left lands somewhere from 5 to 15.
        Assert.Equal( 5, User.AutoCount );
        Assert.Equal( 2, User.AutoConditionLevel );
        Assert.Equal( 2, User.AutoTimeLevel );
        Assert.True( User.ArdorAdditive );
        Assert.Equal( 30, User.Ruby );
        Assert.InRange( User.PassionPoint, 5, 15 );

        Click( "UIArdor/UIButtonRuby" );
        Assert.Equal( "$0.99", Label( "UIArdor/RubyParent/UIGridRuby/UIButtonBuyRuby/UILabelCostPoint" ) );
        Assert.Equal( "$1.99", Label( "UIArdor/RubyParent/UIGridRuby/UIButtonNoAd/UILabelCostPoint" ) );
        Assert.Equal( "2", Label( "UIArdor/RubyParent/UIGridRuby/UIButton_AD_Ruby/UILabelCostPoint" ) );
        Frames( 1 );
        // One frame later, the bought car drives as the only ardor vehicle.
        Assert.Single( Manager.VehicleManager.m_ArdorVehicleList );
        NoExceptions();
    }

    [Fact]
    public void VehicleShopMarksWhatCanBeBoughtAndBoughtVehiclesDriveFromTheirCityLevel()
    {
        // Gold 30 and EXP 30 are what the level 2 city upgrade needs at the end; the city level-up
        // test shows the same 30-gold cost.
        StartAfterIntro( user => { user.PassionPoint = 28; user.TotalGold = 30; user.EXP = 30; } );
        Assert.Equal( "New", Label( "UIManager/VehicleNotice" ) );
        Click( "UIButtonShopVehicle" );
        Assert.Equal( "New", Label( "UIShopVehicle/CarNotice" ) );
        Assert.Equal( "New", Label( "UIShopVehicle/EtcVehicleNotice" ) );
        Buy( "UIShopVehicle/CarParent/UIGridCar/ardor_car01" );
        Click( "UIShopVehicle/UIButtonTSP" );
        // The train needs city level 2, so after the shop closes only the car drives, with 3 tap
        // coins and 10 tax coins.
        Assert.Equal( "2", Label( "ardor_train01/UILabelCityLevelLimitPoint" ) );
        Buy( "UIShopVehicle/TSPParent/UIGridTSP/ardor_train01" );
        Click( "UIShopVehicle/CloseButton" );
        Frames( 2 );
        // Two seconds after the shop closes, the HUD's New notice is gone.
        Assert.Null( Label( "UIManager/VehicleNotice" ) );
        VehicleController car = Manager.VehicleManager.m_ArdorVehicleList.Single();
        Assert.Equal( "ardor_car01", car.m_ArdorKey );
        Assert.Equal( 3, car.m_TapCoin );
        Assert.Equal( 10, car.m_TaxCoin );

        Click( "UIButtonUpgrade" );
        Click( "UpgradeCity" );
        Click( "UIUpgrade/CloseButton" );
        Frames( 2 );
        // Once the city reaches level 2, the bought train joins the ardor vehicles.
        Assert.Contains( Manager.VehicleManager.m_ArdorVehicleList, v => v.m_ArdorKey == "ardor_train01" );
        NoExceptions();
    }

    [Fact]
    public void CountShopPopsAtTheLoginAfterARuinAndSellsForTheStoreOrRubies()
    {
        // City level 40, Event05 progress at 1 and every coupon used, so no gift message gets in
        // the way of the count shop.
        StartAfterIntro( user =>
        {
            user.CityLevel = 40;
            user.Ruby = 5;
            user.EventProgress["Event05"] = 1f;
            foreach( string coupon in user.CouponUseage.Keys.ToList() )
                user.CouponUseage[coupon] = true;
        } );
        // The waits and closes step through the login's image and text messages until the count
        // shop shows 3 uses.
        Frames( 4 );
        Click( "UIImageMessage/CloseButton" );
        Frames( 6 );
        Click( "UITextMessage/OKButton" );
        Assert.Equal( "3", Label( "UIAcountShop/UILabelUseCount" ) );
        long ruby = User.Ruby;
        Click( "UIAcountShop/Goods1" );
        // A store good left unpaid is logged as such and leaves the rubies as they were.
        Frames( 0.1f );
        Assert.Contains( "purchase of count_ruby01 not paid", Log.ToString() );
        Assert.Equal( ruby, User.Ruby );

        long ardor = User.PassionPoint;
        // The ruby good swaps 5 rubies for 15 ardor and takes one of the count shop's uses; the
        // use-count label is gone after that.
        Buy( "UIAcountShop/Goods4", false );
        Assert.Equal( ardor + 15, User.PassionPoint );
        Assert.Equal( ruby - 5, User.Ruby );
        Assert.Equal( 1, User.CountShopUsedCount );
        Assert.Null( Label( "UIAcountShop/UILabelUseCount" ) );
        NoExceptions();
    }

    [Fact]
    public void PackageShopOpensAtItsPopupRatioWithTheSetsItemsAndBuysThroughTheStore()
    {
        StartAfterIntro( user => { } );
        // At a popup count of 14, the upgrade button shows the package shop instead of the upgrade
        // screen, which opens once the package shop closes.
        Manager.PopupCount = 14;
        Click( "UIButtonUpgrade" );
        Assert.Null( Find<UIUpgrade>() );
        Assert.Equal( "30", Label( "UIPackageShop/RubyValue" ) );
        Assert.Equal( "5", Label( "UIPackageShop/FestivalValue" ) );
        Assert.Equal( "30", Label( "UIPackageShop/ArdorValue" ) );
        Assert.Equal( "5", Label( "UIPackageShop/AutoTouchValue" ) );
        Click( "UIPackageShop/UIButtonBuyItem" );
        Frames( 0.1f );
        Assert.Contains( "purchase of onetime_set01 not paid", Log.ToString() );
        Click( "UIPackageShop/CloseButton" );
        Assert.NotNull( Find<UIUpgrade>() );
        NoExceptions();
    }

    [Fact]
    public void InterstitialShowsAtItsPopupRatioBeforeTheScreenOpens()
    {
        StartAfterIntro( user => { } );
        Manager.PopupCount = 9;
        // Player.Click is used without a step: at count 9 the interstitial shows and holds back
        // the ardor screen, which opens on the next step, after the ad has closed.
        Player.Click( "UIButtonArdor" );
        Assert.Equal( 1, Count( "Interstitial interstitial-unit Show" ) );
        Assert.Null( Find<UIArdor>() );
        Engine.Step();
        Assert.Equal( 1, Count( "Interstitial interstitial-unit closed" ) );
        Assert.NotNull( Find<UIArdor>() );
        NoExceptions();
    }

    [Fact]
    public void PaidPurchasesCreditRubiesTheSetAndRemoveAdsWithTheirTransactions()
    {
        StartAfterIntro( user => { } );
        // From here on, every store purchase is paid.
        AndroidDevice.PurchaseAnswer = product => true;
        Click( "UIButtonArdor" );
        Click( "UIArdor/UIButtonRuby" );
        Click( "UIArdor/RubyParent/UIGridRuby/UIButtonBuyRuby" );
        Click( "UIArdor/RubyParent/UIGridRuby/UIButtonNoAd" );
        Frames( 0.1f );
        // The ruby pack gives 10; removing ads hides the banner and the row's price, and the
        // interstitial at count 9 no longer shows.
        Assert.Equal( 10, User.Ruby );
        Assert.True( Game.m_NoAd );
        Assert.Contains( "[AdMob] Banner banner-unit Hide", Log.ToString() );
        Assert.Null( Label( "UIButtonNoAd/UILabelCostPoint" ) );
        Click( "UIArdor/CloseButton" );
        Manager.PopupCount = 9;
        Click( "UIButtonArdor" );
        Assert.Equal( 0, Count( "Interstitial interstitial-unit Show" ) );
        Assert.NotNull( Find<UIArdor>() );

        Click( "UIArdor/CloseButton" );
        Manager.PopupCount = 14;
        long festival = User.FestivalPoint;
        Click( "UIButtonArdor" );
        Click( "UIPackageShop/UIButtonBuyItem" );
        Frames( 0.1f );
        // The set adds 45 rubies on top of the 10, plus 30 ardor, 5 autos and 5 festival points;
        // the ardor screen the click was for then opens, and the three paid purchases log three
        // transactions.
        Assert.Equal( 10 + 30 + 15, User.Ruby );
        Assert.Equal( 30, User.PassionPoint );
        Assert.Equal( 5, User.AutoCount );
        Assert.Equal( festival + 5, User.FestivalPoint );
        Assert.True( Game.m_BoughtPackage01 );
        Assert.NotNull( Find<UIArdor>() );
        Assert.Equal( 3, Count( "LogTransaction" ) );
        NoExceptions();
    }

    [Fact]
    public void ShortOfArdorOrRubiesTheShopTellsHowMuchIsMissingAlsoWhenItDroppedBeforeOK()
    {
        // The worked costs are the second car at 20 rubies (15 + 5), the first car at 8 ardor and
        // the train at 20 ardor (5 + 15).
        StartAfterIntro( user => { user.PassionPoint = 8; user.Ruby = 15; } );
        Click( "UIButtonShopVehicle" );
        Click( "ardor_car02" );
        Assert.Equal( "You need 5 more rubies.", Label( "UITextMessage/UILabelText" ) );
        Click( "UITextMessage/OKButton" );
        Click( "ardor_car01" );
        // The ardor drops between the question and OK, and the cost is checked again at OK, so 8 −
        // 5 = 3 is reported and nothing is bought.
        User.PassionPoint = 5;
        Click( "UITextMessage/OKButton" );
        Assert.Equal( "You need 3 more ardor.", Label( "UITextMessage/UILabelText" ) );
        Assert.Empty( User.ArdorCarList );
        Click( "UITextMessage/OKButton" );

        Click( "UIShopVehicle/UIButtonTSP" );
        Click( "ardor_train01" );
        Assert.Equal( "You need 15 more ardor.", Label( "UITextMessage/UILabelText" ) );
        NoExceptions();
    }

    [Fact]
    public void WhatIsOwnedOrAtItsMaxLevelIsRefused()
    {
        StartAfterIntro( user =>
        {
            user.PassionPoint = 100;
            user.ArdorCarList.Add( "ardor_car01" );
            user.ArdorAdditive = true;
            // Level 5 is the auto condition maximum, which the row shows as Max Level.
            user.AutoConditionLevel = 5;
        } );
        Click( "UIButtonArdor" );
        Click( "ardor_car01" );
        Assert.Equal( "Already purchased.", Label( "UITextMessage/UILabelText" ) );
        Click( "UITextMessage/OKButton" );
        Click( "UIArdor/UIButtonETC" );
        Assert.Equal( "Max Level", Label( "UIButtonArdorAuto/UILabelMax" ) );
        Click( "UIButtonArdorAuto" );
        Assert.Equal( "Already at the highest level.", Label( "UITextMessage/UILabelText" ) );
        Click( "UITextMessage/OKButton" );
        Click( "UIButtonArdorPoint" );
        Assert.Equal( "Already purchased.", Label( "UITextMessage/UILabelText" ) );
        // None of the three refusals spent any ardor.
        Assert.Equal( 100, User.PassionPoint );
        NoExceptions();
    }

    [Fact]
    public void AdRewardsWaitForTheirCooldown()
    {
        // With AdViewRubyGetTime 120 seconds back, the ruby ad countdown reads 8:00 (7:59 once a
        // second ticks), ten minutes less those 120 seconds; meanwhile the test expects clicking
        // the row to throw.
        StartAfterIntro( user => user.AdViewRubyGetTime = UnbiasedTime.Instance.Now().AddSeconds( -120 ) );
        Click( "UIButtonArdor" );
        Click( "UIArdor/UIButtonRuby" );
        Assert.Matches( "^(7:59|8:00)$", Label( "UIButton_AD_Ruby/UILabelCountDown" ) );
        Assert.Throws<ArgumentException>( () => Click( "UIButton_AD_Ruby" ) );

        Click( "UIArdor/UIButtonETC" );
        Click( "UIButton_AD_Ardor" );
        Frames( 0.1f );
        Assert.Equal( 3, User.PassionPoint );
        // Watching the ardor ad gives 3 ardor and starts a five-minute countdown.
        Assert.Matches( "^(4:59|5:00)$", Label( "UIButton_AD_Ardor/UILabelCountDown" ) );
        Assert.Throws<ArgumentException>( () => Click( "UIButton_AD_Ardor" ) );
        NoExceptions();
    }
}
