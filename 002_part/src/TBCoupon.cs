/*
 * Holds one coupon row as plain fields; System is imported for the DateTime type of StartTime and
 * EndTime.
 */
using System;

/// <summary>One row of the coupon table.</summary>
public class TBCoupon
{
    public int Idx;
    public string CouponCode;
    public string CouponType;
    public DateTime StartTime;
    public DateTime EndTime;
    public string ItemType;
    public string ItemCode;
    public long ItemValue;
    public string Caption;
    public int CaptionOrder;
}
