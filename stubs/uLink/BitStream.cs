// Stand-in for the uLink networking library: BitStream, the buffer that RPC arguments, state sync
// and approval/initial data are written to and read back from, and BitStreamCodec, the table of
// custom serializers for the game's own types. Values are stored little-endian, one after another,
// and read back in the order they were written; a [Serializable] class with no codec goes field by field.
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Text;

namespace uLink
{
    public class BitStream
    {
        private byte[] buffer;
        private int length;
        private int readPosition;

        /// <summary>An empty stream to write to.</summary>
        public BitStream(bool isTypeSafe)
        {
            buffer = new byte[32];
            this.isTypeSafe = isTypeSafe;
            isWriting = true;
        }

        /// <summary>A stream to read the given bytes from.</summary>
        public BitStream(byte[] data, bool isTypeSafe)
        {
            buffer = data == null ? new byte[0] : (byte[])data.Clone();
            length = buffer.Length;
            this.isTypeSafe = isTypeSafe;
        }

        internal bool isTypeSafe { get; private set; }

        public bool isWriting { get; private set; }

        public int bytesRemaining { get { return length - readPosition; } }

        public bool isEOF { get { return readPosition >= length; } }

        /// <summary>The bytes written so far.</summary>
        public byte[] GetDataByteArray()
        {
            byte[] result = new byte[length];
            Buffer.BlockCopy(buffer, 0, result, 0, length);
            return result;
        }

        // ---- raw bytes ----

        private void Put(byte[] bytes)
        {
            if (length + bytes.Length > buffer.Length)
            {
                Array.Resize(ref buffer, Math.Max(buffer.Length * 2, length + bytes.Length));
            }
            Buffer.BlockCopy(bytes, 0, buffer, length, bytes.Length);
            length += bytes.Length;
        }

        private byte[] Take(int count)
        {
            if (count < 0 || count > bytesRemaining)
            {
                throw new InvalidOperationException("BitStream: reading " + count + " bytes with " + bytesRemaining + " left");
            }
            byte[] result = new byte[count];
            Buffer.BlockCopy(buffer, readPosition, result, 0, count);
            readPosition += count;
            return result;
        }

        // ---- typed forms ----

        public void WriteBoolean(bool value) { WriteByte(value ? (byte)1 : (byte)0); }
        public bool ReadBoolean() { return ReadByte() != 0; }

        public void WriteByte(byte value) { Put(new[] { value }); }
        public byte ReadByte() { return Take(1)[0]; }

        public void WriteInt32(int value) { Put(BitConverter.GetBytes(value)); }
        public int ReadInt32() { return BitConverter.ToInt32(Take(4), 0); }

        public void WriteUInt32(uint value) { Put(BitConverter.GetBytes(value)); }
        public uint ReadUInt32() { return BitConverter.ToUInt32(Take(4), 0); }

        public void WriteInt64(long value) { Put(BitConverter.GetBytes(value)); }
        public long ReadInt64() { return BitConverter.ToInt64(Take(8), 0); }

        public void WriteDouble(double value) { Put(BitConverter.GetBytes(value)); }
        public double ReadDouble() { return BitConverter.ToDouble(Take(8), 0); }

        /// <summary>A null string reads back as null.</summary>
        public void WriteString(string value)
        {
            if (value == null) { WriteInt32(-1); return; }
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            WriteInt32(bytes.Length);
            Put(bytes);
        }

        public string ReadString()
        {
            int count = ReadInt32();
            return count < 0 ? null : Encoding.UTF8.GetString(Take(count));
        }

        public void WriteBytes(byte[] value)
        {
            if (value == null) { WriteInt32(-1); return; }
            WriteInt32(value.Length);
            Put(value);
        }

        public byte[] ReadBytes()
        {
            int count = ReadInt32();
            return count < 0 ? null : Take(count);
        }

        public void WriteIPEndPoint(IPEndPoint value)
        {
            WriteBytes(value == null ? null : value.Address.GetAddressBytes());
            WriteInt32(value == null ? 0 : value.Port);
        }

        public IPEndPoint ReadIPEndPoint()
        {
            byte[] address = ReadBytes();
            int port = ReadInt32();
            return address == null ? null : new IPEndPoint(new IPAddress(address), port);
        }

