using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads a sheet of the coupon document (tab-separated text) from the web and hands it to
/// TableManager.LoadCouponTable; GameManager.LoadCouponTable tells whether that worked.
/// </summary>
public static class GoSheets
{
    public static void GetGoogleDocText( string url, string name )
    {
        SingletonMonoBehaviour<GameManager>.Instance.StartCoroutine( LoadSheet( url, name ) );
    }

    private static IEnumerator LoadSheet( string url, string name )
    {
        WWW www = new WWW( url + "?sheet=" + WWW.EscapeURL( name ) );
        yield return www;

        if( !string.IsNullOrEmpty( www.error ) )
        {
            MUtil.LogError( "Sheet Error : " + name + " " + www.error );
            yield break;
        }

        if( name == "Coupon" )
        {
            SingletonMonoBehaviour<GameManager>.Instance.LoadCouponTable = SingletonMonoBehaviour<TableManager>.Instance.LoadCouponTable( www.text );
            AddCouponUseage();
        }
    }

    /// <summary>
    /// Gives the save a use flag (not used) for each loaded coupon it does not know yet.
    /// </summary>
    public static void AddCouponUseage()
    {
        if( !SingletonMonoBehaviour<GameManager>.Instance.LoadCouponTable )
            return;

        Dictionary<string, bool> useage = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.CouponUseage;
        foreach( TBCoupon coupon in SingletonMonoBehaviour<TableManager>.Instance.GetCouponList() )
        {
            if( !useage.ContainsKey( coupon.CouponCode ) )
                useage.Add( coupon.CouponCode, false );
        }
    }
}
