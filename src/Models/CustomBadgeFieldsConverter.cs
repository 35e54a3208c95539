using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace QualaRix.Models
{
    /// <summary>
    /// Reads the custom badge fields, a list of name and value entries, into a dictionary by field
    /// name, and writes the dictionary back as that list.
    /// </summary>
    internal class CustomBadgeFieldsConverter : JsonConverter<Dictionary<string, string>>
    {
        private class CustomBadgeField
        {
            public string Name { get; set; }
            public string Value { get; set; }
        }

        public override Dictionary<string, string> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return JsonSerializer.Deserialize<List<CustomBadgeField>>(ref reader, options)?.ToDictionary(f => f.Name, f => f.Value);
        }

        public override void Write(Utf8JsonWriter writer, Dictionary<string, string> value, JsonSerializerOptions options)
        {
            JsonSerializer.Serialize(writer, value.Select(f => new CustomBadgeField { Name = f.Key, Value = f.Value }).ToList(), options);
        }
    }
}
