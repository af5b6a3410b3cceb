using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The player's save: UserInfo's public fields as MiniJSON text in a file under
/// persistentDataPath, read back into GameManager.UserInfo; also the tables' text.
/// The shipped game hid both behind a keyed cipher, which is not written here: Decrypt and
/// Encrypt hand the text on unchanged, so the tables and the save are plain text.
/// </summary>
public class DataManager
{
    private const string m_SaveFileName = "UserInfo.sav";
    private const string m_SaveKey = "SAVE_ENCRYPT_KEY_PLACEHOLDER";

    private string SavePath
    {
        get { return Path.Combine( Application.persistentDataPath, m_SaveFileName ); }
    }

    public string Decrypt( string text, string key, bool table, string salt )
    {
        return text;
    }

    public string Encrypt( string text, string key, bool table, string salt )
    {
        return text;
    }

    /// <summary>
    /// The save as written to the file (GooglePlayManager sends the same text to the cloud).
    /// </summary>
    public string SaveText()
    {
        Dictionary<string, object> json = new Dictionary<string, object>();
        foreach( FieldInfo field in typeof( UserInfo ).GetFields( BindingFlags.Public | BindingFlags.Instance ) )
            json.Add( field.Name, ToJson( field.GetValue( SingletonMonoBehaviour<GameManager>.Instance.UserInfo ) ) );

        return Encrypt( MiniJSON.Json.Serialize( json ), m_SaveKey, false, string.Empty );
    }

    public bool Save()
    {
        try
        {
            File.WriteAllText( SavePath, SaveText() );
            return true;
        }
        catch( Exception e )
        {
            MUtil.LogError( "Save Error : " + e.Message );
            return false;
        }
    }

    /// <summary>
    /// With empty text, reads the save file (no file gives a new UserInfo); otherwise takes the
    /// given text, a cloud copy. Answers whether a save was read.
    /// </summary>
    public bool Load( string text )
    {
        bool cloud = !string.IsNullOrEmpty( text );
        if( !cloud && File.Exists( SavePath ) )
            text = File.ReadAllText( SavePath );

        UserInfo userInfo = new UserInfo();
        Dictionary<string, object> json = null;
        if( !string.IsNullOrEmpty( text ) )
        {
            json = MiniJSON.Json.Deserialize( Decrypt( text, m_SaveKey, false, string.Empty ) ) as Dictionary<string, object>;
            if( json == null )
            {
                MUtil.LogError( "Load Error : the save is not readable" );
                if( cloud )
                    return false;
            }
        }

        if( json != null )
        {
            foreach( FieldInfo field in typeof( UserInfo ).GetFields( BindingFlags.Public | BindingFlags.Instance ) )
            {
                if( json.ContainsKey( field.Name ) )
                    field.SetValue( userInfo, FromJson( json[field.Name], field.FieldType ) );
            }
        }

        List<TBEvent> eventList = SingletonMonoBehaviour<TableManager>.Instance.GetEventList();
        if( eventList != null )
        {
            foreach( TBEvent tbEvent in eventList )
            {
                if( !userInfo.EventProgress.ContainsKey( tbEvent.Idx ) )
                    userInfo.EventProgress.Add( tbEvent.Idx, 0f );
            }
        }

        SingletonMonoBehaviour<GameManager>.Instance.UserInfo = userInfo;
        GoSheets.AddCouponUseage();
        return json != null;
    }

    private static object ToJson( object value )
    {
        if( value is DateTime )
            return ( (DateTime)value ).Ticks;

        if( value is IDictionary )
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            foreach( DictionaryEntry entry in (IDictionary)value )
                dic.Add( entry.Key.ToString(), ToJson( entry.Value ) );
            return dic;
        }

        if( value is IList )
        {
            List<object> list = new List<object>();
            foreach( object item in (IList)value )
                list.Add( ToJson( item ) );
            return list;
        }
        return value;
    }

    private static object FromJson( object value, Type type )
    {
        if( type == typeof( DateTime ) )
            return new DateTime( Convert.ToInt64( value ) );

        if( typeof( IDictionary ).IsAssignableFrom( type ) )
        {
            IDictionary dic = (IDictionary)Activator.CreateInstance( type );
            Type valueType = type.GetGenericArguments()[1];
            foreach( KeyValuePair<string, object> entry in (Dictionary<string, object>)value )
                dic.Add( entry.Key, FromJson( entry.Value, valueType ) );
            return dic;
        }

        if( typeof( IList ).IsAssignableFrom( type ) )
        {
            IList list = (IList)Activator.CreateInstance( type );
            Type itemType = type.GetGenericArguments()[0];
            foreach( object item in (List<object>)value )
                list.Add( FromJson( item, itemType ) );
            return list;
        }
        return Convert.ChangeType( value, type );
    }
}
