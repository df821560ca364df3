// Stand-in for the Jboy JSON library: Json.ReadObject/WriteObject through the codecs the game
// registers with Json.AddCodec.
using System;
using System.Collections.Generic;

namespace Jboy
{
    public static class Json
    {
        private static readonly Dictionary<Type, Func<JsonReader, object>> readers = new Dictionary<Type, Func<JsonReader, object>>();
        private static readonly Dictionary<Type, Action<JsonWriter, object>> writers = new Dictionary<Type, Action<JsonWriter, object>>();

        public static void AddCodec<T>(Func<JsonReader, object> deserializer, Action<JsonWriter, object> serializer)
        {
            readers[typeof(T)] = deserializer;
            writers[typeof(T)] = serializer;
        }

        public static T ReadObject<T>(JsonReader reader)
        {
            Func<JsonReader, object> codec;
            if (!readers.TryGetValue(typeof(T), out codec))
            {
                throw new JsonException("No codec registered to read " + typeof(T));
            }
            return (T)codec(reader);
        }

        public static string WriteObject(object obj)
        {
            Action<JsonWriter, object> codec;
            if (obj == null || !writers.TryGetValue(obj.GetType(), out codec))
            {
                throw new JsonException("No codec registered to write " + (obj == null ? "null" : obj.GetType().ToString()));
            }
            var writer = new JsonWriter();
            codec(writer, obj);
            return writer.ToString();
        }
    }
}