        public void WriteNetworkViewID(NetworkViewID value) { WriteInt32(value.id); }
        public NetworkViewID ReadNetworkViewID() { return new NetworkViewID(ReadInt32()); }

        /// <summary>Writes the unread part of another stream, which ReadBitStream gives back as a stream of its own.</summary>
        public void WriteBitStream(BitStream value)
        {
            WriteBytes(value == null ? null : value.UnreadBytes());
        }

        public BitStream ReadBitStream()
        {
            byte[] bytes = ReadBytes();
            return bytes == null ? null : new BitStream(bytes, isTypeSafe);
        }

        private byte[] UnreadBytes()
        {
            byte[] result = new byte[bytesRemaining];
            Buffer.BlockCopy(buffer, readPosition, result, 0, result.Length);
            return result;
        }

        // ---- any type ----

        public void Write<T>(T value, params object[] codecOptions)
        {
            WriteObject(typeof(T), value, codecOptions);
        }

        public T Read<T>(params object[] codecOptions)
        {
            return (T)ReadObject(typeof(T), codecOptions);
        }

        /// <summary>False (and nothing consumed) when the stream is used up or the next value is not a T.</summary>
        public bool TryRead<T>(out T value)
        {
            int start = readPosition;
            if (!isEOF)
            {
                try
                {
                    value = Read<T>();
                    return true;
                }
                catch (Exception)
                {
                    readPosition = start;
                }
            }
            value = default(T);
            return false;
        }

        public void WriteObject(RuntimeTypeHandle typeHandle, object value, params object[] codecOptions)
        {
            WriteObject(Type.GetTypeFromHandle(typeHandle), value, codecOptions);
        }

        public object ReadObject(RuntimeTypeHandle typeHandle, params object[] codecOptions)
        {
            return ReadObject(Type.GetTypeFromHandle(typeHandle), codecOptions);
        }

        internal void WriteObject(Type type, object value, params object[] codecOptions)
        {
            BitStreamCodec codec = BitStreamCodec.Find(type);
            if (codec != null)
            {
                if (codec.serializer == null)
                {
                    throw new NotSupportedException("BitStream: no serializer registered for " + type);
                }
                codec.serializer(this, value, codecOptions);
                return;
            }
            Type nullable = Nullable.GetUnderlyingType(type);
            if (nullable != null)
            {
                WriteBoolean(value != null);
                if (value != null) { WriteObject(nullable, value, codecOptions); }
                return;
            }
            if (type.IsEnum)
            {
                WriteObject(Enum.GetUnderlyingType(type), Convert.ChangeType(value, Enum.GetUnderlyingType(type)), codecOptions);
                return;
            }
            if (type == typeof(byte[])) { WriteBytes((byte[])value); return; }
            if (type.IsArray)
            {
                Array array = (Array)value;
                WriteInt32(array == null ? -1 : array.Length);
                if (array != null)
                {
                    foreach (object item in array) { WriteObject(type.GetElementType(), item, codecOptions); }
                }
                return;
            }
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: WriteBoolean((bool)value); return;
                case TypeCode.Byte: WriteByte((byte)value); return;
                case TypeCode.SByte: WriteByte(unchecked((byte)(sbyte)value)); return;
                case TypeCode.Int16: Put(BitConverter.GetBytes((short)value)); return;
                case TypeCode.UInt16: Put(BitConverter.GetBytes((ushort)value)); return;
                case TypeCode.Int32: WriteInt32((int)value); return;
                case TypeCode.UInt32: WriteUInt32((uint)value); return;
                case TypeCode.Int64: WriteInt64((long)value); return;
                case TypeCode.UInt64: Put(BitConverter.GetBytes((ulong)value)); return;
                case TypeCode.Single: Put(BitConverter.GetBytes((float)value)); return;
                case TypeCode.Double: WriteDouble((double)value); return;
                case TypeCode.Char: Put(BitConverter.GetBytes((char)value)); return;
                case TypeCode.String: WriteString((string)value); return;
                case TypeCode.DateTime: WriteInt64(((DateTime)value).ToBinary()); return;
                case TypeCode.Decimal:
                    foreach (int part in decimal.GetBits((decimal)value)) { WriteInt32(part); }
                    return;
            }
            if (type == typeof(UnityEngine.Vector2)) { UnityEngine.Vector2 v = (UnityEngine.Vector2)value; WriteFloats(v.x, v.y); return; }
            if (type == typeof(UnityEngine.Vector3)) { UnityEngine.Vector3 v = (UnityEngine.Vector3)value; WriteFloats(v.x, v.y, v.z); return; }
            if (type == typeof(UnityEngine.Vector4)) { UnityEngine.Vector4 v = (UnityEngine.Vector4)value; WriteFloats(v.x, v.y, v.z, v.w); return; }
            if (type == typeof(UnityEngine.Quaternion)) { UnityEngine.Quaternion q = (UnityEngine.Quaternion)value; WriteFloats(q.x, q.y, q.z, q.w); return; }
            if (type == typeof(UnityEngine.Color)) { UnityEngine.Color c = (UnityEngine.Color)value; WriteFloats(c.r, c.g, c.b, c.a); return; }
            if (type == typeof(NetworkViewID)) { WriteNetworkViewID((NetworkViewID)value); return; }
            if (type == typeof(NetworkPlayer)) { WriteInt32(((NetworkPlayer)value).id); return; }
            if (type == typeof(IPEndPoint)) { WriteIPEndPoint((IPEndPoint)value); return; }
            if (type == typeof(BitStream)) { WriteBitStream((BitStream)value); return; }
            if (type == typeof(TimeSpan)) { WriteInt64(((TimeSpan)value).Ticks); return; }
            if (type == typeof(Guid)) { Put(((Guid)value).ToByteArray()); return; }
            if (IsPlainSerializable(type))
            {
                WriteBoolean(value != null);
                if (value != null) { foreach (FieldInfo field in Fields(type)) { WriteObject(field.FieldType, field.GetValue(value), codecOptions); } }
                return;
            }
            throw new NotSupportedException("BitStream: no way to write " + type + " (register a BitStreamCodec for it)");
        }

