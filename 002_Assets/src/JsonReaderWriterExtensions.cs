/*
 * Extensions over the Jboy JSON reader and writer for typed reads (enums, nullable numbers, lists,
 * arrays), skipping a value, and writer shortcuts. SkipObject reads one token and hands it to
 * SkipRecursive. For an array or object start, SkipRecursive calls SkipExtendedToken, which
 * consumes tokens up to the matching end and recurses into nested containers, optionally echoing
 * text into a StringBuilder. WriteObject and WriteArray write the opening token and return a
 * JsonWriterDisposable that holds the writer's matching end method, so a using block closes the
 * container on exit, even when an exception is thrown. Numbers are read as double by ReadNumber
 * and narrowed with Convert.
 */
using System;
using System.Collections.Generic;
using System.Text;

public static class JsonReaderWriterExtensions
{
    /// <summary>
    /// If the first token is a scalar, SkipRecursive does nothing further, so only that token is
    /// consumed and nothing is appended to builder.
    /// </summary>
    public static void SkipObject(this Jboy.JsonReader reader, StringBuilder builder = null)
    {
        object value;
        SkipRecursive(reader, reader.Read(out value), builder);
    } // method SkipObject

    private static void SkipExtendedToken(Jboy.JsonReader reader, Jboy.JsonToken endToken, StringBuilder builder)
    {
        // Runs until this level's end token. Nested starts are consumed completely by the
        // recursive call, so their end tokens never reach this comparison.
        while (true) {
            object obj;
            Jboy.JsonToken jsonToken = reader.Read(out obj);
            if (jsonToken == endToken) {
                break;
            }
            if (jsonToken == Jboy.JsonToken.ArrayStart || jsonToken == Jboy.JsonToken.ObjectStart) {
                SkipRecursive(reader, jsonToken, builder);
            }
            if (builder == null) {
                continue;
            }
            // Strings are wrapped in quotes, property names are quoted and followed by a colon,
            // and any other token appends its value object as it is.
            switch (jsonToken) {
            case Jboy.JsonToken.String:
                builder.Append('"').Append(obj).Append('"');
                break;
            case Jboy.JsonToken.PropertyName:
                builder.Append('"').Append(obj).Append('"').Append(':');
                break;
            default:
                builder.Append(obj);
                break;
            }
        }
    } // method SkipExtendedToken

    private static void SkipRecursive(Jboy.JsonReader reader, Jboy.JsonToken token, StringBuilder builder)
    {
        switch (token) {
        case Jboy.JsonToken.ArrayStart:
            if (builder != null) {
                builder.Append('[');
            }
            SkipExtendedToken(reader, Jboy.JsonToken.ArrayEnd, builder);
            if (builder != null) {
                builder.Append(']');
            }
            break;
        case Jboy.JsonToken.ObjectStart:
            if (builder != null) {
                builder.Append('{');
            }
            SkipExtendedToken(reader, Jboy.JsonToken.ObjectEnd, builder);
            if (builder != null) {
                builder.Append('}');
            }
            break;
        }
    } // method SkipRecursive

    public static T ReadEnum<T>(this Jboy.JsonReader reader, bool ignoreCase = true) where T: struct
    {
        // A struct constraint cannot require an enum, so the check is made at run time and throws
        // ArgumentException before anything is read.
        if (!typeof(T).IsEnum) {
            throw new ArgumentException("T must be an enum type (is " + typeof(T) + ").");
        }
        string s;
        T result2;
        // Both a non-string token and a failed parse end in the JsonException below.
        if (reader.TryReadString(out s) && EnumExtensions.TryParse<T>(s, out result2, ignoreCase)) {
            return result2;
        }
        throw new Jboy.JsonException("Could not deserialise Enum type: " + typeof(T));
    } // method ReadEnum

    public static T ReadEnumAttribString<T, A>(this Jboy.JsonReader reader, bool ignoreCase = true) where T: struct
        where A: Attribute
    {
        if (!typeof(T).IsEnum) {
            throw new ArgumentException("E must be an enum type (is " + typeof(T) + ").");
        }
        string s;
        T result;
        // The string is matched through EnumExtensions.TryFromAttribString using attribute type A;
        // a failure throws JsonException.
        if (reader.TryReadString(out s) && EnumExtensions.TryFromAttribString<T, A>(s, out result, ignoreCase)) {
            return result;
        }
        throw new Jboy.JsonException(
            "Could not deserialise Enum type: " + typeof(T) + " from Attribute type: " + typeof(A));
    } // method ReadEnumAttribString

