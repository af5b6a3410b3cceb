// Stand-in for the MiniJSON helper (MiniJSON.Json): JSON text to and from plain objects, built on System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>
        /// Parses JSON text into Dictionary&lt;string, object&gt;, List&lt;object&gt;, long (integers),
        /// double (other numbers), string, bool or null. Text that is not valid JSON gives null.
        /// </summary>
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                    return ToObject(doc.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object ToObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = ToObject(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray()) list.Add(ToObject(item));
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    if (e.TryGetInt64(out long l)) return l;
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Writes a value as JSON text: null, string, bool, char (a one-letter string), enums (their
        /// number), numbers, IDictionary (an object, keys as strings), IList or other IEnumerable (an
        /// array); anything else is written as the string its ToString() gives.
        /// </summary>
        public static string Serialize(object obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                    Write(writer, obj);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static void Write(Utf8JsonWriter w, object value)
        {
            switch (value)
            {
                case null:
                    w.WriteNullValue();
                    return;
                case string s:
                    w.WriteStringValue(s);
                    return;
                case bool b:
                    w.WriteBooleanValue(b);
                    return;
                case char c:
                    w.WriteStringValue(c.ToString());
                    return;
                // Enums are written as their number here; MiniJSON has no enum case and writes
                // such a value as the string ToString() gives, so there an enum comes out as its
                // name.
                case Enum en:
                    if (Convert.GetTypeCode(en) == TypeCode.UInt64) w.WriteNumberValue(Convert.ToUInt64(en));
                    else w.WriteNumberValue(Convert.ToInt64(en));
                    return;
                case IDictionary dict:
                    w.WriteStartObject();
                    foreach (DictionaryEntry entry in dict)
                    {
                        w.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture) ?? string.Empty);
                        Write(w, entry.Value);
                    }
                    w.WriteEndObject();
                    return;
                // Any IEnumerable becomes an array here, while MiniJSON treats only IList that way
                // and writes other collections, such as a HashSet, as their ToString() string.
                case IEnumerable items:
                    w.WriteStartArray();
                    foreach (object item in items) Write(w, item);
                    w.WriteEndArray();
                    return;
            }
            if (value is IConvertible && WriteNumber(w, value)) return;
            w.WriteStringValue(value.ToString());
        }

        static bool WriteNumber(Utf8JsonWriter w, object value)
        {
            switch (Convert.GetTypeCode(value))
            {
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Byte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                    w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                    return true;
                case TypeCode.UInt64:
                    w.WriteNumberValue(Convert.ToUInt64(value, CultureInfo.InvariantCulture));
                    return true;
                case TypeCode.Single:
                    float f = Convert.ToSingle(value, CultureInfo.InvariantCulture);
                    if (float.IsNaN(f) || float.IsInfinity(f)) w.WriteNullValue();
                    else w.WriteNumberValue(f);
                    return true;
                case TypeCode.Double:
                    double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    if (double.IsNaN(d) || double.IsInfinity(d)) w.WriteNullValue();
                    else w.WriteNumberValue(d);
                    return true;
                case TypeCode.Decimal:
                    w.WriteNumberValue(Convert.ToDecimal(value, CultureInfo.InvariantCulture));
                    return true;
                default:
                    return false;
            }
        }
    }
}