        internal object ReadObject(Type type, params object[] codecOptions)
        {
            BitStreamCodec codec = BitStreamCodec.Find(type);
            if (codec != null)
            {
                if (codec.deserializer == null)
                {
                    throw new NotSupportedException("BitStream: no deserializer registered for " + type);
                }
                return codec.deserializer(this, codecOptions);
            }
            Type nullable = Nullable.GetUnderlyingType(type);
            if (nullable != null)
            {
                return ReadBoolean() ? ReadObject(nullable, codecOptions) : null;
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, ReadObject(Enum.GetUnderlyingType(type), codecOptions));
            }
            if (type == typeof(byte[])) { return ReadBytes(); }
            if (type.IsArray)
            {
                int count = ReadInt32();
                if (count < 0) { return null; }
                Array array = Array.CreateInstance(type.GetElementType(), count);
                for (int i = 0; i < count; i++) { array.SetValue(ReadObject(type.GetElementType(), codecOptions), i); }
                return array;
            }
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return ReadBoolean();
                case TypeCode.Byte: return ReadByte();
                case TypeCode.SByte: return unchecked((sbyte)ReadByte());
                case TypeCode.Int16: return BitConverter.ToInt16(Take(2), 0);
                case TypeCode.UInt16: return BitConverter.ToUInt16(Take(2), 0);
                case TypeCode.Int32: return ReadInt32();
                case TypeCode.UInt32: return ReadUInt32();
                case TypeCode.Int64: return ReadInt64();
                case TypeCode.UInt64: return BitConverter.ToUInt64(Take(8), 0);
                case TypeCode.Single: return ReadFloat();
                case TypeCode.Double: return ReadDouble();
                case TypeCode.Char: return BitConverter.ToChar(Take(2), 0);
                case TypeCode.String: return ReadString();
                case TypeCode.DateTime: return DateTime.FromBinary(ReadInt64());
                case TypeCode.Decimal: return new decimal(new[] { ReadInt32(), ReadInt32(), ReadInt32(), ReadInt32() });
            }
            if (type == typeof(UnityEngine.Vector2)) { return new UnityEngine.Vector2(ReadFloat(), ReadFloat()); }
            if (type == typeof(UnityEngine.Vector3)) { return new UnityEngine.Vector3(ReadFloat(), ReadFloat(), ReadFloat()); }
            if (type == typeof(UnityEngine.Vector4)) { return new UnityEngine.Vector4(ReadFloat(), ReadFloat(), ReadFloat(), ReadFloat()); }
            if (type == typeof(UnityEngine.Quaternion)) { return new UnityEngine.Quaternion(ReadFloat(), ReadFloat(), ReadFloat(), ReadFloat()); }
            if (type == typeof(UnityEngine.Color)) { return new UnityEngine.Color(ReadFloat(), ReadFloat(), ReadFloat(), ReadFloat()); }
            if (type == typeof(NetworkViewID)) { return ReadNetworkViewID(); }
            if (type == typeof(NetworkPlayer)) { return new NetworkPlayer(ReadInt32()); }
            if (type == typeof(IPEndPoint)) { return ReadIPEndPoint(); }
            if (type == typeof(BitStream)) { return ReadBitStream(); }
            if (type == typeof(TimeSpan)) { return new TimeSpan(ReadInt64()); }
            if (type == typeof(Guid)) { return new Guid(Take(16)); }
            if (IsPlainSerializable(type))
            {
                if (!ReadBoolean()) { return null; }
                object value = Activator.CreateInstance(type, true);
                foreach (FieldInfo field in Fields(type)) { field.SetValue(value, ReadObject(field.FieldType, codecOptions)); }
                return value;
            }
            throw new NotSupportedException("BitStream: no way to read " + type + " (register a BitStreamCodec for it)");
        }

        private void WriteFloats(params float[] values)
        {
            foreach (float value in values) { Put(BitConverter.GetBytes(value)); }
        }

        private float ReadFloat() { return BitConverter.ToSingle(Take(4), 0); }

        /// <summary>A [Serializable] class with no codec goes field by field, after a flag for null.</summary>
        private static bool IsPlainSerializable(Type type)
        {
            return type.IsClass && type.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>Its public and private instance fields, in declaration order.</summary>
        private static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Array.Sort(fields, (a, b) => a.MetadataToken.CompareTo(b.MetadataToken));
            return fields;
        }
    }

    /// <summary>Custom serializers for types BitStream does not know by itself.</summary>
    public class BitStreamCodec
    {
        public delegate object Deserializer(BitStream stream, params object[] codecOptions);

        public delegate void Serializer(BitStream stream, object value, params object[] codecOptions);

        private static readonly Dictionary<Type, BitStreamCodec> codecs = new Dictionary<Type, BitStreamCodec>();

        internal readonly Deserializer deserializer;
        internal readonly Serializer serializer;

        private BitStreamCodec(Deserializer deserializer, Serializer serializer)
        {
            this.deserializer = deserializer;
            this.serializer = serializer;
        }

        public static void Add<T>(Deserializer deserializer, Serializer serializer)
        {
            lock (codecs) { codecs[typeof(T)] = new BitStreamCodec(deserializer, serializer); }
        }

        /// <summary>Registers T and T[] (a count, then each element through the T codec).</summary>
        public static void AddAndMakeArray<T>(Deserializer deserializer, Serializer serializer)
        {
            Add<T>(deserializer, serializer);
            Add<T[]>(
                delegate (BitStream stream, object[] options)
                {
                    int count = stream.ReadInt32();
                    if (count < 0) { return null; }
                    T[] array = new T[count];
                    for (int i = 0; i < count; i++) { array[i] = (T)deserializer(stream, options); }
                    return array;
                },
                serializer == null ? null : (Serializer)delegate (BitStream stream, object value, object[] options)
                {
                    T[] array = (T[])value;
                    stream.WriteInt32(array == null ? -1 : array.Length);
                    if (array == null) { return; }
                    foreach (T item in array) { serializer(stream, item, options); }
                });
        }

        internal static BitStreamCodec Find(Type type)
        {
            lock (codecs)
            {
                BitStreamCodec codec;
                return codecs.TryGetValue(type, out codec) ? codec : null;
            }
        }
    }
}