    public static double? ReadNullableNumber(this Jboy.JsonReader reader)
    {
        // A null token yields null; otherwise the number is read as a double.
        return reader.TryReadNull()
            ? null
            : new Nullable<double>(reader.ReadNumber());
    } // method ReadNullableNumber

    public static int ReadInt32(this Jboy.JsonReader reader)
    {
        // Convert.ToInt32(double) rounds to the nearest value with ties to even (2.5 gives 2, 3.5
        // gives 4) and throws OverflowException when out of range.
        return Convert.ToInt32(reader.ReadNumber());
    } // method ReadInt32

    public static void WriteInt32(this Jboy.JsonWriter writer, int value)
    {
        // Every int converts to double exactly, so writing loses nothing.
        writer.WriteNumber(Convert.ToDouble(value));
    } // method WriteInt32

    public static uint ReadUInt32(this Jboy.JsonReader reader)
    {
        // Rounds like ReadInt32; values that round below zero or above uint.MaxValue throw
        // OverflowException.
        return Convert.ToUInt32(reader.ReadNumber());
    } // method ReadUInt32

    public static void WriteUInt32(this Jboy.JsonWriter writer, uint value)
    {
        writer.WriteNumber(Convert.ToDouble(value));
    } // method WriteUInt32

    public static uint? ReadNullableUInt32(this Jboy.JsonReader reader)
    {
        return reader.TryReadNull()
            ? null
            : new Nullable<uint>(Convert.ToUInt32(reader.ReadNumber()));
    } // method ReadNullableUInt32

    public static byte ReadByte(this Jboy.JsonReader reader)
    {
        // Values must round into 0 to 255, e.g. 255.6 rounds to 256 and throws OverflowException.
        return Convert.ToByte(reader.ReadNumber());
    } // method ReadByte

    public static byte? ReadNullableByte(this Jboy.JsonReader reader)
    {
        return reader.TryReadNull()
            ? null
            : new Nullable<byte>(Convert.ToByte(reader.ReadNumber()));
    } // method ReadNullableByte

    public static List<T> ReadNullableList<T>(this Jboy.JsonReader reader)
    {
        object value;
        // Reads the first token here so that JSON null can yield a null list; any other token goes
        // on to ReadListInternal.
        Jboy.JsonToken jsonToken = reader.Read(out value);
        if (jsonToken == Jboy.JsonToken.Null) {
            return null;
        }
        return ReadListInternal<T>(reader, jsonToken);
    } // method ReadNullableList

    public static List<T> ReadList<T>(this Jboy.JsonReader reader)
    {
        object value;
        return ReadListInternal<T>(reader, reader.Read(out value));
    } // method ReadList

    private static List<T> ReadListInternal<T>(Jboy.JsonReader reader, Jboy.JsonToken token)
    {
        if (token == Jboy.JsonToken.ArrayStart) {
            object value;
            List<T> list = new List<T>();
            while (reader.Read(out value) != Jboy.JsonToken.ArrayEnd) {
                T t = Jboy.Json.ReadObject<T>(reader);
                // Null results from ReadObject are dropped, so the list can be shorter than the
                // JSON array.
                if (t != null) {
                    list.Add(t);
                }
            }
            return list;
        }
        // Any first token other than ArrayStart throws, and the message names the token actually
        // found.
        throw new Jboy.JsonException("Expected ArrayStart token during List<" + typeof(T) + "> conversion, got: " +
            token);
    } // method ReadListInternal

    public static T[] ReadArray<T>(this Jboy.JsonReader reader)
    {
        object value;
        Jboy.JsonToken jsonToken = reader.Read(out value);
        if (jsonToken == Jboy.JsonToken.ArrayStart) {
            List<T> list = new List<T>();
            while (reader.Read(out value) != Jboy.JsonToken.ArrayEnd) {
                if (value != null) {
                    // The value is cast straight to T, so T must match the boxed runtime type
                    // exactly; unboxing a double as int throws InvalidCastException. Null values
                    // are skipped.
                    list.Add((T) value);
                }
            }
            return list.ToArray();
        }
        throw new Jboy.JsonException("Expected ArrayStart token during " + typeof(T) + "[] conversion, got: " +
            jsonToken);
    } // method ReadArray

