using System.Buffers;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;

namespace Prilarel.Model.Shared;

/// <summary>
/// Provides utilities to work with json serialization.
/// </summary>
public sealed class JsonSerializationService
{
    /// <summary>
    /// Attempts to read a stream and deserialize all multiple value entities from this stream.
    /// This method copied the partial bytes from the stream buffer and and tries to deserialize a single entity as json.
    /// If success, this operation will continue copying the bytes from buffer and will try to deserialize other values until the stream reaches the end.
    /// </summary>
    public static bool TryDeserializeMultipleValueStream<TEntity>(Stream stream, [NotNullWhen(true)] out List<TEntity>? entities, JsonSerializerOptions? jsonSerializerOptions = null, int bufferSize = 4096)
    {
        // The stream must hold JSON objects back to back, optionally separated by whitespace. An
        // empty stream gives true with an empty list. bufferSize must be positive: with zero
        // nothing is ever read and the list stays empty.
        entities = new List<TEntity>();
        var buffer = new byte[bufferSize];

        try
        {
            //copy the first chunk of bytes from stream to buffer
            var bufferedBytesCount = stream.Read(buffer);
            var bufferSpan = buffer.AsSpan<byte>(0, bufferedBytesCount);

            // we will continuously try move the bytes from the stream buffer for a local buffer.
            // if the partial bytes resolves to a json, we will try to deserialize the type.
            while (true)
            {
                // Bytes already buffered are parsed first, and the stream is read only when no
                // complete object remains. On the load path entity is default, so nothing is
                // added. The loop ends at end of stream; an incomplete trailing object is dropped
                // and the result is still true.
                if (TryDeserialize(ref bufferSpan, out TEntity? entity, jsonSerializerOptions) // try to deserialize the first item
                    ||                                                                         // or                                                                      
                    TryLoadBytes(stream, ref buffer, ref bufferSpan))                          // fail, after that, try to load more bytes 
                
                // overall, if the stream has bytes, we will load more and try repeat the deserialization operation.
                {
                    if(entity is not null)
                    {
                        entities.Add(entity);
                    }

                    continue;
                }

                break;
            }
        }
        catch (Exception e)
        {
            // A top-level value that is not an object, or malformed JSON, ends here. Objects
            // already read are discarded and false is returned.
            entities = null;
            UtilityLog.WriteMessage(LogLevel.Error ,nameof(JsonSerializationService), e.Message, [e], nameof(TryDeserializeMultipleValueStream));  
        }
        
        return entities is not null;
    }

    /// <summary>
    /// Attempts to deserialize bytes as json.
    /// This operation is similar as JsonSerializer.Deserialize{"TEntity"}, but this method returns true if the deserialization worked.
    /// Also, the method returns in out param the unused bytes.
    /// </summary>
    /// <param name="buffer">A buffer of bytes.</param>
    /// <param name="entity">The deserialized type as CLR object.</param>
    /// <param name="jsonSerializerOptions">The options that will be used by serialization.</param>
    /// <typeparam name="TEntity">The type that will be deserialized.</typeparam>
    /// <returns>Return true if deserialization worked, otherwise false. After this operation the buffer span will be resized to the number of consumed bytes.</returns>
    private static bool TryDeserialize<TEntity>(ref Span<byte> buffer, [NotNullWhen(true)] out TEntity? entity, JsonSerializerOptions? jsonSerializerOptions = null)
    {
        entity = default;
        
        // we will read the buffer like we are looking for first two brackets.
        // after the matching, we will stop reading and the counter will know how many bytes are designated to the deserialized values.
        var reader = new Utf8JsonReader(buffer, isFinalBlock: false, state: default);
        // False on an empty buffer, or one holding only whitespace or a partial first token, since
        // isFinalBlock is false.
        if (!reader.Read())
        {
            return false;
        }
        
        // bracket open detected
        // any other start that aren't a bracket will throw an exception
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException(nameof(buffer));
        }

        // try skip finds the bracket close and stop the reading.
        if (!reader.TrySkip())
        {
            return false;
        }

        // quantity of bytes designed for serialized value
        var valueLength = Convert.ToInt32(reader.BytesConsumed);

        var jsonBuffer = buffer.Slice(0, valueLength);
        
        // remove the deserialized values from the buffer
        // after the operation the buffer will contain eventual unused bytes.
        buffer = buffer.Slice(valueLength, buffer.Length - valueLength);
        
        entity = JsonSerializer.Deserialize<TEntity>(jsonBuffer, jsonSerializerOptions);
        
        return entity is not null;
    }

    /// <summary>
    /// Tries to load more bytes from stream to buffer.
    /// </summary>
    /// <param name="stream">The stream to be read.</param>
    /// <param name="buffer">The buffer that the bytes will be copied to.</param>
    /// <param name="bufferSpan">The buffer span is a parsing span to buffer. Set the empty space of span to read the next bytes from stream to buffer.</param>
    /// <returns>True if the operation succeeded, otherwise false.</returns>
    private static bool TryLoadBytes(Stream stream, ref byte[] buffer, ref Span<byte> bufferSpan)
    {
        // expands the byte buffer if the buffer span is empty.
        // the span will contain the next bytes that will not be able to be deserialized.
        // we use the buffer to accumalate the next bytes from stream until the next bracket close occurs
        if (bufferSpan.Length == buffer.Length)
        {
            // Grows only when a single unfinished object fills the whole array, e.g. from 4096 to
            // 8192 bytes.
            Array.Resize(ref buffer, buffer.Length * 2);
        }

        // if the buffer span contain some bytes already, we bring them to the begin
        if (bufferSpan.Length > 0)
        {
            // Moves leftover bytes to the front. After a resize bufferSpan still points into the
            // old array, so this copy is also what carries them into the new one.
            bufferSpan.CopyTo(buffer);
        }

        // this slices the remaining empty space to load more bytes from stream
        var remainingSpace = buffer.AsSpan(bufferSpan.Length);
        var bytesCount = stream.Read(remainingSpace);

        bufferSpan = buffer.AsSpan(0, bufferSpan.Length + bytesCount);

        // The remaining space is never empty here, so Read returning 0 means end of stream.
        return bytesCount != 0;
    }
}
