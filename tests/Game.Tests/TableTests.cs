using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TableTests : GameTest
{
    static TableManager Tables { get { return SingletonMonoBehaviour<TableManager>.Instance; } }

    [Fact]
    public void CaptionFollowsStoredLanguageUnlessOneIsGiven()
    {
        Tables.Language = "US";
        Assert.Equal( "Touch to start", Tables.GetCaption( "Intro_StartToTouch" ) );
        Assert.Equal( "Touch to start [KR]", Tables.GetCaption( "Intro_StartToTouch", "KR" ) );
        Assert.Equal( "Touch to start", Tables.GetCaption( "Intro_StartToTouch", "FR" ) );
        Assert.Equal( string.Empty, Tables.GetCaption( "NoSuchCaption" ) );
    }

    [Fact]
    public void FirstCaptionStoresTheSystemLanguage()
    {
        Environment.SetEnvironmentVariable( "UNITY_SYSTEM_LANGUAGE", "Japanese" );
        Assert.Equal( "NONE", Tables.Language );
        Assert.Equal( "Touch to start [JP]", Tables.GetCaption( "Intro_StartToTouch" ) );
        Assert.Equal( "JP", PlayerPrefs.GetString( "Language" ) );
    }

    [Fact]
    public void CouponTextIsParsedAndEmptyTextKeepsTheEarlierCoupons()
    {
        string text = "IDX\tCouponCode\tCouponType\tStartTime\tEndTime\tItemType\tItemCode\tItemValue\tCaption\tCaptionOrder\r\n"
            + "7\tHELLO\tInput\t202401021530\t203012312359\tItem\tRuby\t5\tCoupon_Title_Gift\t1\r\n";
        Assert.True( Tables.LoadCouponTable( text ) );
        TBCoupon coupon = Tables.GetCouponByCouponCode( "HELLO" );
        Assert.Equal( new DateTime( 2024, 1, 2, 15, 30, 0 ), coupon.StartTime );
        Assert.Equal( 5, coupon.ItemValue );

        Assert.False( Tables.LoadCouponTable( string.Empty ) );
        Assert.Equal( 7, Tables.GetCouponList().Single().Idx );
    }

    [Fact]
    public void MayorBankCountsAndLevelUpArdor()
    {
        Assert.Equal( 14, Global.GetMayorBankArdorCount( 7 ) );
        Assert.Equal( 2, Global.GetMayorBankAutoCount( 7 ) );
        Assert.Equal( 0, Global.GetMayorBankFestivalCount( 9 ) );
        Assert.Equal( 1, Global.GetMayorBankFestivalCount( 10 ) );
        Assert.Equal( 1, Global.GetLevelUpAddArdorCount( 9 ) );
        Assert.Equal( 0, Global.GetLevelUpAddArdorCount( 10 ) );
    }

    [Fact]
    public void LocalTextLabelShowsItsCaptionAfterStart()
    {
        Load( "Intro" );
        Assert.Equal( "CITY LV", Label( "UILabelIntroTitle" ) );
    }
}
