// Stand-in for the Android side of the game's plug-ins (Unity's AndroidJavaClass/AndroidJavaObject
// bridge): the activity's billing (store catalogue file, purchases answered unpaid) and the
// analytics consent dialog (answers agree), replying on the next frame by UnitySendMessage to the
// object AndroidPluginManager, method ReceiveFromAndroid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string m_ClassName;

        /// <summary>
        /// The arguments are ignored and no Java object is created; only the class name is kept for
        /// Call, GetStatic and CallStatic to match against, while Unity passes the arguments to the
        /// Java constructor.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }

        public void Call(string methodName, params object[] args)
        {
            if (m_ClassName == Stubs.AndroidDevice.ActivityClass && methodName == "ReceiveFromUnity")
                Stubs.AndroidDevice.ReceiveFromUnity((string)args[0]);
            else
                throw new UnityException("AndroidJavaException: no method " + methodName + " on " + m_ClassName);
        }

        /// <summary>
        /// Only UnityPlayer.currentActivity is answered here and any other field throws, whereas
        /// Unity reads any static field through JNI.
        /// </summary>
        public T GetStatic<T>(string fieldName)
        {
            if (m_ClassName == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject(Stubs.AndroidDevice.ActivityClass);
            throw new UnityException("AndroidJavaException: no field " + fieldName + " on " + m_ClassName);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            if (m_ClassName == "com.uncles.alrert.AlrertManager" && methodName == "AnalyticsRequest")
                Stubs.AndroidDevice.AnalyticsRequest(args);
            else
                throw new UnityException("AndroidJavaException: no static method " + methodName + " on " + m_ClassName);
        }

        /// <summary>
        /// Empty here; in Unity, Dispose releases the reference to the Java object.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace Stubs
{
    public static class AndroidDevice
    {
        internal const string ActivityClass = "com.unity3d.player.UnityPlayerActivity";

        /// <summary>
        /// The store's answer to a purchase: unpaid. Only test code may replace it.
        /// </summary>
        public static Func<string, bool> PurchaseAnswer = product => false;

        static AndroidDevice() { Engine.ResetHooks += () => PurchaseAnswer = product => false; }

        static void Reply(Dictionary<string, object> message)
        {
            string json = MiniJSON.Json.Serialize(message);
            Debug.Log("[Android] reply " + json);
            Engine.NextFrame(() =>
            {
                GameObject receiver = GameObject.Find("AndroidPluginManager");
                if (receiver != null) receiver.SendMessage("ReceiveFromAndroid", json);
                else Debug.LogError("[Android] UnitySendMessage: no object AndroidPluginManager");
            });
        }

        static Dictionary<string, Dictionary<string, object>> Catalogue()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Android", "StoreCatalogue.txt");
            string[] lines = File.ReadAllLines(path).Where(l => l.Trim().Length > 0).ToArray();
            string[] header = lines[0].Split('\t');
            return lines.Skip(1).Select(l => l.Split('\t'))
                .ToDictionary(cells => cells[0], cells => header.Select((h, i) => (h, i)).ToDictionary(x => x.h, x => (object)cells[x.i]));
        }

        internal static void ReceiveFromUnity(string json)
        {
            Dictionary<string, object> message = (Dictionary<string, object>)MiniJSON.Json.Deserialize(json);
            string sort = message["sort"].ToString();
            object data = message.ContainsKey("data") ? message["data"] : null;
            Debug.Log("[Android] " + sort + " " + data);
            switch (sort)
            {
                case "InitBilling":
                    Reply(new Dictionary<string, object> { { "sort", "RequestItemListInit" } });
                    break;
                case "ItemListInit":
                    Dictionary<string, Dictionary<string, object>> catalogue = Catalogue();
                    Dictionary<string, object> reply = new Dictionary<string, object> { { "sort", "ResponseItemListInit" } };
                    Dictionary<string, object> asked = (Dictionary<string, object>)MiniJSON.Json.Deserialize(data.ToString());
                    foreach (var entry in asked)
                        if (catalogue.TryGetValue(entry.Value.ToString(), out Dictionary<string, object> product)) reply[entry.Key] = product;
                    Reply(reply);
                    break;
                case "ItemBuy":
                    string id = data.ToString();
                    bool paid = PurchaseAnswer(id);
                    Debug.Log("[Android] purchase of " + id + (paid ? " paid" : " not paid"));
                    Reply(paid ? new Dictionary<string, object> { { "sort", "buyItemSucess" }, { "0", id } }
                               : new Dictionary<string, object> { { "sort", "buyItemFail" } });
                    break;
                default:
                    Debug.LogError("[Android] unknown message " + sort);
                    break;
            }
        }

        internal static void AnalyticsRequest(object[] args)
        {
            Debug.Log("[Android] analytics consent asked: " + string.Join(" / ", args.Skip(1)) + " -> agree");
            Reply(new Dictionary<string, object> { { "sort", "AnalyticsResponse" }, { "value", true } });
        }
    }
}
