using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace GARDETIA.Jalmetro2024.Global24
{
    internal partial class ObjectConverter
    {
        /// <summary>
        /// Reads a value held as object: an object or list written with its "$type" comes back as
        /// that type; plain values come back as themselves.
        /// </summary>
        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);
            switch (token.Type)
            {
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                case JTokenType.Object:
                    var typeName = (string?)token["$type"];
                    var type = typeName == null ? null : ResolveType(typeName);
                    if (type != null)
                        return token.ToObject(type, serializer);
                    return token.ToObject<System.Collections.Generic.Dictionary<string, object>>(serializer);
                case JTokenType.Array:
                    return token.ToObject<System.Collections.Generic.List<object>>(serializer);
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
