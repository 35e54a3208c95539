using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace QualaRix.Models
{
    /// <summary>
    /// Reads PWBadge.BadgeType given either as the badge type ID string or as a PWBadgeType object,
    /// and keeps its BadgeTypeID. It writes the ID string.
    /// </summary>
    internal class BadgeTypeConverter : JsonConverter<string>
    {
        public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.StartObject)
            {
                return JsonSerializer.Deserialize<PWBadgeType>(ref reader, options)?.BadgeTypeID;
            }

            return reader.GetString();
        }

        public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value);
        }
    }
}