    public static long[] ReadLongArray(this Jboy.JsonReader reader)
    {
        object value;
        Jboy.JsonToken jsonToken = reader.Read(out value);
        if (jsonToken == Jboy.JsonToken.ArrayStart) {
            List<long> list = new List<long>();
            while (reader.Read(out value) != Jboy.JsonToken.ArrayEnd) {
                // Convert.ToInt64 rounds doubles to the nearest value with ties to even.
                list.Add(Convert.ToInt64(value));
            }
            return list.ToArray();
        }
        throw new Jboy.JsonException("Expected ArrayStart token during long[] conversion, got: " + jsonToken);
    } // method ReadLongArray

    /// <summary>
    /// The property name is written only when given, so pass null for a value inside an array. The
    /// returned object must be disposed once to write the end token.
    /// </summary>
    public static JsonWriterDisposable WriteObject(this Jboy.JsonWriter writer, string propertyName = null)
    {
        if (propertyName != null) {
            writer.WritePropertyName(propertyName);
        }
        writer.WriteObjectStart();
        return new JsonWriterDisposable(writer.WriteObjectEnd);
    } // method WriteObject

    public static JsonWriterDisposable WriteArray(this Jboy.JsonWriter writer, string propertyName = null)
    {
        if (propertyName != null) {
            writer.WritePropertyName(propertyName);
        }
        writer.WriteArrayStart();
        return new JsonWriterDisposable(writer.WriteArrayEnd);
    } // method WriteArray

    public static void WriteArray<T>(this Jboy.JsonWriter writer, string propertyName, IEnumerable<T> items, Action<T> writeItem)
    {
        // The using block writes ArrayEnd even when writeItem throws.
        using (writer.WriteArray(propertyName)) {
            foreach (T item in items) {
                writeItem.Invoke(item);
            }
        }
    } // method WriteArray

    public static void WriteArray<T>(this Jboy.JsonWriter writer, string propertyName, IEnumerable<T> items, Action<int, T> writeItem)
    {
        using (writer.WriteArray(propertyName)) {
            int num = 0;
            foreach (T item in items) {
                // The index passed to writeItem starts at 0 and rises by one per item.
                writeItem.Invoke(num++, item);
            }
        }
    } // method WriteArray

    public static void WriteStringProperty(this Jboy.JsonWriter writer, string propertyName, string value)
    {
        writer.WritePropertyName(propertyName);
        writer.WriteString(value);
    } // method WriteStringProperty

    public static void WriteNumberProperty(this Jboy.JsonWriter writer, string propertyName, double value)
    {
        writer.WritePropertyName(propertyName);
        writer.WriteNumber(value);
    } // method WriteNumberProperty

    public static void WriteIntProperty(this Jboy.JsonWriter writer, string propertyName, int value)
    {
        writer.WritePropertyName(propertyName);
        // Goes through WriteInt32, so the int is written as a double number.
        WriteInt32(writer, value);
    } // method WriteIntProperty

    public static void WriteLongProperty(this Jboy.JsonWriter writer, string propertyName, long value)
    {
        writer.WritePropertyName(propertyName);
        writer.WriteLong(value);
    } // method WriteLongProperty

    public static void WriteBooleanProperty(this Jboy.JsonWriter writer, string propertyName, bool value)
    {
        writer.WritePropertyName(propertyName);
        writer.WriteBoolean(value);
    } // method WriteBooleanProperty

    public static void WriteNullProperty(this Jboy.JsonWriter writer, string propertyName)
    {
        writer.WritePropertyName(propertyName);
        writer.WriteNull();
    } // method WriteNullProperty

    /// <summary>
    /// Dispose runs the stored end action each time it is called, so disposing twice writes the end
    /// token twice.
    /// </summary>
    public class JsonWriterDisposable: IDisposable
    {
        private readonly Action disposeAction;

        public JsonWriterDisposable(Action disposeAction)
        {
            this.disposeAction = disposeAction;
        } // constructor

        public void Dispose()
        {
            this.disposeAction.Invoke();
        } // method Dispose
    } // class JsonWriterDisposable
} // class JsonReaderWriterExtensions
