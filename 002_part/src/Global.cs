/*
 * Fixed first-login rewards, plus formulas that turn a city level into mayor bank and level-up
 * counts.
 */
using UnityEngine;

public class Global
{
    public const long FirstLoginRewardRuby = 15;
    public const long FirstLoginRewardAuto = 5;
    public const long FirstLoginRewardFestival = 5;
    public const long FirstLoginRewardArdor = 8;

    public static long GetMayorBankArdorCount( long cityLevel )
    {
        return (cityLevel * 2); 
    }

    public static long GetMayorBankAutoCount( long cityLevel )
    {
        // Integer division runs first, so FloorToInt only converts the result: level 7 gives 7 / 3
        // = 2, and level 9 gives 3.
        return Mathf.FloorToInt( cityLevel / 3 ); 
    }

    public static long GetMayorBankFestivalCount( long cityLevel )
    {
        return Mathf.FloorToInt( cityLevel / 10 );
    }

    public static long GetLevelUpAddArdorCount( long cityLevel )
    {
        // Grants one extra every third level: levels 3, 6 and 9 give 1, and so does level 0.
        if( (cityLevel % 3) == 0 )
            return 1; 
        else
            return 0; 
    }
}
