using System;
using System.Linq;
using Stubs;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
    static GameManager Manager { get { return SingletonMonoBehaviour<GameManager>.Instance; } }

    /// <summary>The Game scene from an edited save, after the intro's plug-ins answered (the store's product list).</summary>
    static void StartAfterIntro( Action<UserInfo> edit )
    {
        StartGameWithSave( user => { Frames( 1 ); edit( user ); } );
        Frames( 1.5f );
    }

    /// <summary>A row's purchase asked and agreed to, and its result message (when it has one) closed.</summary>
    static void Buy( string row, bool result = true )
    {
        Click( row );
        Click( "UITextMessage/OKButton" );
        if( result )
            Click( "UITextMessage/OKButton" );
    }

    [Fact]
    public void ArdorShopSellsOnItsFourTabs()
    {
        StartAfterIntro( user => { user.PassionPoint = 48; user.Ruby = 40; } );
        Click( "UIButtonArdor" );
        Click( "UIArdor/CarParent/UIGridCar/ardor_car01" );
        Assert.Equal( "Spend 8 ardor?", Label( "UITextMessage/UILabelSubText" ) );
        Click( "UITextMessage/OKButton" );
        Assert.Equal( "Purchased Red Coupe ", Label( "UITextMessage/UILabelSubText" ) );
        Click( "UITextMessage/OKButton" );
        Assert.Equal( "Owned", Label( "UIArdor/CarParent/UIGridCar/ardor_car01/UILabelMax" ) );

        Click( "UIArdor/UIButtonETC" );
        Buy( "UIArdor/ETCParent/UIGridETC/UIButtonArdorAutoBuy" );
        Buy( "UIArdor/ETCParent/UIGridETC/UIButtonArdorAuto", false );
        Buy( "UIArdor/ETCParent/UIGridETC/UIButtonArdorPoint", false );
        Buy( "UIArdor/ETCParent/UIGridETC/UIButtonArdorPointPluck" );
        Assert.Equal( 5, User.AutoCount );
        Assert.Equal( 2, User.AutoConditionLevel );
        Assert.True( User.ArdorAdditive );
        Assert.Equal( 30, User.Ruby );
        Assert.InRange( User.PassionPoint, 5, 15 );

        Click( "UIArdor/UIButtonRuby" );
        Assert.Equal( "$0.99", Label( "UIArdor/RubyParent/UIGridRuby/UIButtonBuyRuby/UILabelCostPoint" ) );
        Assert.Equal( "$1.99", Label( "UIArdor/RubyParent/UIGridRuby/UIButtonNoAd/UILabelCostPoint" ) );
        Assert.Equal( "2", Label( "UIArdor/RubyParent/UIGridRuby/UIButton_AD_Ruby/UILabelCostPoint" ) );
        Frames( 1 );
        Assert.Single( Manager.VehicleManager.m_ArdorVehicleList );
        NoExceptions();
    }

    [Fact]
    public void VehicleShopMarksWhatCanBeBoughtAndBoughtVehiclesDriveFromTheirCityLevel()
    {
        StartAfterIntro( user => { user.PassionPoint = 28; user.TotalGold = 30; user.EXP = 30; } );
        Assert.Equal( "New", Label( "UIManager/VehicleNotice" ) );
        Click( "UIButtonShopVehicle" );
        Assert.Equal( "New", Label( "UIShopVehicle/CarNotice" ) );
        Assert.Equal( "New", Label( "UIShopVehicle/EtcVehicleNotice" ) );
        Buy( "UIShopVehicle/CarParent/UIGridCar/ardor_car01" );
        Click( "UIShopVehicle/UIButtonTSP" );
        Assert.Equal( "2", Label( "ardor_train01/UILabelCityLevelLimitPoint" ) );
        Buy( "UIShopVehicle/TSPParent/UIGridTSP/ardor_train01" );
        Click( "UIShopVehicle/CloseButton" );
        Frames( 2 );
        Assert.Null( Label( "UIManager/VehicleNotice" ) );
        VehicleController car = Manager.VehicleManager.m_ArdorVehicleList.Single();
        Assert.Equal( "ardor_car01", car.m_ArdorKey );
        Assert.Equal( 3, car.m_TapCoin );
        Assert.Equal( 10, car.m_TaxCoin );

        Click( "UIButtonUpgrade" );
        Click( "UpgradeCity" );
        Click( "UIUpgrade/CloseButton" );
        Frames( 2 );
        Assert.Contains( Manager.VehicleManager.m_ArdorVehicleList, v => v.m_ArdorKey == "ardor_train01" );
        NoExceptions();
    }

    [Fact]
    public void CountShopPopsAtTheLoginAfterARuinAndSellsForTheStoreOrRubies()
    {
        StartAfterIntro( user =>
        {
            user.CityLevel = 15;
            user.Ruby = 5;
            user.EventProgress["Event05"] = 1f;
            foreach( string coupon in user.CouponUseage.Keys.ToList() )
                user.CouponUseage[coupon] = true;
        } );
        Frames( 4 );
        Click( "UIImageMessage/CloseButton" );
        Frames( 6 );
        Click( "UITextMessage/OKButton" );
        Assert.Equal( "3", Label( "UIAcountShop/UILabelUseCount" ) );
        long ruby = User.Ruby;
        Click( "UIAcountShop/Goods1" );
        Frames( 0.1f );
        Assert.Contains( "purchase of count_ruby01 not paid", Log.ToString() );
        Assert.Equal( ruby, User.Ruby );

        long ardor = User.PassionPoint;
        Buy( "UIAcountShop/Goods4", false );
        Assert.Equal( ardor + 15, User.PassionPoint );
        Assert.Equal( ruby - 5, User.Ruby );
        Assert.Equal( 1, User.CountShopUsedCount );
        Assert.Null( Label( "UIAcountShop/UILabelUseCount" ) );
        NoExceptions();
    }
}
