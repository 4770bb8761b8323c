// Stand-in for Prime31's JSON helpers (Prime31.Json and JsonObject), handing on to System.Text.Json. A decoded tree is
// made as Prime31's MiniJSON makes it: JsonObject (a Dictionary<string, object>), List<object>, string, double, bool, null.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Prime31
{
    public static class Json
    {
        private static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { IncludeFields = true };

        public static string encode(object obj)
        {
            return JsonSerializer.Serialize(obj);
        }

        public static string jsonEncode(object obj)
        {
            return encode(obj);
        }

        /// <summary>The object the tree (or its rootElement branch) describes, its public fields filled.</summary>
        public static T decodeObject<T>(object jsonObject, string rootElement)
        {
            object root = rootElement == null ? jsonObject : ((IDictionary<string, object>)jsonObject)[rootElement];
            return JsonSerializer.Deserialize<T>(encode(root), s_options);
        }

        internal static object decode(string json)
        {
            using (var document = JsonDocument.Parse(json))
            {
                return Tree(document.RootElement);
            }
        }

        private static object Tree(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JsonObject();
                    foreach (var property in element.EnumerateObject())
                    {
                        obj[property.Name] = Tree(property.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    return element.EnumerateArray().Select(Tree).ToList();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.GetDouble();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return element.GetBoolean();
                default:
                    return null;
            }
        }
    }

    public class JsonObject : Dictionary<string, object>
    {
        /// <summary>The JSON text of the object.</summary>
        public override string ToString()
        {
            return Json.encode(this);
        }
    }
}
