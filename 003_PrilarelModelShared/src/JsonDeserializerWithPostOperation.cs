using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Prilarel.Model.Shared;

/// <summary>
/// Using this class you can implement json deserialization that will run a post operation inside the deserialization flow.
/// </summary>
/// <typeparam name="TObject">The type that will be converted from json to CLR object.</typeparam>
public abstract class JsonDeserializerWithPostOperation<TObject> : JsonConverter<TObject>
{
    public abstract void OnAfterSerialization(TObject instance);

    public override bool CanWrite => false;

    public override void WriteJson(JsonWriter writer, TObject? value, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }

    public override TObject? ReadJson(JsonReader reader, Type objectType, TObject? existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        // A JSON null reads as null; otherwise the current token must be a JSON object, and arrays
        // throw here.
        if (reader.TokenType == JsonToken.Null)
            return default;
        var jsonObject = JObject.Load(reader);
        // ToObject does not use the serializer passed in, so its settings and converters do not
        // apply here.
        var instance = jsonObject.ToObject<TObject>();

        // The hook runs only for non-null instances, once per object read.
        if (instance is not null)
            OnAfterSerialization(instance);

        return instance;
    }
}
