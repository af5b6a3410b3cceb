/*
 * Builds in-memory lookup tables from encrypted, tab-separated text tables as soon as the
 * component wakes. Each Load…Table method gets raw text from GetTextAsset, either from Resources
 * under Table/ or from a named entry of a password-protected zip held in m_PatchData. It hands
 * that text to Analysis, which decrypts it, maps header names to column positions in
 * m_ParseColumnDic and stores the data rows in m_ParseLineList. The loader then reads each row
 * through the GetInt/GetLong/GetFloat/GetString helpers into a typed record keyed by its IDX.
 * Because every loader shares those two parse buffers, loads must run one after another, each
 * consuming its rows before the next Analysis call. Public getters answer by key, type, category
 * or highest index and log through MUtil when nothing matches, and captions resolve to the column
 * for the player's stored or detected language.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Text;
using UnityEngine;

/// <summary>
/// Single scene-wide instance reached through SingletonMonoBehaviour&lt;TableManager&gt;.Instance;
/// GetCaption writes the Language setting through that same instance.
/// </summary>
public class TableManager : SingletonMonoBehaviour<TableManager>
{
    /// <summary>
    /// Pairs a table's name with its raw text; an empty name and empty text together mean that no
    /// patch entry was found.
    /// </summary>
    private struct TableFileInfo
    {
        public string m_FileName;
        public string m_Data;

        public TableFileInfo( string fileName, string data )
        {
            m_FileName = fileName;
            m_Data = data;
        }
    }

    /// <summary>
    /// Key handed to DataManager.Decrypt for every table, including coupon text passed in from
    /// outside.
    /// </summary>
    private const string m_EncryptKey = "TABLE_ENCRYPT_KEY_PLACEHOLDER";

    private int m_MaxLevel;
    private int m_MaxTuneLevel;

    /// <summary>
    /// Name of the table currently being parsed, used only in the error messages built by the Get
    /// helpers.
    /// </summary>
    private string m_AnalysisTableName;
    /// <summary>
    /// While m_LoadPatchData is true, GetTextAsset reads from the zip bytes in m_PatchData instead
    /// of from Resources.
    /// </summary>
    private bool m_LoadPatchData = false;
    private byte[] m_PatchData = null;

    /// <summary>
    /// Each dictionary holds one table's rows keyed by its IDX column; the loaders clear and refill
    /// them, so a reload replaces the rows rather than merging them.
    /// </summary>
    Dictionary<int, TBCityLevel> m_TBCityLevelDic = new Dictionary<int, TBCityLevel>();
    Dictionary<int, TBPRLevel> m_TBPRLevelDic = new Dictionary<int, TBPRLevel>();
    Dictionary<int, TBTapBoosterLevel> m_TBTapboosterLevelDic = new Dictionary<int, TBTapBoosterLevel>();
    Dictionary<int, TBTaxBoosterLevel> m_TBTaxBoosterLevelDic = new Dictionary<int, TBTaxBoosterLevel>();
    Dictionary<int, TBTimeResult> m_TBTimeResultDic = new Dictionary<int, TBTimeResult>();
    Dictionary<string, TBEvent> m_TBEventDic = new Dictionary<string, TBEvent>();
    Dictionary<string, TBCaption> m_TBCaptionDic = new Dictionary<string, TBCaption>();
    Dictionary<int, TBRevival> m_TBRevivalDic = new Dictionary<int, TBRevival>();
    Dictionary<string, TBBasic> m_TBBasicDic = new Dictionary<string, TBBasic>();
    Dictionary<string, TBNPCCaption> m_TBNPCCaptionDic = new Dictionary<string, TBNPCCaption>();
    Dictionary<int, TBCoupon> m_TBCouponDic = new Dictionary<int, TBCoupon>();
    Dictionary<int, TBFestivalLevel> m_TBFestivalLevelDic = new Dictionary<int, TBFestivalLevel>();
    Dictionary<string, TBArdorVehicle> m_TBArdorShopVehicleDic = new Dictionary<string, TBArdorVehicle>();
    Dictionary<string, TBShop> m_TBShopDic = new Dictionary<string, TBShop>();
    Dictionary<string, TBSetArticle> m_TBSetArticleDic = new Dictionary<string, TBSetArticle>();
    Dictionary<int, TBMission> m_TBMissionDic = new Dictionary<int, TBMission>();

    public readonly bool m_Encrypt = true;

    /// <summary>
    /// Shared parse state written by Analysis: header name to column index, and the data rows below
    /// the header. Every loader reads both right after its own Analysis call, so a second Analysis
    /// before the rows are consumed would overwrite them.
    /// </summary>
    Dictionary<string, int> m_ParseColumnDic = new Dictionary<string, int>();
    List<string> m_ParseLineList = new List<string>();

    /// <summary>
    /// Player's caption language code, persisted in PlayerPrefs under the key Language. Reads
    /// return NONE until a value is stored, which GetCaption takes as the cue to detect the system
    /// language.
    /// </summary>
    public string Language
    {
        get { return PlayerPrefs.GetString( "Language", "NONE" ); }
        set { PlayerPrefs.SetString( "Language", value ); }
    }

    /// <summary>
    /// Fills every dictionary when the component wakes, so getters called from later lifecycle
    /// steps already have data.
    /// </summary>
    void Awake()
    {
        Load();
    }

    /// <summary>
    /// Runs the loaders strictly in sequence because they share the parse buffers. A loader whose
    /// Analysis returns false leaves its dictionary as it was. Coupons are not loaded here; they
    /// arrive only through LoadCouponTable.
    /// </summary>
    public void Load()
    {
        LoadCityLevelTable();
        LoadPRLevelTable();
        LoadTapBoosterLevelTable();
        LoadTaxBoosterLevelTable();
        LoadTimeResultTable();
        LoadEventTable();
        LoadCaptionTable();
        LoadRevivalTable();
        LoadBasicTable();
        LoadNPCCaptionTable();
        LoadFestivalLevelTable();
        LoadArdorShopVehicleTable();
        LoadShopTable();
        LoadSetArticleTable();
        LoadMissionTable();
    }

    public void LoadPatchData( byte[] bytes )
    {
        m_LoadPatchData = true;
        m_PatchData = bytes;
        Load();
        m_LoadPatchData = false;
        m_PatchData = null;
    }

    TableFileInfo GetTextAsset( string fileName )
    {
        // Builds the resource path from the table name; for example, CityLv becomes Table/CityLv.
        string path = "Table/" + fileName;
        TextAsset textAsset = null;

        if( !m_LoadPatchData )
        {
            // Resources.Load yields null when no asset exists at the path, so a missing table
            // makes the next line throw NullReferenceException. The TableFileInfo takes the
            // asset's own name.
            textAsset = Resources.Load( path, typeof( TextAsset ) ) as TextAsset;
            return new TableFileInfo( textAsset.name, textAsset.text );
        }
        else
        {
            string text = GetPatchData( fileName );
            // An empty result means no zip entry matched or reading failed. The empty
            // TableFileInfo then makes Analysis return false, so the loader keeps its previous
            // rows.
            if( text != string.Empty )
            {
                return new TableFileInfo( fileName, text );
            }
            else
                return new TableFileInfo( string.Empty, string.Empty );
        }
    }

    /// <summary>
    /// Scans the zip entries in order and returns the first one whose file name without extension
    /// equals tableName exactly, case-sensitive, decoded as UTF-8. For example, an entry
    /// Data/CityLv.txt answers a request for CityLv. Returns string.Empty when nothing matches or
    /// when any exception occurs.
    /// </summary>
    private string GetPatchData( string tableName )
    {
        try
        {
            MemoryStream zipDataStream = new MemoryStream( m_PatchData );
            ZipInputStream zipInputStream = new ZipInputStream( zipDataStream );

            // The password must be set before entries are read; any failure while opening or
            // reading an entry lands in the catch below.
            zipInputStream.Password = "1234";

            ZipEntry zipEntry = zipInputStream.GetNextEntry();
            // Copy buffer of 102400 bytes; a larger entry is gathered over several passes of the
            // read loop.
            byte[] data = new byte[ 102400 ];

            while( zipEntry != null )
            {
                string name = zipEntry.Name;
                string entryTableName = Path.GetFileNameWithoutExtension( name );

                if( tableName.Equals( entryTableName ) )
                {
                    using( MemoryStream memoryStream = new MemoryStream() )
                    {
                        int size;

                        // ZipInputStream.Read returns bytes of the current entry only and 0 at its
                        // end, so this loop copies exactly one entry.
                        while( ( size = zipInputStream.Read( data, 0, data.Length ) ) > 0 )
                        {
                            memoryStream.Write( data, 0, size );
                        }
                        string dataText = Encoding.UTF8.GetString( memoryStream.ToArray() );
                        // On the match path both zip streams are closed before returning; the
                        // using block disposes only the copy stream.
                        zipDataStream.Close();
                        zipInputStream.Close();

                        return dataText;
                    }
                }
                zipEntry = zipInputStream.GetNextEntry();
            }

            zipDataStream.Close();
            zipInputStream.Close();
        }
        catch( Exception e )
        {
            // Bad zip data, a wrong password and read errors all end here, logged by message only,
            // and the method then returns string.Empty.
            MUtil.Log( e.Message );
        }
        return string.Empty;
    }

    /// <summary>
    /// Prepares m_ParseColumnDic and m_ParseLineList from one table's text. With textData empty it
    /// reads tableFileInfo.m_Data; otherwise it uses the trimmed textData. It returns false only
    /// for empty text, while other malformed input throws.
    /// </summary>
    private bool Analysis( TableFileInfo tableFileInfo, string indexColumnName = "idx", string textData = "" )
    {
        if( textData == string.Empty )
        {
            // Only file-based loads record the table name, so coupon text leaves the previous name
            // in place for error messages.
            m_AnalysisTableName = tableFileInfo.m_FileName;
        }

        string text = string.Empty;
        if( textData == string.Empty )
        {
            text = tableFileInfo.m_Data;
        }
        else
        {
            text = textData.Trim();
        }

        if( string.IsNullOrEmpty( text ) )
            return false;

        // The whole text is decrypted before any parsing, so the header search below works on
        // plain text.
        text = Singleton<DataManager>.Instance.Decrypt( text, m_EncryptKey, true, string.Empty );

        m_ParseColumnDic.Clear();

        // Everything before the first occurrence of the index column name is dropped, so the
        // header row is found by its key column. If the name never occurs, IndexOf returns -1 and
        // Substring throws ArgumentOutOfRangeException.
        int indexColumnPos = text.IndexOf( indexColumnName );

        string lineText = text.Substring( indexColumnPos );

        // Rows are split only on CRLF, so a text with bare LF line endings yields a single row. A
        // trailing CRLF leaves an empty last row, which the loaders treat as the end of data.
        string[] lineArray = lineText.Split( new string[] { "\r\n" }, StringSplitOptions.None );

        string[] columnNameArray = lineArray[0].Split( new char[] { '\t' } );
        for( int i = 0; i < columnNameArray.Length; i++ )
        {
            // Header names are trimmed of newlines and spaces. A repeated name makes Add throw
            // ArgumentException. Example: a header IDX, Exp, Cost separated by tabs maps IDX to 0,
            // Exp to 1 and Cost to 2.
            m_ParseColumnDic.Add( columnNameArray[i].Trim( new char[] { '\n', ' ' } ), i );
        }

        m_ParseLineList.Clear();
        // Starts at 1 to skip the header row.
        for( int i = 1; i < lineArray.Length; i++ )
        {
            m_ParseLineList.Add( lineArray[i] );
        }

        return true;
    }

    /// <summary>
    /// Finds the column by header name and parses that cell of the row. A missing column is logged,
    /// and then the indexer throws KeyNotFoundException. An unparsable cell is logged and gives 0,
    /// and an empty cell gives 0 without a log, because TryParse sets the out value to 0 on
    /// failure. A row with too few cells throws IndexOutOfRangeException.
    /// </summary>
    private int GetInt( string[] fields, string columnName )
    {
        if( !m_ParseColumnDic.ContainsKey( columnName ) )
            MUtil.LogError( "Not Exist Key:" + m_AnalysisTableName + " " + columnName );

        int column = m_ParseColumnDic[columnName];

        int returnValue;
        bool ret = int.TryParse( fields[column], out returnValue );

        if( !ret && !fields[column].Equals( string.Empty ) )
            MUtil.LogError( "Parse Error:" + m_AnalysisTableName + " " + columnName + " " + fields[column] );

        return returnValue;
    }

    /// <summary>
    /// Same lookup and error handling as GetInt, for columns held as 64-bit values such as Cost,
    /// Exp and CityExp.
    /// </summary>
    private long GetLong( string[] fields, string columnName )
    {
        if( !m_ParseColumnDic.ContainsKey( columnName ) )
            MUtil.LogError( "Not Exist Key:" + m_AnalysisTableName + " " + columnName );

        int column = m_ParseColumnDic[columnName];

        long returnValue;
        bool ret = long.TryParse( fields[column], out returnValue );

        if( !ret && !fields[column].Equals( string.Empty ) )
            MUtil.LogError( "Parse Error:" + m_AnalysisTableName + " " + columnName + " " + fields[column] );

        return returnValue;
    }

    /// <summary>
    /// Same pattern for float columns; its missing-column message leaves out the table name.
    /// </summary>
    private float GetFloat( string[] fields, string columnName )
    {
        if( !m_ParseColumnDic.ContainsKey( columnName ) )
            MUtil.LogError( "Not Exist Key:" + columnName );

        int column = m_ParseColumnDic[columnName];

        float returnValue;
        bool ret = float.TryParse( fields[column], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out returnValue );

        if( !ret && !fields[column].Equals( string.Empty ) )
            MUtil.LogError( "Parse Error:" + m_AnalysisTableName + " " + columnName + " " + fields[column] );

        return returnValue;
    }

    /// <summary>
    /// Trims carriage returns and spaces from both ends, then turns each two-character backslash-n
    /// sequence into a real newline. For example, a cell "Hi\nthere " becomes Hi, a newline, then
    /// there. A null or empty cell comes back as string.Empty.
    /// </summary>
    private string GetString( string[] fields, string columnName )
    {
        if( !m_ParseColumnDic.ContainsKey( columnName ) )
            MUtil.LogError( "Not Exist Key:" + columnName );

        int column = m_ParseColumnDic[columnName];

        string returnValue = fields[column];
        if( String.IsNullOrEmpty( returnValue ) )
        {
            returnValue = string.Empty;
        }
        else
        {
            returnValue = returnValue.Trim( new char[] { '\r', ' ' } ).Replace( "\\n", "\n" );
        }
        return returnValue;
    }

    /// <summary>
    /// Same as GetString, except that newline characters are also trimmed from both ends.
    /// </summary>
    private string GetStringOriginal( string[] fields, string columnName )
    {
        if( !m_ParseColumnDic.ContainsKey( columnName ) )
            MUtil.LogError( "Not Exist Key:" + columnName );

        int column = m_ParseColumnDic[columnName];

        string returnValue = fields[column];
        if( String.IsNullOrEmpty( returnValue ) )
        {
            returnValue = string.Empty;
        }
        else
        {
            returnValue = returnValue.Trim( new char[] { '\n', '\r', ' ' } ).Replace( "\\n", "\n" );
        }
        return returnValue;
    }

    /// <summary>
    /// Reads CityLv rows into m_TBCityLevelDic keyed by IDX. Parsing stops at the first row whose
    /// first cell is empty, so any rows after a blank line are ignored; a repeated IDX makes Add
    /// throw ArgumentException.
    /// </summary>
    void LoadCityLevelTable()
    {
        if( !Analysis( GetTextAsset( "CityLv" ), "IDX" ) )
            return;

        // Cleared only after Analysis has succeeded, so a failed read keeps the earlier contents;
        // the other loaders follow the same order.
        m_TBCityLevelDic.Clear();

        for( int i = 0; i < m_ParseLineList.Count; i++ )
        {
            string[] lineString = m_ParseLineList[i].Split( new char[] { '\t' } );

            if( lineString[0].Equals( string.Empty ) )
                break;

            TBCityLevel tbCityLevel = new TBCityLevel();

            tbCityLevel.Idx = GetInt( lineString, "IDX" );
            tbCityLevel.Exp = GetLong( lineString, "Exp" );
            tbCityLevel.CostCondition = GetInt( lineString, "CostCondition" );
            string costString = GetString( lineString, "Cost" );
            // Unlike GetLong, long.Parse throws FormatException on an empty or non-numeric Cost
            // cell instead of returning 0.
            tbCityLevel.Cost = long.Parse( costString );
            tbCityLevel.TapBooster = GetFloat( lineString, "TapBooster" );
            tbCityLevel.TaxBooster = GetFloat( lineString, "TaxBooster" );
            tbCityLevel.Camera = GetInt( lineString, "Camera" );
            tbCityLevel.Building = GetInt( lineString, "Building" );
            tbCityLevel.SubBuild = GetInt( lineString, "SubBuild" );
            tbCityLevel.Helicopter = GetInt( lineString, "Helicopter" );
            tbCityLevel.LightPlane = GetInt( lineString, "LightPlane" );
            tbCityLevel.Plane = GetInt( lineString, "Plane" );
            tbCityLevel.Car = GetInt( lineString, "Car" );
            tbCityLevel.Ship = GetInt( lineString, "Ship" );
            tbCityLevel.Train = GetInt( lineString, "Train" );
            tbCityLevel.Caption = GetString( lineString, "Caption" );

            m_TBCityLevelDic.Add( tbCityLevel.Idx, tbCityLevel );
        }
    }

    /// <summary>
    /// Returns the row for idx, or null when it is absent. Passing callUpdate as true suppresses
    /// the error log for a missing key.
    /// </summary>
    public TBCityLevel GetCityLevel( int idx, bool callUpdate = false )
    {
        if( m_TBCityLevelDic.ContainsKey( idx ) )
            return m_TBCityLevelDic[idx];
        else
        {
            string tableName = "CityLevel";
            if( !callUpdate )
                MUtil.LogError( "Table : Not Exit Key " + tableName );
            return null;
        }
    }

    /// <summary>
    /// Scans every row for the largest Idx and returns that row. Needs at least one row with an Idx
    /// of 0 or more; otherwise the lookup of the starting value -1 throws KeyNotFoundException.
    /// Example: keys 1 to 50 return row 50.
    /// </summary>
    public TBCityLevel GetMaxCityLevel()
    {
        int maxIdx = -1;

        foreach( KeyValuePair<int, TBCityLevel> dic in m_TBCityLevelDic )
        {
            if( dic.Value.Idx > maxIdx )
            {
                maxIdx = dic.Value.Idx;
            }
        }

        return m_TBCityLevelDic[maxIdx];
    }

    /// <summary>
    /// Same row loop and stop rule as the city table. StanBy is read from the StandBy column and
    /// CityLevel from CityLv.
    /// </summary>
    void LoadPRLevelTable()
    {
        if( !Analysis( GetTextAsset( "PrLv" ), "IDX" ) )
            return;

        m_TBPRLevelDic.Clear();

        for( int i = 0; i < m_ParseLineList.Count; i++ )
        {
            string[] lineString = m_ParseLineList[i].Split( new char[] { '\t' } );

            if( lineString[0].Equals( string.Empty ) )
                break;

            TBPRLevel tbPRLevel = new TBPRLevel();

            tbPRLevel.Idx = GetInt( lineString, "IDX" );
            tbPRLevel.Type = GetString( lineString, "Type" );
            tbPRLevel.TypeValue = GetInt( lineString, "TypeValue" );
            tbPRLevel.Prefab = GetString( lineString, "Prefab" );
            tbPRLevel.Cost = GetLong( lineString, "Cost" );
            tbPRLevel.TapMargin = GetInt( lineString, "TapMargin" );
            tbPRLevel.TaxMargin = GetInt( lineString, "TaxMargin" );
            tbPRLevel.Speed = GetFloat( lineString, "Speed" );
            tbPRLevel.StanBy = GetFloat( lineString, "StandBy" );
            tbPRLevel.CityLevel = GetInt( lineString, "CityLv" );
            tbPRLevel.CityExp = GetLong( lineString, "CityExp" );
            tbPRLevel.Caption = GetString( lineString, "Caption" );

            m_TBPRLevelDic.Add( tbPRLevel.Idx, tbPRLevel );
        }
    }

    /// <summary>
    /// Same lookup contract as GetCityLevel, including the callUpdate switch for the error log.
    /// </summary>
    public TBPRLevel GetPRLevel( int idx, bool callUpdate = false )
    {
        if( m_TBPRLevelDic.ContainsKey( idx ) )
            return m_TBPRLevelDic[idx];
        else
        {
            string tableName = "PRLevel";
            if( !callUpdate )
                MUtil.LogError( "Table : Not Exit Key " + tableName );
            return null;
        }
    }

    /// <summary>
    /// Same largest-Idx search as GetMaxCityLevel, and it also throws when the table is empty.
    /// </summary>
    public TBPRLevel GetMaxPRLevel()
    {
        int maxIdx = -1;

        foreach( KeyValuePair<int, TBPRLevel> dic in m_TBPRLevelDic )
        {
            if( dic.Value.Idx > maxIdx )
            {
                maxIdx = dic.Value.Idx;
            }
        }

        return m_TBPRLevelDic[maxIdx];
    }

    /// <summary>
    /// Copies every non-null row into a new list in dictionary enumeration order. An empty result
    /// is logged but still returned, never null.
    /// </summary>
    public List<TBPRLevel> GetPRLevelList()
    {
        List<TBPRLevel> retList = new List<TBPRLevel>();

        foreach( KeyValuePair<int, TBPRLevel> dic in m_TBPRLevelDic )
        {
            if( dic.Value != null )
                retList.Add( dic.Value );
        }
        if( retList.Count <= 0 )
        {
            MUtil.LogError( "Table: Not Exist Key" );
        }

        return retList;
    }

    /// <summary>
    /// Same loop as the city table; Booster is stored as float, Cost and CityExp as long, and the
    /// required levels come from the CityLv and PrLv columns.
    /// </summary>
    void LoadTapBoosterLevelTable()
    {
        if( !Analysis( GetTextAsset( "TapBoosterLv" ), "IDX" ) )
            return;

        m_TBTapboosterLevelDic.Clear();

        for( int i = 0; i < m_ParseLineList.Count; i++ )
        {
            string[] lineString = m_ParseLineList[i].Split( new char[] { '\t' } );

            if( lineString[0].Equals( string.Empty ) )
                break;

            TBTapBoosterLevel tbTapBoosterLevel = new TBTapBoosterLevel();

            tbTapBoosterLevel.Idx = GetInt( lineString, "IDX" );
            tbTapBoosterLevel.Cost = GetLong( lineString, "Cost" );
            tbTapBoosterLevel.Booster = GetFloat( lineString, "Booster" );
            tbTapBoosterLevel.CityLevel = GetInt( lineString, "CityLv" );
            tbTapBoosterLevel.PRLevel = GetInt( lineString, "PrLv" );
            tbTapBoosterLevel.CityExp = GetLong( lineString, "CityExp" );
            tbTapBoosterLevel.Caption = GetString( lineString, "Caption" );

            m_TBTapboosterLevelDic.Add( tbTapBoosterLevel.Idx, tbTapBoosterLevel );
        }
    }

    public TBTapBoosterLevel GetTapBoosterLevel( int idx, bool callUpdate = false )
    {
        if( m_TBTapboosterLevelDic.ContainsKey( idx ) )
            return m_TBTapboosterLevelDic[idx];
        else
        {
            string tableName = "TBTapBoosterLevel";
            if( !callUpdate )
                MUtil.LogError( "Table : Not Exit Key " + tableName );
            return null;
        }
    }

    /// <summary>
    /// Largest-Idx search as in the other level tables; an empty table makes the final lookup
    /// throw.
    /// </summary>
    public TBTapBoosterLevel GetMaxTapBoosterLevel()
    {
        int maxIdx = -1;

        foreach( KeyValuePair<int, TBTapBoosterLevel> dic in m_TBTapboosterLevelDic )
        {
            if( dic.Value.Idx > maxIdx )
            {
                maxIdx = dic.Value.Idx;
            }
        }

        return m_TBTapboosterLevelDic[maxIdx];
    }

    /// <summary>
    /// Tax booster rows use the same columns and parsing as the tap booster table.
    /// </summary>
    void LoadTaxBoosterLevelTable()
    {
        if( !Analysis( GetTextAsset( "TaxBoosterLv" ), "IDX" ) )
            return;

        m_TBTaxBoosterLevelDic.Clear();

        for( int i = 0; i < m_ParseLineList.Count; i++ )
        {
            string[] lineString = m_ParseLineList[i].Split( new char[] { '\t' } );

            if( lineString[0].Equals( string.Empty ) )
                break;

            TBTaxBoosterLevel tbTaxBoosterLevel = new TBTaxBoosterLevel();

            tbTaxBoosterLevel.Idx = GetInt( lineString, "IDX" );
            tbTaxBoosterLevel.Cost = GetLong( lineString, "Cost" );
            tbTaxBoosterLevel.Booster = GetFloat( lineString, "Booster" );
            tbTaxBoosterLevel.CityLevel = GetInt( lineString, "CityLv" );
            tbTaxBoosterLevel.PRLevel = GetInt( lineString, "PrLv" );
            tbTaxBoosterLevel.CityExp = GetLong( lineString, "CityExp" );
            tbTaxBoosterLevel.Caption = GetString( lineString, "Caption" );

            m_TBTaxBoosterLevelDic.Add( tbTaxBoosterLevel.Idx, tbTaxBoosterLevel );
        }
    }

    public TBTaxBoosterLevel GetTaxBoosterLevel( int idx, bool callUpdate = false )
    {
        if( m_TBTaxBoosterLevelDic.ContainsKey( idx ) )
            return m_TBTaxBoosterLevelDic[idx];
        else
        {
            string tableName = "TBTaxBoosterLevel";
            if( !callUpdate )
                MUtil.LogError( "Table : Not Exit Key " + tableName );
            return null;
        }
    }

    public TBTaxBoosterLevel GetMaxTaxBoosterLevel()
    {
        int maxIdx = -1;

        foreach( KeyValuePair<int, TBTaxBoosterLevel> dic in m_TBTaxBoosterLevelDic )
        {
            if( dic.Value.Idx > maxIdx )
            {
                maxIdx = dic.Value.Idx;
            }
        }

        return m_TBTaxBoosterLevelDic[maxIdx];
    }

    /// <summary>
    /// Time result rows pair a Cost with a Time and a Result, together with the city and PR levels
    /// they require.
    /// </summary>
    void LoadTimeResultTable()
    {
        if( !Analysis( GetTextAsset( "TimeResult" ), "IDX" ) )
            return;

        m_TBTimeResultDic.Clear();

        for( int i = 0; i < m_ParseLineList.Count; i++ )
        {
            string[] lineString = m_ParseLineList[i].Split( new char[] { '\t' } );

            if( lineString[0].Equals( string.Empty ) )
                break;

            TBTimeResult tbTimeResult = new TBTimeResult();

            tbTimeResult.Idx = GetInt( lineString, "IDX" );
            tbTimeResult.Cost = GetLong( lineString, "Cost" );
            tbTimeResult.Time = GetInt( lineString, "Time" );
            tbTimeResult.Result = GetInt( lineString, "Result" );
            tbTimeResult.CityLevel = GetInt( lineString, "CityLv" );
            tbTimeResult.PRLevel = GetInt( lineString, "PrLv" );
            tbTimeResult.CityExp = GetLong( lineString, "CityExp" );
            tbTimeResult.Caption = GetString( lineString, "Caption" );

            m_TBTimeResultDic.Add( tbTimeResult.Idx, tbTimeResult );
        }
    }

    public TBTimeResult GetTimeResult( int idx, bool callUpdate = false )
    {
        if( m_TBTimeResultDic.ContainsKey( idx ) )
            return m_TBTimeResultDic[idx];
        else
        {
            string tableName = "TBTimeResult";
            if( !callUpdate )
                MUtil.LogError( "Table : Not Exit Key " + tableName );
            return null;
        }
    }

    public TBTimeResult GetMaxTimeResult()
    {
        int maxIdx = -1;

        foreach( KeyValuePair<int, TBTimeResult> dic in m_TBTimeResultDic )
        {
            if( dic.Value.Idx > maxIdx )
            {
                maxIdx = dic.Value.Idx;
            }
        }

        return m_TBTimeResultDic[maxIdx];
    }

    /// <summary>
    /// Event rows are keyed by the IDX text itself, with no numeric conversion. The Defence field
    /// comes from the Defense column.
    /// </summary>
    void LoadEventTable()
    {
        if( !Analysis( GetTextAsset( "Event" ), "IDX" ) )
            return;

        m_TBEventDic.Clear();

        for( int i = 0; i < m_ParseLineList.Count; i++ )
        {
            string[] lineString = m_ParseLineList[i].Split( new char[] { '\t' } );

            if( lineString[0].Equals( string.Empty ) )
                break;

            TBEvent tbEvent = new TBEvent();

            tbEvent.Idx = GetString( lineString, "IDX" );
            tbEvent.Type = GetString( lineString, "Type" );
            tbEvent.Effect = GetString( lineString, "Effect" );
            tbEvent.Image = GetString( lineString, "Image" );
            tbEvent.EffectValue01 = GetString( lineString, "EffectValue01" );
            tbEvent.EffectValue02 = GetString( lineString, "EffectValue02" );
            tbEvent.CityLevel = GetInt( lineString, "CityLv" );
            tbEvent.RewardPoint = GetInt( lineString, "RewardPoint" );
            tbEvent.Probability = GetFloat( lineString, "Probability" );
            tbEvent.Challenge = GetLong( lineString, "Challenge" );
            tbEvent.ChallengeProbability = GetFloat( lineString, "ChallengeProbability" );
            tbEvent.Defence = GetFloat( lineString, "Defense" );
            tbEvent.MinProbability= GetFloat( lineString, "MinProbability" );
            tbEvent.Caption = GetString( lineString, "Caption" );
            tbEvent.Discription = GetString( lineString, "Discription" );
            tbEvent.Title = GetString( lineString, "Title" );
            tbEvent.Sort = GetString( lineString, "Sort" );

            m_TBEventDic.Add( tbEvent.Idx, tbEvent );
        }
    }

    /// <summary>
    /// There is no flag to silence the log here: a missing key always logs and returns null.
    /// </summary>
    public TBEvent GetEvent( string idx )
    {
        if( m_TBEventDic.ContainsKey( idx ) )
            return m_TBEventDic[idx];
        else
        {
            string tableName = "TBEvent";
            MUtil.LogError( "Table : Not Exit Key " + tableName );
            return null;
        }
    }

    /// <summary>
    /// Returns a new list of all events, or null with a log when the table is empty, so callers
    /// must check for null.
    /// </summary>
    public List<TBEvent> GetEventList()
    {
        if (m_TBEventDic.Count>0)
        {
            List<TBEvent> TBEventList = new List<TBEvent>();
            foreach( KeyValuePair<string, TBEvent> dic in m_TBEventDic )
            {
                TBEventList.Add( dic.Value );
            }
            return TBEventList;
        }
        else
        {
            string tableName = "TBEvent";
            MUtil.LogError( "Table: Not Exist Key : " + tableName );
            return null;
        }
    }

    /// <summary>
    /// Each caption row holds one text per language column: KR, US, JP, CN, TW, VN, ID and TR.
    /// </summary>
    void LoadCaptionTable()
    {
        if( !Analysis( GetTextAsset( "Caption" ), "IDX" ) )
            return;

        m_TBCaptionDic.Clear();

        for( int i = 0; i < m_ParseLineList.Count; i++ )
        {
            string[] lineString = m_ParseLineList[i].Split( new char[] { '\t' } );

            if( lineString[0].Equals( string.Empty ) )
                break;

            TBCaption tbCaption = new TBCaption();

            tbCaption.Idx = GetString( lineString, "IDX" );
            tbCaption.KR = GetString( lineString, "KR" );
            tbCaption.US = GetString( lineString, "US" );
            tbCaption.JP = GetString( lineString, "JP" );
            tbCaption.CN = GetString( lineString, "CN" );
            tbCaption.TW = GetString( lineString, "TW" );
            tbCaption.VN = GetString( lineString, "VN" );
            tbCaption.ID = GetString( lineString, "ID" );
            tbCaption.TR = GetString( lineString, "TR" );
            
            m_TBCaptionDic.Add( tbCaption.Idx, tbCaption );
        }
    }

    /// <summary>
    /// Chooses the language as follows: a recognised explicit language argument wins, and otherwise
    /// the stored Language is used. A missing idx, or a stored Language outside the eight codes,
    /// falls through to the error log and string.Empty. Example: language FR with stored JP returns
    /// the JP text.
    /// </summary>
    public string GetCaption( string idx, string language = "" )
    {
        if( m_TBCaptionDic.ContainsKey( idx ) )
        {
            // On the first request with no stored choice, maps the device's system language to a
            // code and persists it in PlayerPrefs. Chinese and ChineseSimplified both map to CN,
            // and any language not listed becomes US.
            if( string.IsNullOrEmpty( Language ) || Language.Equals( "NONE" ) )
            {
                if( Application.systemLanguage == SystemLanguage.Korean )
                {
                    SingletonMonoBehaviour<TableManager>.Instance.Language = "KR";
                }
                else if( Application.systemLanguage == SystemLanguage.Japanese )
                {
                    SingletonMonoBehaviour<TableManager>.Instance.Language = "JP";
                }
                else if( ( Application.systemLanguage == SystemLanguage.ChineseSimplified )
                    || ( Application.systemLanguage == SystemLanguage.Chinese ) )
                {
                    SingletonMonoBehaviour<TableManager>.Instance.Language = "CN";
                }
                else if( Application.systemLanguage == SystemLanguage.ChineseTraditional )
                {
                    SingletonMonoBehaviour<TableManager>.Instance.Language = "TW";
                }
                else if( Application.systemLanguage == SystemLanguage.Vietnamese )
                {
                    SingletonMonoBehaviour<TableManager>.Instance.Language = "VN";
                }
                else if( Application.systemLanguage == SystemLanguage.Indonesian )
                {
                    SingletonMonoBehaviour<TableManager>.Instance.Language = "ID";
                }
                else if( Application.systemLanguage == SystemLanguage.Turkish )
                {
                    SingletonMonoBehaviour<TableManager>.Instance.Language = "TR";
                }
                else
                {
                    SingletonMonoBehaviour<TableManager>.Instance.Language = "US";
                }
            }

            // An unrecognised argument matches none of these branches and falls through to the
            // stored Language below.
            if( language != string.Empty )
            {
                if( language.Equals ( "KR") )
                {
                    return m_TBCaptionDic[idx].KR;
                }
                else if ( language.Equals ("JP") )
                {
                    return m_TBCaptionDic[idx].JP;
                }
                else if ( language.Equals ("US") )
                {
                    return m_TBCaptionDic[idx].US;
                }
                else if ( language.Equals ("CN") )
                {
                    return m_TBCaptionDic[idx].CN;
                }
                else if ( language.Equals ("TW") )
                {
                    return m_TBCaptionDic[idx].TW;
                }
                else if ( language.Equals ("VN") )
                {
                    return m_TBCaptionDic[idx].VN;
                }
                else if ( language.Equals ("ID") )
                {
                    return m_TBCaptionDic[idx].ID;
                }
                else if ( language.Equals ("TR") )
                {
                    return m_TBCaptionDic[idx].TR;
                }
            }
            // Language re-reads PlayerPrefs on each comparison, so a code written by the detection
            // step above takes effect on this same call.
            if( Language.Equals( "KR" ) )
            {
                return m_TBCaptionDic[idx].KR;
            }
            else if( Language.Equals( "JP" ) )
            {
                return m_TBCaptionDic[idx].JP;
            }
            else if( Language.Equals( "US" ) )
            {
                return m_TBCaptionDic[idx].US;
            }
            else if( Language.Equals( "CN" ) )
            {
                return m_TBCaptionDic[idx].CN;
            }
            else if( Language.Equals( "TW" ) )
            {
                return m_TBCaptionDic[idx].TW;
            }
            else if( Language.Equals( "VN" ) )
            {
                return m_TBCaptionDic[idx].VN;
            }
            else if( Language.Equals( "ID" ) )
            {
                return m_TBCaptionDic[idx].ID;
            }
            else if (Language.Equals("TR"))
            {
                return m_TBCaptionDic[idx].TR;
            }
        }
        // Reached both for a missing key and for a stored language that matched no column.
        string tableName = "TBCaption";
        MUtil.LogError( "Table : Not Exit Key " + tableName + " key : " + idx );
        return string.Empty;
    }

    /// <summary>
    /// Each revival row carries a Type and a level within that type, read from TypeLv.
    /// </summary>
    void LoadRevivalTable()
    {
        if( !Analysis( GetTextAsset( "Revival" ), "IDX" ) )
            return;

        m_TBRevivalDic.Clear();

        for( int i = 0; i < m_ParseLineList.Count; i++ )
        {
            string[] lineString = m_ParseLineList[i].Split( new char[] { '\t' } );

            if( lineString[0].Equals( string.Empty ) )
                break;

            TBRevival tbRevival = new TBRevival();

            tbRevival.Idx = GetInt( lineString, "IDX" );
            tbRevival.Type = GetString( lineString, "Type" );
            tbRevival.TypeLevel = GetInt( lineString, "TypeLv" );
            tbRevival.Value = GetFloat( lineString, "Value" );
            tbRevival.Caption = GetString( lineString, "Caption" );

            m_TBRevivalDic.Add( tbRevival.Idx, tbRevival );
        }
    }

    public TBRevival GetRevival( int idx )
    {
        if( m_TBRevivalDic.ContainsKey( idx ) )
            return m_TBRevivalDic[idx];
        else
        {
            string tableName = "TBRevival";
            MUtil.LogError( "Table : Not Exit Key " + tableName );
            return null;
        }
    }

    /// <summary>
    /// Linear scan that returns the first row matching both Type and TypeLevel, in dictionary
    /// enumeration order. It logs and returns null when none match, including when the table is
    /// empty.
    /// </summary>
    public TBRevival GetRevivalByType( string type , int level)
    {
        if( m_TBRevivalDic.Count > 0 )
        {
            foreach( KeyValuePair<int, TBRevival> dic in m_TBRevivalDic )
            {
                if( dic.Value.Type == type && dic.Value.TypeLevel == level)
                {
                    return dic.Value;
                }
            }
        }
        MUtil.LogError( "Table: Not Exist Key : " + type );
        return null;
    }

    /// <summary>
    /// Returns the row with the highest TypeLevel for the type, and ties keep the first row met.
    /// Rows with a negative TypeLevel are never chosen, because the search starts at -1. Example:
    /// levels 1, 3 and 2 for the type return the level-3 row.
    /// </summary>
    public TBRevival GetRevivalByTypeMax( string type )
    {
        int typeLv = -1;
        TBRevival retRevival = null;
        if( m_TBRevivalDic.Count > 0 )
        {
            foreach( KeyValuePair<int, TBRevival> dic in m_TBRevivalDic )
            {
                if( dic.Value.Type == type )
                {
                    if( dic.Value.TypeLevel > typeLv )
                    {
                        typeLv = dic.Value.TypeLevel;
                        retRevival = dic.Value;
                    }
                }
            }
        }
        if( retRevival == null )
            MUtil.LogError( "Table: Not Exist Key : " + type );

        return retRevival;
    }

    /// <summary>
    /// Key-value settings table: both IDX and Value stay strings, and any conversion is left to the
    /// caller.
    /// </summary>
    void LoadBasicTable()
    {
        if( !Analysis( GetTextAsset( "Basic" ), "IDX" ) )
            return;

        m_TBBasicDic.Clear();

        for( int i = 0; i < m_ParseLineList.Count; i++ )
        {
            string[] lineString = m_ParseLineList[i].Split( new char[] { '\t' } );

            if( lineString[0].Equals( string.Empty ) )
                break;

            TBBasic tbBasic = new TBBasic();

            tbBasic.Idx = GetString( lineString, "IDX" );
            tbBasic.Value = GetString( lineString, "Value" );

            m_TBBasicDic.Add( tbBasic.Idx, tbBasic );
        }
    }

    /// <summary>
    /// Returns string.Empty rather than null for a missing key, after logging.
    /// </summary>
    public string GetBasic( string idx )
    {
        if( m_TBBasicDic.ContainsKey( idx ) )
            return m_TBBasicDic[idx].Value;
        else
        {
            string tableName = "TBBasic";
            MUtil.LogError( "Table : Not Exit Key " + tableName );
            return String.Empty;
        }
    }

    /// <summary>
    /// NPC caption rows combine display data (Npc, Notice_Time, Order, Type, Delay) with the same
    /// eight language columns as the caption table.
    /// </summary>
    void LoadNPCCaptionTable()
    {
        if( !Analysis( GetTextAsset( "Npc_Caption" ), "IDX" ) )
            return;

        m_TBNPCCaptionDic.Clear();

        for( int i = 0; i < m_ParseLineList.Count; i++ )
        {
            string[] lineString = m_ParseLineList[i].Split( new char[] { '\t' } );

            if( lineString[0].Equals( string.Empty ) )
                break;

            TBNPCCaption tbNPCCaption = new TBNPCCaption();

            tbNPCCaption.Idx = GetString( lineString, "IDX" );            
            tbNPCCaption.NPC = GetString( lineString, "Npc" );
            tbNPCCaption.NoticeTime = GetFloat( lineString, "Notice_Time" );
            tbNPCCaption.Order = GetInt( lineString, "Order" );
            tbNPCCaption.Type = GetString( lineString, "Type" );
            tbNPCCaption.Delay = GetFloat( lineString, "Delay" );
            tbNPCCaption.KR = GetString( lineString, "KR" );
            tbNPCCaption.US = GetString( lineString, "US" );
            tbNPCCaption.JP = GetString( lineString, "JP" );
            tbNPCCaption.CN = GetString( lineString, "CN" );
            tbNPCCaption.TW = GetString( lineString, "TW" );
            tbNPCCaption.VN = GetString( lineString, "VN" );
            tbNPCCaption.ID = GetString( lineString, "ID" );
            tbNPCCaption.TR = GetString( lineString, "TR" );
            
            m_TBNPCCaptionDic.Add( tbNPCCaption.Idx, tbNPCCaption );
        }
    }

    public TBNPCCaption GetNPCCaption( string idx )
    {
        if( m_TBNPCCaptionDic.ContainsKey( idx ) )
            return m_TBNPCCaptionDic[idx];
        else
        {
            string tableName = "TBNPCCaption";
            MUtil.LogError( "Table : Not Exit Key " + tableName );
            return null;
        }
    }

    /// <summary>
    /// Collects every row whose Type equals type exactly. Returns an empty list, never null, when
    /// nothing matches.
    /// </summary>
    public List<TBNPCCaption> GetNPCCaptionListbyType( string type )
    {
        List<TBNPCCaption> tbNPCList = new List<TBNPCCaption>();
        if( m_TBNPCCaptionDic.Count > 0 )
        {
            foreach( KeyValuePair<string, TBNPCCaption> dic in m_TBNPCCaptionDic )
            {
                if( dic.Value.Type == type )
                {
                    tbNPCList.Add( dic.Value );
                }
            }
        }
        return tbNPCList;
    }

    /// <summary>
    /// Builds the notice list for the current secretary: rows of Type Notice whose NPC is exactly
    /// all, or equals the secretary name from GameManager's UserInfo ignoring case. GameManager and
    /// its UserInfo must already exist when this is called.
    /// </summary>
    public List<TBNPCCaption> GetNPCCaptionNoticeList()
    {
        List<TBNPCCaption> tbNPCList = new List<TBNPCCaption>();
        if( m_TBNPCCaptionDic.Count > 0 )
        {
            foreach( KeyValuePair<string, TBNPCCaption> dic in m_TBNPCCaptionDic )
            {
                if( dic.Value.Type == "Notice" )
                {
                    if ( dic.Value.NPC == "all" || dic.Value.NPC.ToLower () == SingletonMonoBehaviour<GameManager>.Instance.UserInfo.Secretary.ToLower() )
                        tbNPCList.Add( dic.Value );
                }
            }
        }
        return tbNPCList;
    }

    /// <summary>
    /// Parses coupon text supplied by the caller instead of a bundled file; the text is trimmed and
    /// decrypted like the other tables. Returns true only when at least one coupon row was stored.
    /// When Analysis fails, the earlier coupons remain in place.
    /// </summary>
    public bool LoadCouponTable( string text )
    {
        // A default TableFileInfo is passed because the text arrives through textData, which makes
        // Analysis ignore the struct.
        if( !Analysis( new TableFileInfo(), "IDX", text ) )
            return false;

        if( m_TBCouponDic == null )
            m_TBCouponDic = new Dictionary<int, TBCoupon>();

        m_TBCouponDic.Clear();

        for( int i = 0; i < m_ParseLineList.Count; i++ )
        {
            string[] lineString = m_ParseLineList[i].Split( new char[] { '\t' } );

            if( lineString[0].Equals( string.Empty ) )
                break;

            TBCoupon tbCoupon = new TBCoupon();

            tbCoupon.Idx = GetInt( lineString, "IDX" );
            tbCoupon.CouponCode = GetString( lineString, "CouponCode" );
            tbCoupon.CouponType = GetString( lineString, "CouponType" );

            string startTimeString = GetString( lineString, "StartTime" );
            // StartTime and EndTime are 12-character digit strings read by position: characters
            // 0-3 give the year, 4-5 the month, 6-7 the day, 8-9 the hour and 10-11 the minute,
            // with seconds set to 0. A shorter string throws ArgumentOutOfRangeException, and an
            // out-of-range part throws from the DateTime constructor. The result has an
            // unspecified DateTimeKind.
            tbCoupon.StartTime = new DateTime( int.Parse( startTimeString.Substring( 0, 4 ) ), int.Parse( startTimeString.Substring( 4, 2 ) ), int.Parse( startTimeString.Substring( 6, 2 ) ), int.Parse( startTimeString.Substring( 8, 2 ) ), int.Parse( startTimeString.Substring( 10, 2 ) ), 0 );
            string endTimeString = GetString( lineString, "EndTime" );
            tbCoupon.EndTime = new DateTime( int.Parse( endTimeString.Substring( 0, 4 ) ), int.Parse( endTimeString.Substring( 4, 2 ) ), int.Parse( endTimeString.Substring( 6, 2 ) ), int.Parse( endTimeString.Substring( 8, 2 ) ), int.Parse( endTimeString.Substring( 10, 2 ) ), 0 );
            tbCoupon.ItemType = GetString( lineString, "ItemType" );
            tbCoupon.ItemCode = GetString( lineString, "ItemCode" );
            tbCoupon.ItemValue = GetLong( lineString, "ItemValue" );
            tbCoupon.Caption = GetString( lineString, "Caption" );
            tbCoupon.CaptionOrder = GetInt( lineString, "CaptionOrder" );

            m_TBCouponDic.Add( tbCoupon.Idx, tbCoupon );
        }
        if( m_TBCouponDic != null && m_TBCouponDic.Count > 0 )
            return true;
        
        return false;
    }

    public TBCoupon GetCoupon( int idx )
    {
        if( m_TBCouponDic.ContainsKey( idx ) )
            return m_TBCouponDic[idx];
        else
        {
            string tableName = "TBCoupon";
            MUtil.LogError( "Table : Not Exit Key " + tableName );
            return null;
        }
    }

    /// <summary>
    /// Linear, case-sensitive search on CouponCode that returns the first match; it logs and
    /// returns null when none match.
    /// </summary>
    public TBCoupon GetCouponByCouponCode( string CouponCode )
    {
        if( m_TBCouponDic.Count > 0 )
        {
            foreach( KeyValuePair<int, TBCoupon> dic in m_TBCouponDic )
            {
                if( dic.Value.CouponCode.Equals( CouponCode ))
                {
                    return dic.Value;
                }
            }
        }
        MUtil.LogError( "Table: Not Exist Key : " + CouponCode );
        return null;
    }

    /// <summary>
    /// Returns a fresh list of all coupons, or null with a log when none are loaded.
    /// </summary>
    public List<TBCoupon> GetCouponList ()
    {
        if( m_TBCouponDic != null && m_TBCouponDic.Count > 0 )
        {
            List<TBCoupon> TBCouponList = new List<TBCoupon>();
            foreach( KeyValuePair<int, TBCoupon> dic in m_TBCouponDic )
            {
                TBCouponList.Add( dic.Value );
            }
            return TBCouponList;
        }
        else
        {
            string tableName = "TBCoupon List";
            MUtil.LogError( "Table: Not Exist Key : "+ tableName );
            return null;
        }
    }

    /// <summary>
    /// Festival level rows hold min/max pairs for ratio, time and ad result count, with EXP stored
    /// as long.
    /// </summary>
    void LoadFestivalLevelTable()
    {
        if( !Analysis( GetTextAsset( "Festival_Lv" ), "IDX" ) )
            return;

        m_TBFestivalLevelDic.Clear();

        for( int i = 0; i < m_ParseLineList.Count; i++ )
        {
            string[] lineString = m_ParseLineList[i].Split( new char[] { '\t' } );

            if( lineString[0].Equals( string.Empty ) )
                break;

            TBFestivalLevel tbFestivalLevel = new TBFestivalLevel();

            tbFestivalLevel.Idx = GetInt( lineString, "IDX" );
            tbFestivalLevel.Exp = GetLong( lineString, "EXP" );
            tbFestivalLevel.RatioMin = GetInt( lineString, "Ratio_Min" );
            tbFestivalLevel.RatioMax = GetInt( lineString, "Ratio_Max" );
            tbFestivalLevel.TimeMin = GetFloat( lineString, "Time_Min" );
            tbFestivalLevel.TimeMax = GetFloat( lineString, "Time_Max" );
            tbFestivalLevel.ADResultCountMin = GetInt( lineString, "AD_ResultCount_Min" );
            tbFestivalLevel.ADResultCountMax = GetInt( lineString, "AD_ResultCount_Max" );


            m_TBFestivalLevelDic.Add( tbFestivalLevel.Idx, tbFestivalLevel );
        }
    }

    public TBFestivalLevel GetFestivalLevel( int idx )
    {
        if( m_TBFestivalLevelDic.ContainsKey( idx ) )
            return m_TBFestivalLevelDic[idx];
        else
        {
            string tableName = "TBFestivalLevel";
            MUtil.LogError( "Table : Not Exit Key " + tableName );
            return null;
        }
    }

    /// <summary>
    /// Same largest-Idx search as the other level tables; it needs a non-empty festival table.
    /// </summary>
    public TBFestivalLevel GetMaxFestivalLevel()
    {
        int maxIdx = -1;

        foreach( KeyValuePair<int, TBFestivalLevel> dic in m_TBFestivalLevelDic )
        {
            if( dic.Value.Idx > maxIdx )
            {
                maxIdx = dic.Value.Idx;
            }
        }

        return m_TBFestivalLevelDic[maxIdx];
    }

    /// <summary>
    /// Always returns a list, which is empty and logged when no rows are loaded.
    /// </summary>
    public List<TBFestivalLevel> GetFestivalLevelList()
    {
        List<TBFestivalLevel> FestivalLevelList = new List<TBFestivalLevel>();

        if( m_TBFestivalLevelDic != null )
        {
            foreach( KeyValuePair<int, TBFestivalLevel> dic in m_TBFestivalLevelDic )
            {
                FestivalLevelList.Add( dic.Value );
            }
        }
        if( FestivalLevelList.Count == 0 )
        {
            MUtil.LogError( "Table : Not Exit Key  TBFestivalLevelList" );
        }

        return FestivalLevelList;
    }

    /// <summary>
    /// Vehicle rows are keyed by the IDX text. StanBy comes from the StandBy column and NameCaption
    /// from Name_Caption.
    /// </summary>
    void LoadArdorShopVehicleTable()
    {
        if( !Analysis( GetTextAsset( "ArdorShop_Vehicle" ), "IDX" ) )
            return;

        m_TBArdorShopVehicleDic.Clear();

        for( int i = 0; i < m_ParseLineList.Count; i++ )
        {
            string[] lineString = m_ParseLineList[i].Split( new char[] { '\t' } );

            if( lineString[0].Equals( string.Empty ) )
                break;

            TBArdorVehicle tbArdorShopVehicle = new TBArdorVehicle();

            tbArdorShopVehicle.Idx = GetString( lineString, "IDX" );
            tbArdorShopVehicle.Type = GetString( lineString, "Type" );
            tbArdorShopVehicle.CityLevel = GetInt( lineString, "CityLevel" );
            tbArdorShopVehicle.Prefab = GetString( lineString, "Prefab" );
            tbArdorShopVehicle.BuyType = GetString( lineString, "BuyType" );
            tbArdorShopVehicle.BuyCost = GetLong( lineString, "BuyCost" );
            tbArdorShopVehicle.TapMargin = GetInt( lineString, "TapMargin" );
            tbArdorShopVehicle.TaxMargin = GetInt( lineString, "TaxMargin" );
            tbArdorShopVehicle.Speed = GetFloat( lineString, "Speed" );
            tbArdorShopVehicle.StanBy = GetFloat( lineString, "StandBy" );
            tbArdorShopVehicle.Icon = GetString( lineString, "Icon" );
            tbArdorShopVehicle.CityExp = GetLong( lineString, "CityExp" );
            tbArdorShopVehicle.NameCaption = GetString( lineString, "Name_Caption" );

            m_TBArdorShopVehicleDic.Add( tbArdorShopVehicle.Idx, tbArdorShopVehicle );
        }
    }

    public TBArdorVehicle GetArdorShopVehicle( string idx )
    {
        if( m_TBArdorShopVehicleDic.ContainsKey( idx ) )
            return m_TBArdorShopVehicleDic[idx];
        else
        {
            string tableName = "TBArdorShopVehicle";
            MUtil.LogError( "Table : Not Exit Key " + tableName );
            return null;
        }
    }
    public List<TBArdorVehicle> GetArdorShopVehicleList()
    {
        List<TBArdorVehicle> ardorShopVehicleList = new List<TBArdorVehicle>();

        if( m_TBArdorShopVehicleDic != null )
        {
            foreach( KeyValuePair<string, TBArdorVehicle> dic in m_TBArdorShopVehicleDic )
            {
                ardorShopVehicleList.Add( dic.Value );
            }
        }
        if( ardorShopVehicleList.Count == 0 )
        {
            MUtil.LogError( "Table : Not Exit Key  TBArdorShopVehicle" );
        }

        return ardorShopVehicleList;
    }

    /// <summary>
    /// Returns the manager's own dictionary, not a copy, so any change by the caller alters later
    /// lookups. Returns null with a log when the dictionary is empty.
    /// </summary>
    public Dictionary<string, TBArdorVehicle> GetArdorVehicleDic()
    {
        if( m_TBArdorShopVehicleDic != null && m_TBArdorShopVehicleDic.Count >0)
        {
            return m_TBArdorShopVehicleDic;
        }
        else
        {
            MUtil.LogError( "Table : Not Exit Key  TBArdorShopVehicle" );
            return null;
        }
    }

    /// <summary>
    /// Shop prices and quantities come from the _KR-suffixed columns Cost_KR, Value_KR, Min_KR and
    /// Max_KR.
    /// </summary>
    void LoadShopTable()
    {
        if( !Analysis( GetTextAsset( "Shop" ), "IDX" ) )
            return;

        m_TBShopDic.Clear();

        for( int i = 0; i < m_ParseLineList.Count; i++ )
        {
            string[] lineString = m_ParseLineList[i].Split( new char[] { '\t' } );

            if( lineString[0].Equals( string.Empty ) )
                break;

            TBShop tbShop = new TBShop();

            tbShop.Idx = GetString( lineString, "IDX" );
            tbShop.Item = GetString( lineString, "Item" );
            tbShop.CostType = GetString( lineString, "CostType" );
            tbShop.Cost = GetLong( lineString, "Cost_KR" );
            tbShop.Value = GetLong( lineString, "Value_KR" );
            tbShop.Min = GetLong( lineString, "Min_KR" );
            tbShop.Max = GetLong( lineString, "Max_KR" );
            tbShop.Etc01 = GetLong( lineString, "Etc01" );
            tbShop.Etc02 = GetLong( lineString, "Etc02" );
            tbShop.Description = GetString( lineString, "Description" );
            tbShop.Caption = GetString( lineString, "Caption" );

            m_TBShopDic.Add( tbShop.Idx, tbShop );
        }
    }

    public TBShop GetShop( string idx )
    {
        if( m_TBShopDic.ContainsKey( idx ) )
            return m_TBShopDic[idx];
        else
        {
            string tableName = "TBShop";
            MUtil.LogError( "Table : Not Exit Key " + tableName +" / idx "+ idx);
            return null;
        }
    }
    /// <summary>
    /// Returns all non-null shop rows in a new list and does not log when it is empty.
    /// </summary>
    public List<TBShop> GetShopTableList()
    {
        List<TBShop> TbShopList = new List<TBShop>();
        foreach( KeyValuePair<string, TBShop> dic in m_TBShopDic )
        {
            if( dic.Value != null )
                TbShopList.Add( dic.Value );
        }
        return TbShopList;
    }

    /// <summary>
    /// Set article rows list up to six item and value pairs, Item01/Value01 through Item06/Value06,
    /// with the values stored as long.
    /// </summary>
    void LoadSetArticleTable()
    {
        if( !Analysis( GetTextAsset( "SetArticle" ), "IDX" ) )
            return;

        m_TBSetArticleDic.Clear();

        for( int i = 0; i < m_ParseLineList.Count; i++ )
        {
            string[] lineString = m_ParseLineList[i].Split( new char[] { '\t' } );

            if( lineString[0].Equals( string.Empty ) )
                break;

            TBSetArticle tbSetArticle = new TBSetArticle();

            tbSetArticle.Idx = GetString( lineString, "IDX" );
            tbSetArticle.Number = GetInt( lineString, "Number" );
            tbSetArticle.Item01 = GetString( lineString, "Item01" );
            tbSetArticle.Value01 = GetLong( lineString, "Value01" );
            tbSetArticle.Item02 = GetString( lineString, "Item02" );
            tbSetArticle.Value02 = GetLong( lineString, "Value02" );
            tbSetArticle.Item03 = GetString( lineString, "Item03" );
            tbSetArticle.Value03 = GetLong( lineString, "Value03" );
            tbSetArticle.Item04 = GetString( lineString, "Item04" );
            tbSetArticle.Value04 = GetLong( lineString, "Value04" );
            tbSetArticle.Item05 = GetString( lineString, "Item05" );
            tbSetArticle.Value05 = GetLong( lineString, "Value05" );
            tbSetArticle.Item06 = GetString( lineString, "Item06" );
            tbSetArticle.Value06 = GetLong( lineString, "Value06" );

            m_TBSetArticleDic.Add( tbSetArticle.Idx, tbSetArticle );
        }
    }

    public TBSetArticle GetSetArticle( string idx )
    {
        if( m_TBSetArticleDic.ContainsKey( idx ) )
            return m_TBSetArticleDic[idx];
        else
        {
            string tableName = "TBSetArticle";
            MUtil.LogError( "Table : Not Exit Key " + tableName );
            return null;
        }
    }

    /// <summary>
    /// EffetValue is read from the EffectValue01 column and ETC from the lowercase etc column.
    /// </summary>
    void LoadMissionTable()
    {
        if ( !Analysis(GetTextAsset( "Mission" ), "IDX" ) )
            return;

        m_TBMissionDic.Clear();

        for( int i = 0; i < m_ParseLineList.Count; i++ )
        {
            string[] lineString = m_ParseLineList[i].Split( new char[] { '\t' } );

            if( lineString[0].Equals( string.Empty ) )
                break;

            TBMission tbMission = new TBMission();

            tbMission.Idx = GetInt( lineString, "IDX" );
            tbMission.Type = GetString( lineString, "Type" );
            tbMission.Category = GetInt( lineString, "Category" );
            tbMission.Reward = GetString( lineString, "Reward" );
            tbMission.RewardValue = GetLong( lineString, "RewardValue" );
            tbMission.Effect = GetString( lineString, "Effect" );
            tbMission.EffetValue = GetLong( lineString, "EffectValue01" );
            tbMission.Icon = GetString( lineString, "Icon" );
            tbMission.TargetCaption = GetString( lineString, "TargetCaption" );
            tbMission.Discription = GetString( lineString, "Discription" );
            tbMission.ETC = GetString( lineString, "etc" );

            m_TBMissionDic.Add( tbMission.Idx, tbMission );
        }
    }

    public TBMission GetMission( int idx )
    {
        if( m_TBMissionDic.ContainsKey( idx ) )
            return m_TBMissionDic[idx];
        else
        {
            string tableName = "TBMission";
            MUtil.LogError( "Table : Not Exit Key " + tableName );
            return null;
        }
    }

    /// <summary>
    /// Picks a mission of the given category. An empty table gives null with a log; no row in the
    /// category gives null without a log; a single match is returned directly; otherwise
    /// MUtil.RandomInt chooses among the matching keys. Example: three matches give a keyList of
    /// three keys and an index requested between 0 and 2.
    /// </summary>
    public TBMission GetMissionForCategory( int category )
    {
        if( m_TBMissionDic.Count == 0 )
        {
            string tableName = "TBMission";
            MUtil.LogError( "Table : Not Exit Key " + tableName );
            return null;
        }
        List<int> keyList = new List<int>();

        foreach( KeyValuePair<int, TBMission> dic in m_TBMissionDic )
        {
            if( dic.Value.Category == category )
                keyList.Add( dic.Key );
        }
        if( keyList.Count == 0 )
        {
            return null;
        }
        else if( keyList.Count == 1 )
        {
            return m_TBMissionDic[keyList[0]];
        }
        else
        {
            return m_TBMissionDic[keyList[MUtil.RandomInt( 0, keyList.Count - 1 )]];
        }
    }
    /// <summary>
    /// Always returns a list, which is empty when the table holds no rows.
    /// </summary>
    public List<TBMission> GetMissionList()
    {
        List<TBMission> tbMissionList = new List<TBMission>();

        if( m_TBMissionDic != null && m_TBMissionDic.Count > 0 )
        {
            foreach( KeyValuePair<int, TBMission> dic in m_TBMissionDic )
            {
                tbMissionList.Add( dic.Value );
            }
            if( tbMissionList.Count == 0 )
            {
                string tableName = "TBMission";
                MUtil.LogError( "Table : Not Exit Key " + tableName );
            }
        }
        return tbMissionList;
    }
}
