using System;
using UnityEngine;

/// <summary>
/// Helpers shared by the screens: NGUI button wiring, child lookups, weighted and ranged random
/// picks, and logging.
/// </summary>
public static class MUtil
{
    /// <summary>
    /// Adds receiver.method to the button's onClick once, with paramValue in its first parameter
    /// slot when paramType is given, and (with sound) the button sound before it.
    /// </summary>
    public static void AddNGUIButtonOnClickEvent( Component target, MonoBehaviour receiver, string method, Type paramType = null, object paramValue = null, bool sound = true )
    {
        UIButton button = target.GetComponent<UIButton>();
        if( button == null )
        {
            LogError( "No UIButton on " + target.name );
            return;
        }

        if( sound )
            EventDelegate.Add( button.onClick, new EventDelegate( SingletonMonoBehaviour<SoundManager>.Instance, "PlayOneShot" ) );

        EventDelegate eventDelegate = new EventDelegate( receiver, method );
        if( paramType != null && eventDelegate.parameters.Length > 0 )
        {
            EventDelegate.Parameter parameter = new EventDelegate.Parameter();
            parameter.value = paramValue;
            parameter.expectedType = paramType;
            eventDelegate.parameters[0] = parameter;
        }
        EventDelegate.Add( button.onClick, eventDelegate );
    }

    /// <summary>
    /// The child of that name: a direct child first, then the first match deeper down.
    /// </summary>
    public static Transform FindChild( Transform parent, string name )
    {
        Transform found = parent.Find( name );
        if( found != null )
            return found;

        foreach( Transform child in parent )
        {
            found = FindChild( child, name );
            if( found != null )
                return found;
        }
        return null;
    }

    public static T FindChildCompoenet<T>( Transform parent, string name ) where T : Component
    {
        Transform child = FindChild( parent, name );
        if( child == null )
        {
            LogError( "Not Exist Child : " + name );
            return null;
        }
        return child.GetComponent<T>();
    }

    /// <summary>
    /// Picks an index with the weight given for it; for example { 0.7, 0.3 } gives 1 three times
    /// in ten.
    /// </summary>
    public static int Choose( float[] probs )
    {
        float total = 0f;
        for( int i = 0; i < probs.Length; i++ )
            total += probs[i];

        float randomPoint = UnityEngine.Random.value * total;
        for( int i = 0; i < probs.Length; i++ )
        {
            if( randomPoint < probs[i] )
                return i;
            randomPoint -= probs[i];
        }
        return probs.Length - 1;
    }

    /// <summary>
    /// A whole number from min to max, both included.
    /// </summary>
    public static int RandomInt( int min, int max )
    {
        return UnityEngine.Random.Range( min, max + 1 );
    }

    /// <summary>
    /// A whole number from min to max, both included.
    /// </summary>
    public static long RandomLong( long min, long max )
    {
        if( max <= min )
            return min;
        return min + (long)( UnityEngine.Random.value * ( max - min + 1 ) ) % ( max - min + 1 );
    }

    public static void Log( string message )
    {
        Debug.Log( message );
    }

    public static void LogError( string message )
    {
        Debug.LogError( message );
    }
}
