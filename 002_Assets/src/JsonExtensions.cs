/*
 * Supplies serializer and deserializer callbacks for the Jboy JSON writer and reader that throw
 * NotImplementedException when invoked.
 */
using System;
using UnityEngine;
using Jboy;
public static class JsonExtensions {
    public static void UnimplementedSerializer(JsonWriter writer, object value) {
        throw new NotImplementedException();
    }

    public static object UnimplementedDeserializer(JsonReader reader) {
        throw new NotImplementedException();
    }
}
