// Stand-in for MiniJSON (third-party JSON helper): JsonDecode turns JSON text into Hashtable (objects),
// ArrayList (arrays), string, double (every number), bool and null, or gives null for text that is not
// JSON; JsonEncode writes such values (and any IDictionary, IList and number) back as JSON text, or gives
// null for a value it cannot write. The parsing and writing are System.Text.Json's.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class MiniJSON
{
    /// <summary>Parses JSON text; null when the text is null or not valid JSON.</summary>
    public static object JsonDecode(string json)
    {
        if (json == null)
        {
            return null;
        }

        try
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return ToValue(document.RootElement);
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>Writes a value as JSON text; null when it holds something JSON cannot carry.</summary>
    public static string JsonEncode(object json)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                if (!WriteValue(writer, json))
                {
                    return null;
                }
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    private static object ToValue(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                Hashtable table = new Hashtable();
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    table[property.Name] = ToValue(property.Value);
                }
                return table;
            case JsonValueKind.Array:
                ArrayList list = new ArrayList();
                foreach (JsonElement item in element.EnumerateArray())
                {
                    list.Add(ToValue(item));
                }
                return list;
            case JsonValueKind.String:
                return element.GetString();
            case JsonValueKind.Number:
                return element.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }

    private static bool WriteValue(Utf8JsonWriter writer, object value)
    {
        switch (value)
        {
            case null:
                writer.WriteNullValue();
                return true;
            case string text:
                writer.WriteStringValue(text);
                return true;
            case char character:
                writer.WriteStringValue(character.ToString());
                return true;
            case bool flag:
                writer.WriteBooleanValue(flag);
                return true;
            case IDictionary dictionary:
                writer.WriteStartObject();
                foreach (DictionaryEntry entry in dictionary)
                {
                    writer.WritePropertyName(entry.Key.ToString());
                    if (!WriteValue(writer, entry.Value))
                    {
                        return false;
                    }
                }
                writer.WriteEndObject();
                return true;
            case IEnumerable items:
                writer.WriteStartArray();
                foreach (object item in items)
                {
                    if (!WriteValue(writer, item))
                    {
                        return false;
                    }
                }
                writer.WriteEndArray();
                return true;
            case float single:
                if (float.IsNaN(single) || float.IsInfinity(single))
                {
                    return false;
                }
                writer.WriteNumberValue(single);
                return true;
            case double number:
                if (double.IsNaN(number) || double.IsInfinity(number))
                {
                    return false;
                }
                writer.WriteNumberValue(number);
                return true;
            case decimal money:
                writer.WriteNumberValue(money);
                return true;
            case Enum _:
                return false;
            case IConvertible convertible when IsInteger(convertible.GetTypeCode()):
                if (convertible.GetTypeCode() == TypeCode.UInt64)
                {
                    writer.WriteNumberValue(convertible.ToUInt64(null));
                }
                else
                {
                    writer.WriteNumberValue(convertible.ToInt64(null));
                }
                return true;
            default:
                return false;
        }
    }

    private static bool IsInteger(TypeCode code)
    {
        return code >= TypeCode.SByte && code <= TypeCode.UInt64;
    }
}
