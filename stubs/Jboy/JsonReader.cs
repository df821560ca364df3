// Stand-in for the Jboy JSON library: the token reader. The scanning is handed to System.Text.Json's
// Utf8JsonReader, one token at a time, so a fault in the text shows up where it is read.
using System;
using System.Text;
using System.Text.Json;

namespace Jboy
{
    public enum JsonToken
    {
        ObjectStart,
        ObjectEnd,
        ArrayStart,
        ArrayEnd,
        PropertyName,
        String,
        Number,
        Boolean,
        Null
    }

    public class JsonException : Exception
    {
        public JsonException(string message) : base(message) { }

        public JsonException(string message, Exception inner) : base(message, inner) { }
    }

    public class JsonReader
    {
        private readonly byte[] bytes;
        private int position;
        private JsonReaderState state;

        // One token read ahead by the Try* methods and not yet taken.
        private bool hasPeeked;
        private JsonToken peekedToken;
        private object peekedValue;

        public JsonReader(string json)
        {
            bytes = Encoding.UTF8.GetBytes(json ?? string.Empty);
            state = new JsonReaderState(new JsonReaderOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
        }

        /// <summary>Takes the next token; value is the string, the number (double), the bool or null.</summary>
        public JsonToken Read(out object value)
        {
            if (hasPeeked)
            {
                hasPeeked = false;
                value = peekedValue;
                return peekedToken;
            }
            return Scan(out value);
        }

        private JsonToken Scan(out object value)
        {
            var reader = new Utf8JsonReader(new ReadOnlySpan<byte>(bytes, position, bytes.Length - position), true, state);
            try
            {
                if (!reader.Read())
                {
                    throw new JsonException("Unexpected end of JSON text at " + position);
                }
                JsonToken token;
                value = null;
                switch (reader.TokenType)
                {
                case JsonTokenType.StartObject: token = JsonToken.ObjectStart; break;
                case JsonTokenType.EndObject: token = JsonToken.ObjectEnd; break;
                case JsonTokenType.StartArray: token = JsonToken.ArrayStart; break;
                case JsonTokenType.EndArray: token = JsonToken.ArrayEnd; break;
                case JsonTokenType.PropertyName: token = JsonToken.PropertyName; value = reader.GetString(); break;
                case JsonTokenType.String: token = JsonToken.String; value = reader.GetString(); break;
                case JsonTokenType.Number: token = JsonToken.Number; value = reader.GetDouble(); break;
                case JsonTokenType.True: token = JsonToken.Boolean; value = true; break;
                case JsonTokenType.False: token = JsonToken.Boolean; value = false; break;
                case JsonTokenType.Null: token = JsonToken.Null; break;
                default: throw new JsonException("Unexpected JSON token " + reader.TokenType + " at " + position);
                }
                position += (int)reader.BytesConsumed;
                state = reader.CurrentState;
                return token;
            }
            catch (System.Text.Json.JsonException ex)
            {
                throw new JsonException(ex.Message, ex);
            }
        }

        private JsonToken Peek()
        {
            if (!hasPeeked)
            {
                peekedToken = Scan(out peekedValue);
                hasPeeked = true;
            }
            return peekedToken;
        }

        private bool TryRead(JsonToken expected, out object value)
        {
            if (Peek() != expected)
            {
                value = null;
                return false;
            }
            return Read(out value) == expected;
        }

        private object Expect(JsonToken expected)
        {
            object value;
            JsonToken token = Read(out value);
            if (token != expected)
            {
                throw new JsonException("Expected " + expected + ", got " + token);
            }
            return value;
        }

        public void ReadObjectStart() { Expect(JsonToken.ObjectStart); }

        public void ReadObjectEnd() { Expect(JsonToken.ObjectEnd); }

        public void ReadArrayStart() { Expect(JsonToken.ArrayStart); }

        public string ReadPropertyName() { return (string)Expect(JsonToken.PropertyName); }

        public string ReadString() { return (string)Expect(JsonToken.String); }

        public double ReadNumber() { return (double)Expect(JsonToken.Number); }

        public bool TryReadObjectStart() { object v; return TryRead(JsonToken.ObjectStart, out v); }

        public bool TryReadObjectEnd() { object v; return TryRead(JsonToken.ObjectEnd, out v); }

        public bool TryReadArrayEnd() { object v; return TryRead(JsonToken.ArrayEnd, out v); }

        public bool TryReadNull() { object v; return TryRead(JsonToken.Null, out v); }

        public bool TryReadPropertyName(out string name)
        {
            object v;
            bool ok = TryRead(JsonToken.PropertyName, out v);
            name = (string)v;
            return ok;
        }

        public bool TryReadString(out string text)
        {
            object v;
            bool ok = TryRead(JsonToken.String, out v);
            text = (string)v;
            return ok;
        }
    }
}
