/*
 * Writes a System.Drawing.Color as a JSON object holding a type tag and its packed ARGB integer,
 * and reads it back from the "argb" field alone; the "$type" tag is written but never read.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Drawing;

namespace GARDETIA.Jalmetro2024
{
    /**
     * Writes a Color as its ARGB value and reads it back into a Color object.
     */
    internal class ColorJsonConverter : JsonConverter<Color>
    {
        public override void WriteJson(JsonWriter writer, Color value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("$type"); writer.WriteValue("System.Drawing.Color");
            writer.WritePropertyName("argb"); writer.WriteValue(value.ToArgb());
            writer.WriteEndObject();
        }

        public override Color ReadJson(JsonReader reader, Type objectType, Color existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var obj = JObject.Load(reader);
            int argb = obj["argb"].Value<int>();
            // Only the numeric value survives, so a named color such as Color.Red comes back
            // unnamed and is unequal to the original under Color.Equals.
            return Color.FromArgb(argb);
        }
    }
}
