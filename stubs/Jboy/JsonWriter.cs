// Stand-in for the Jboy JSON library: the writer. The text is written by System.Text.Json's
// Utf8JsonWriter; ToString gives what was written so far.
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Jboy
{
    public class JsonWriter
    {
        private readonly MemoryStream stream = new MemoryStream();
        private readonly Utf8JsonWriter writer;

        public JsonWriter()
        {
            writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }

        public void WriteObjectStart() { writer.WriteStartObject(); }

        public void WriteObjectEnd() { writer.WriteEndObject(); }

        public void WriteArrayStart() { writer.WriteStartArray(); }

        public void WriteArrayEnd() { writer.WriteEndArray(); }

        public void WritePropertyName(string name) { writer.WritePropertyName(name); }

        public void WriteString(string value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
            }
            else
            {
                writer.WriteStringValue(value);
            }
        }

        public void WriteNumber(double value) { writer.WriteNumberValue(value); }

        public void WriteLong(long value) { writer.WriteNumberValue(value); }

        public void WriteBoolean(bool value) { writer.WriteBooleanValue(value); }

        public void WriteNull() { writer.WriteNullValue(); }

        public override string ToString()
        {
            writer.Flush();
            return Encoding.UTF8.GetString(stream.GetBuffer(), 0, (int)stream.Length);
        }
    }
}
