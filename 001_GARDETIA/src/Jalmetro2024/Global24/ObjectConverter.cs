/*
 * Claims only members declared exactly as object. Writing is switched off, so the serializer's own
 * output is used. A type-name helper resolves a name with Type.GetType first, then by scanning
 * loaded assemblies.
 */
using Newtonsoft.Json;
using System;
using System.Linq;

namespace GARDETIA.Jalmetro2024.Global24
{
    internal partial class ObjectConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(object);
        }

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        private static Type? ResolveType(string typeName)
        {
            // Case 1: assembly-qualified name
            var type = Type.GetType(typeName);
            if (type != null) return type;

            // Case 2: runtime-qualified name → take short name
            var shortName = typeName.Split(',')[0].Trim();
            // Fallback keeps the text before the first comma, e.g. "A.B, Lib" gives "A.B", and
            // returns the first loaded assembly's match, or null when none defines it.
            return AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(shortName))
                .FirstOrDefault(t => t != null);
        
        }
    }

}
