/*
 * Stands in for the SimpleJSON library: JSON.Parse and read-only JSONNode over System.Text.Json.
 * A missing key, an index out of range or a JSON null reads as null; Value is a string's text or
 * the JSON text of anything else; AsInt and AsBool read Value as SimpleJSON does.
 */
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.From(JsonDocument.Parse(aJSON).RootElement);
        }
    }

    public class JSONNode
    {
        readonly JsonElement element;

        JSONNode(JsonElement element)
        {
            this.element = element;
        }

        internal static JSONNode From(JsonElement element)
        {
            return element.ValueKind == JsonValueKind.Null ? null : new JSONNode(element);
        }

        public JSONNode this[string aKey]
        {
            get
            {
                JsonElement value;
                return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(aKey, out value) ? From(value) : null;
            }
        }

        public JSONNode this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < Count && element.ValueKind == JsonValueKind.Array ? From(element[aIndex]) : null; }
        }

        public int Count
        {
            get
            {
                if (element.ValueKind == JsonValueKind.Array)
                    return element.GetArrayLength();
                return element.ValueKind == JsonValueKind.Object ? element.EnumerateObject().Count() : 0;
            }
        }

        public string Value
        {
            get { return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText(); }
        }

        public int AsInt
        {
            get
            {
                double number;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? (int)number : 0;
            }
        }

        public bool AsBool
        {
            get
            {
                bool flag;
                return bool.TryParse(Value, out flag) ? flag : !string.IsNullOrEmpty(Value);
            }
        }

        public override string ToString()
        {
            return element.GetRawText();
        }
    }
}
