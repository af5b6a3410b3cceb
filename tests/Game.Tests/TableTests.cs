/*
 * Tests for the lookup and parsing done by TableManager and the Global helpers, each read from its
 * static accessor. They cover captions chosen by stored, given or system language, float cells
 * read under a decimal-comma culture, a patch zip that replaces only its own tables, coupon text
 * parsing, mayor-bank and level-up counts, and a label filled in when a scene starts. Each test
 * sets the state it checks within its own body.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using Xunit;

public class TableTests : GameTest
{
    /// <summary>
    /// Reads the singleton on every access rather than caching it, so each use sees the instance
    /// current at that moment.
    /// </summary>
    static TableManager Tables { get { return SingletonMonoBehaviour<TableManager>.Instance; } }

    [Fact]
    public void CaptionFollowsStoredLanguageUnlessOneIsGiven()
    {
        Tables.Language = "US";
        Assert.Equal( "Touch to start", Tables.GetCaption( "Intro_StartToTouch" ) );
        // An explicit language argument overrides the stored one for this call only.
        Assert.Equal( "Touch to start [KR]", Tables.GetCaption( "Intro_StartToTouch", "KR" ) );
        // FR yields the same text as US, so the test expects a language without its own text to
        // give that same text.
        Assert.Equal( "Touch to start", Tables.GetCaption( "Intro_StartToTouch", "FR" ) );
        // An unknown key is expected to give an empty string, not null or an exception.
        Assert.Equal( string.Empty, Tables.GetCaption( "NoSuchCaption" ) );
    }

    [Fact]
    public void FirstCaptionStoresTheSystemLanguage()
    {
        // Set before the first caption lookup, because the test expects that lookup, with no
        // language stored yet ("NONE"), to choose JP and save it under the "Language" preference.
        Environment.SetEnvironmentVariable( "UNITY_SYSTEM_LANGUAGE", "Japanese" );
        Assert.Equal( "NONE", Tables.Language );
        Assert.Equal( "Touch to start [JP]", Tables.GetCaption( "Intro_StartToTouch" ) );
        Assert.Equal( "JP", PlayerPrefs.GetString( "Language" ) );
    }

    [Fact]
    public void FloatCellsReadTheSameInARegionWithADecimalComma()
    {
        CultureInfo region = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, so a table cell such as 0.02 must still read as
        // 0.02f and not as a different number.
        CultureInfo.CurrentCulture = new CultureInfo( "de-DE" );
        try
        {
            Assert.Equal( 0.02f, Tables.GetCityLevel( 2 ).TapBooster );
        }
        finally
        {
            // Restored in finally so a failed assertion does not leave the German culture in place
            // for later tests.
            CultureInfo.CurrentCulture = region;
        }
    }

    [Fact]
    public void APatchZipReplacesTheTablesItHoldsAndKeepsTheOthers()
    {
        MemoryStream zip = new MemoryStream();
        // The archive is password protected, so the test expects LoadPatchData to open it with
        // that same password.
        using( ZipOutputStream stream = new ZipOutputStream( zip ) { Password = "1234" } )
        {
            stream.PutNextEntry( new ZipEntry( "Table/Festival_Lv.txt" ) );
            // One tab-separated header row and one data row, each ending in CRLF; the EXP column
            // holds 9.
            byte[] text = Encoding.UTF8.GetBytes( "IDX\tEXP\tRatio_Min\tRatio_Max\tTime_Min\tTime_Max\tAD_ResultCount_Min\tAD_ResultCount_Max\r\n1\t9\t2\t3\t10\t15\t1\t2\r\n" );
            stream.Write( text, 0, text.Length );
        }
        // Disposing the zip stream above finishes the archive; MemoryStream.ToArray still works
        // after that stream is closed.
        Tables.LoadPatchData( zip.ToArray() );
        Assert.Equal( 9, Tables.GetFestivalLevelList().Single().Exp );
        // The city level table is not in the zip and is expected to keep its earlier value.
        Assert.Equal( 0.02f, Tables.GetCityLevel( 2 ).TapBooster );
    }

    [Fact]
    public void CouponTextIsParsedAndEmptyTextKeepsTheEarlierCoupons()
    {
        // Times are written as yyyyMMddHHmm, so 202401021530 reads as 2 January 2024, 15:30.
        string text = "IDX\tCouponCode\tCouponType\tStartTime\tEndTime\tItemType\tItemCode\tItemValue\tCaption\tCaptionOrder\r\n"
            + "7\tHELLO\tInput\t202401021530\t203012312359\tItem\tRuby\t5\tCoupon_Title_Gift\t1\r\n";
        Assert.True( Tables.LoadCouponTable( text ) );
        TBCoupon coupon = Tables.GetCouponByCouponCode( "HELLO" );
        Assert.Equal( new DateTime( 2024, 1, 2, 15, 30, 0 ), coupon.StartTime );
        Assert.Equal( 5, coupon.ItemValue );

        // Empty text is expected to return false and leave the coupon list loaded just before it
        // in place.
        Assert.False( Tables.LoadCouponTable( string.Empty ) );
        Assert.Equal( 7, Tables.GetCouponList().Single().Idx );
    }

    [Fact]
    public void MayorBankCountsAndLevelUpArdor()
    {
        Assert.Equal( 14, Global.GetMayorBankArdorCount( 7 ) );
        Assert.Equal( 2, Global.GetMayorBankAutoCount( 7 ) );
        // The 9 and 10 pairs mark the level at which a festival count first appears and level-up
        // ardor stops.
        Assert.Equal( 0, Global.GetMayorBankFestivalCount( 9 ) );
        Assert.Equal( 1, Global.GetMayorBankFestivalCount( 10 ) );
        Assert.Equal( 1, Global.GetLevelUpAddArdorCount( 9 ) );
        Assert.Equal( 0, Global.GetLevelUpAddArdorCount( 10 ) );
    }

    [Fact]
    public void LocalTextLabelShowsItsCaptionAfterStart()
    {
        // The caption is expected to be set when the label starts, after the scene has loaded.
        Load( "Intro" );
        Assert.Equal( "CITY LV", Label( "UILabelIntroTitle" ) );
    }
}
