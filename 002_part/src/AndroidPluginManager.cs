/*
 * Bridges the game and its Android activity through JSON strings. Outgoing messages are objects
 * with "sort" and "data" keys, sent to the activity's ReceiveFromUnity method; incoming ones
 * arrive in ReceiveFromAndroid and are routed by their "sort" value. InstanceInit runs the
 * start-up order: acquire the current activity, ask the Java side to set up billing with the
 * table's public key, then resolve analytics consent. Store responses fill m_InappItemList and
 * drive the game's in-app manager. The consent answer, whether just given or read from
 * PlayerPrefs, ends in AnalyticsInit, which always continues the intro.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One store product as reported by the Java side; each field is copied from its string value, and
/// the micro price is parsed to a double.
/// </summary>
public class InAppItem
{
    public string m_ProductID = string.Empty;
    public string m_Price = string.Empty;
    public string m_PriceCode = string.Empty;
    public double m_PriceMicro = 0;
}

public class AndroidPluginManager : SingletonMonoBehaviour<AndroidPluginManager>
{
    private AndroidJavaObject m_AndroidJavaObejct;
    /// <summary>
    /// Stored as "True"/"False" text in PlayerPrefs and read back with bool.Parse; it stays true
    /// until a consent answer arrives, so the prompt is shown on each launch until then.
    /// </summary>
    public bool AnalyticsPermissionFirst
    {
        get{ 
            return bool.Parse(PlayerPrefs.GetString("AnalyticsPermissionFirst", true.ToString()));
        }
        set{
            PlayerPrefs.SetString("AnalyticsPermissionFirst", value.ToString());
        }
    }

    /// <summary>
    /// Defaults to false, so analytics stays off unless the player has answered yes.
    /// </summary>
    public bool AnalyticsPermission
    {
        get{ 
            return bool.Parse(PlayerPrefs.GetString("AnalyticsPermission", false.ToString()));
        }
        set{
            PlayerPrefs.SetString("AnalyticsPermission", value.ToString());
        }
    }

    private AndroidJavaClass m_Permission;
    public List<InAppItem> m_InappItemList = new List<InAppItem>();

    //System Method

    public enum AndroidNativePermission
    {
        WRITE_EXTERNAL_STORAGE,
    }

    /// <summary>
    /// Init must cache the activity first: SendMessageToAndroid only logs when it is missing, and
    /// CheckAnalyticsPermission hands it to the Java prompt.
    /// </summary>
    public void InstanceInit()
    {
        if (Application.isEditor)
        {
            return;
        }
        Init();
        InAppInit();
        CheckAnalyticsPermission();

    }

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDestroy()
    {
        if (Application.isEditor)
        {
            return;
        }
        if (m_AndroidJavaObejct != null)
        {
            m_AndroidJavaObejct.Dispose();
        }
    }

    //AndroidJavaObject Init
    private bool Init()
    {
        if (Application.isEditor)
        {
            return false;
        }

        // The activity is fetched once and reused, so later calls return true immediately.
        if (m_AndroidJavaObejct != null)
        {
            return true;
        }
        try
        {
            var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            if (actClass != null)
            {
                // Reads the static currentActivity field of Unity's player class; the class handle
                // is disposed right away, while the activity object is kept until OnDestroy.
                m_AndroidJavaObejct = actClass.GetStatic<AndroidJavaObject>("currentActivity");
                actClass.Dispose();
                if (m_AndroidJavaObejct == null)
                {
                    //AndroidJavaException
                    return false;
                }

                return true;
            }
        }
        catch (UnityException e)
        {
            Debug.Log(e.ToString());
        }
        return false;
    }

    //Sned To Android
    public void SendMessageToAndroid(string sort, string data = null)
    {
        if (Application.isEditor)
        {
            return;
        }
        // Serialized as a two-key object, e.g. SendMessageToAndroid("InitBilling", key) sends
        // {"sort":"InitBilling","data":key}; data may be null.
        var jsonObject = new Dictionary<string, object>();

        jsonObject.Add("sort", sort);       //send msg sort
        jsonObject.Add("data", data);       //data

        try
        {
            //send UnityPlayer class's ReceiveFromUnity Method
            if (m_AndroidJavaObejct != null)
                m_AndroidJavaObejct.Call("ReceiveFromUnity", MiniJSON.Json.Serialize(jsonObject));
            else
                Debug.Log("aobject null");
        }
        catch (UnityException e)
        {
            Debug.Log(e.ToString());
        }
    }

    public void ReceiveFromAndroid(string data)      //delegate from android
    {
        //unity process depend void msg,boolen msg,idx msg
        var jsonObject = (Dictionary<string, object>)MiniJSON.Json.Deserialize(data);

        // A null or empty payload is only logged. Each branch below compares "sort" to one fixed
        // name, so a message with an unknown sort is ignored.
        if (jsonObject != null && jsonObject.Count > 0)
        {
            if (jsonObject.ContainsKey("sort"))
            {

                if (jsonObject["sort"].Equals("RequestItemListInit"))//요청 준비끝났을때 보내면댐
                {
                    SingletonMonoBehaviour<GameManager>.Instance.InAppManager.InitializePurchasing();
                }
                if (jsonObject["sort"].Equals("ResponseItemListInit"))//구매 리스트 받아옴
                {
                    List<string> keys = new List<string>();

                    // The list is replaced, not appended to, so a repeated response leaves only
                    // the latest products.
                    m_InappItemList = new List<InAppItem>();
                    foreach (KeyValuePair<string, object> kvp in jsonObject)
                    {
                        // Each key except "sort" must hold an object with productId, price,
                        // price_currency_code and price_amount_micros; a missing key throws, and
                        // so does a micro price that double.Parse rejects.
                        if (!kvp.Key.Equals("sort"))
                        {
                            Dictionary<string, object> tempDic = (Dictionary<string, object>)kvp.Value;
                            InAppItem temp = new InAppItem();
                            temp.m_ProductID = tempDic["productId"].ToString();
                            temp.m_Price = tempDic["price"].ToString();
                            temp.m_PriceCode = tempDic["price_currency_code"].ToString();
                            temp.m_PriceMicro = double.Parse(tempDic["price_amount_micros"].ToString());
                            m_InappItemList.Add(temp);
                        }
                    }
                    // The in-app manager is marked ready only after the whole list is built.
                    SingletonMonoBehaviour<GameManager>.Instance.InAppManager.m_init = true;
                }
                if(jsonObject["sort"].Equals("ResponseItemListInitFail"))//구매 리스트 실패
                {
                    Debug.Log("inApp init Failed");
                }

                if (jsonObject["sort"].Equals("buyItemSucess"))
                {
                    List<string> keys = new List<string>();

                    foreach (KeyValuePair<string, object> kvp in jsonObject)
                    {
                        if (!kvp.Key.Equals("sort"))
                        {
                            // Each non-"sort" value is passed as a string in its own BuyItemAdd
                            // call, so one message can credit several purchases.
                            SingletonMonoBehaviour<GameManager>.Instance.InAppManager.BuyItemAdd(kvp.Value.ToString());
                        }
                    }
                }
                if (jsonObject["sort"].Equals("buyItemFail"))
                {
                    SingletonMonoBehaviour<GameManager>.Instance.InAppManager.BuyItemFail();
                }
                // A blocked purchase takes the same failure path as an ordinary failed one.
                if (jsonObject["sort"].Equals("buyItemFailBlock"))
                {
                    SingletonMonoBehaviour<GameManager>.Instance.InAppManager.BuyItemFail();
                }

                if(jsonObject["sort"].Equals("AnalyticsResponse"))
                {
                    // The first-time flag is cleared before the answer is applied, so later
                    // launches skip the prompt and use the stored choice.
                    AnalyticsPermissionFirst = false;
                    // "value" must be text that bool.Parse accepts, such as "true" or "False".
                    AnalyticsPermission = bool.Parse(jsonObject["value"].ToString());
                    AnalyticsInit(AnalyticsPermission);
                }
            }
        }
        else
        {
            Debug.Log("Plugin Error");
        }
    }

    void CheckAnalyticsPermission()
    {
        // On first run the Java dialog is shown with the localized prompt, agree and disagree
        // captions. Its answer comes back as an "AnalyticsResponse" message, and that reply is
        // what reaches AnalyticsInit on this path.
        if(AnalyticsPermissionFirst)
        {
            m_Permission = new AndroidJavaClass("com.uncles.alrert.AlrertManager");
            if (m_Permission != null)
            {
                m_Permission.CallStatic("AnalyticsRequest", 
                    new object[]{m_AndroidJavaObejct,
                        SingletonMonoBehaviour<TableManager>.Instance.GetCaption("AnalyticsRequest",string.Empty),
                        SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_Agree",string.Empty),
                        SingletonMonoBehaviour<TableManager>.Instance.GetCaption("Name_DisAgree",string.Empty)
                    });
            }
        }else{
            AnalyticsInit(AnalyticsPermission);
        }
    }

    /// <summary>
    /// Called from both the stored-choice path and the prompt reply; the intro is continued whether
    /// or not analytics was enabled.
    /// </summary>
    private void AnalyticsInit(bool onAnalytics = false)
    {
        if( onAnalytics )
        {
            SingletonMonoBehaviour<AnalyticsManager>.Instance.Init ();
        }

        // Anyway start
        IntroContoller.Instance.ContinuedGame();
    }

    public void InAppInit()
    {
        //InApp Setting
        string PublicKey = SingletonMonoBehaviour<TableManager>.Instance.GetBasic("PublicKey");   //Public Key Load 
        
        SendMessageToAndroid("InitBilling", PublicKey);     //init item
    }

}
