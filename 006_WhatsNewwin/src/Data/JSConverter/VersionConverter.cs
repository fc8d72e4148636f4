/*
 * Turns version strings such as "10.0" into Version. A string that Version.TryParse rejects
 * becomes 0.0, which VersionRange.Matches treats as no lower bound for min and no upper bound for
 * max.
 */
using Newtonsoft.Json;
using System;

namespace WhatsNew.win.Data.JSConverter
{
    public class VersionConverter : JsonConverter<Version>
    {
        public override Version ReadJson(JsonReader reader, Type objectType, Version existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (Version.TryParse((string)reader.Value, out Version v))
            {
                return v;
            }

            return new System.Version();
        }

        public override void WriteJson(JsonWriter writer, Version value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }
    }
}
