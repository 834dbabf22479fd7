/*
 * Writes times as HHmm integers in JSON and reads them back, so 09:05 is stored as 905.
 */
using System;
using Newtonsoft.Json;

namespace Prilarel.Model.Shared;

public class TimeOnlyConverter : JsonConverter<TimeOnly?>
{

    public override void WriteJson(JsonWriter writer, TimeOnly? value, JsonSerializer? serializer)
    {
        if (value is null) return;
        var str = value.Value.ToString("HHmm");
        var asInt = int.Parse(str);
        writer.WriteValue(asInt);
    }

    public override TimeOnly? ReadJson(JsonReader reader, Type objectType, TimeOnly? existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
            return null;
        if (reader.TokenType != JsonToken.Integer)
            throw new JsonSerializationException($"Unexpected token type: {reader.TokenType}");

        try
        {
            // Padding restores the leading zero: 905 formats as "0905", which ParseExact reads as
            // 09:05.
            var str = $"{reader.Value:0000}";
            return TimeOnly.ParseExact(str, "HHmm");
        }
        catch (Exception ex)
        {
            throw new JsonSerializationException($"Error deserializing '{reader.Value}' as type '{objectType.FullName}'.", ex);
        }
    }
}
