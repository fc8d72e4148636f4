using Newtonsoft.Json;
using System;

namespace WhatsNew.win.Data.JSConverter
{
    /// <summary>
    /// Expects the date as a tick count, a number or a string. "0" gives DateTime.MinValue; null or a
    /// non-numeric string gives today. WriteJson emits the ticks as a number.
    /// </summary>
    class DateConverter : JsonConverter<DateTime>
    {
        public override DateTime ReadJson(JsonReader reader, Type objectType, DateTime existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            long ticks;
            if (long.TryParse(reader.Value?.ToString(), out ticks))
            {
                return new DateTime(ticks);
            }
            return DateTime.Today;
        }

        public override void WriteJson(JsonWriter writer, DateTime value, JsonSerializer serializer)
        {
            writer.WriteValue(value.Ticks);
        }
    }
}
