// Stand-in for the uLink networking library: the stand-in's own wire format between the client
// (Network) and the game server's stand-in (stubs/GameServer), and the running of a received RPC.
// Every frame is a 4-byte little-endian length and that many bytes of a BitStream: a kind byte,
// then the kind's fields. An argument travels as its type's full name and its BitStream bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("GameServer")]

namespace uLink
{
    internal static class Wire
    {
        /// <summary>client to server: password, login data</summary>
        internal const byte Hello = 1;
        /// <summary>client to server: view id, RPC name, target, arguments</summary>
        internal const byte RpcToServer = 2;
        /// <summary>either way: the sender closes the connection</summary>
        internal const byte Bye = 3;
        /// <summary>server to client: the client's player number, approval data</summary>
        internal const byte Accept = 11;
        /// <summary>server to client: view id, RPC name, arguments</summary>
        internal const byte RpcFromServer = 12;
        /// <summary>not sent: the connection ended (lost: without a Bye)</summary>
        internal const byte Closed = 255;

        private const int MaxFrame = 64 * 1024 * 1024;

        internal sealed class Message
        {
            internal byte kind;
            internal int player;
            internal byte[] data;
            internal string password;
            internal int viewID;
            internal string rpcName;
            internal string target;
            internal object[] args;
            internal string[] argTypes;
            internal bool lost;
        }

        internal static byte[] HelloFrame(string password, object[] loginData)
        {
            BitStream s = Start(Hello);
            s.WriteString(password);
            WriteArgs(s, loginData);
            return Frame(s);
        }

        internal static byte[] RpcFrame(int viewID, string rpcName, string target, object[] args)
        {
            BitStream s = Start(RpcToServer);
            s.WriteInt32(viewID);
            s.WriteString(rpcName);
            s.WriteString(target);
            WriteArgs(s, args);
            return Frame(s);
        }

        internal static byte[] RpcToClientFrame(int viewID, string rpcName, object[] args)
        {
            BitStream s = Start(RpcFromServer);
            s.WriteInt32(viewID);
            s.WriteString(rpcName);
            WriteArgs(s, args);
            return Frame(s);
        }

        internal static byte[] AcceptFrame(int player, BitStream approvalData)
        {
            BitStream s = Start(Accept);
            s.WriteInt32(player);
            s.WriteBytes(approvalData.GetDataByteArray());
            return Frame(s);
        }

        internal static byte[] ByeFrame()
        {
            return Frame(Start(Bye));
        }

        /// <summary>False at the end of the stream.</summary>
        internal static bool ReadFrame(Stream stream, out Message message)
        {
            message = null;
            byte[] header = ReadExactly(stream, 4);
            if (header == null) { return false; }
            int size = BitConverter.ToInt32(header, 0);
            if (size <= 0 || size > MaxFrame) { throw new InvalidDataException("bad frame size " + size); }
            byte[] body = ReadExactly(stream, size);
            if (body == null) { return false; }
            BitStream s = new BitStream(body, false);
            message = new Message { kind = s.ReadByte() };
            switch (message.kind)
            {
                case Hello:
                    message.password = s.ReadString();
                    ReadArgs(s, message);
                    break;
                case RpcToServer:
                    message.viewID = s.ReadInt32();
                    message.rpcName = s.ReadString();
                    message.target = s.ReadString();
                    ReadArgs(s, message);
                    break;
                case RpcFromServer:
                    message.viewID = s.ReadInt32();
                    message.rpcName = s.ReadString();
                    ReadArgs(s, message);
                    break;
                case Accept:
                    message.player = s.ReadInt32();
                    message.data = s.ReadBytes();
                    break;
            }
            return true;
        }

        private static BitStream Start(byte kind)
        {
            BitStream s = new BitStream(false);
            s.WriteByte(kind);
            return s;
        }

        private static byte[] Frame(BitStream payload)
        {
            byte[] body = payload.GetDataByteArray();
            byte[] frame = new byte[body.Length + 4];
            BitConverter.GetBytes(body.Length).CopyTo(frame, 0);
            body.CopyTo(frame, 4);
            return frame;
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] bytes = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(bytes, read, count - read);
                if (n <= 0) { return null; }
                read += n;
            }
            return bytes;
        }

        private static void WriteArgs(BitStream s, object[] args)
        {
            s.WriteInt32(args.Length);
            foreach (object arg in args)
            {
                if (arg == null)
                {
                    s.WriteString(null);
                    continue;
                }
                BitStream value = new BitStream(false);
                value.WriteObject(arg.GetType(), arg);
                s.WriteString(arg.GetType().FullName);
                s.WriteBytes(value.GetDataByteArray());
            }
        }

        /// <summary>An argument of a type this side does not know stays as its bytes.</summary>
        private static void ReadArgs(BitStream s, Message message)
        {
            int count = s.ReadInt32();
            message.args = new object[count];
            message.argTypes = new string[count];
            for (int i = 0; i < count; i++)
            {
                string typeName = s.ReadString();
                message.argTypes[i] = typeName;
                if (typeName == null) { continue; }
                byte[] bytes = s.ReadBytes();
                Type type = FindType(typeName);
                message.args[i] = bytes;
                if (type == null) { continue; }
                try { message.args[i] = new BitStream(bytes, false).ReadObject(type); }
                catch (Exception) { }
            }
        }

        internal static Type FindType(string name)
        {
            Type type = Type.GetType(name);
            if (type != null) { return type; }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(name);
                if (type != null) { return type; }
            }
            return null;
        }
    }

    /// <summary>Finds and calls the [RPC] method that an RPC names.</summary>
    internal static class Rpc
    {
        /// <summary>Calls the [RPC] methods of that name on the view's scripts whose parameters take the arguments (a NetworkMessageInfo is added when the method's last parameter is one); false when none does.</summary>
        internal static bool Invoke(NetworkView view, string rpcName, object[] args, NetworkMessageInfo info)
        {
            bool found = false;
            foreach (UnityEngine.MonoBehaviour behaviour in view.GetComponents<UnityEngine.MonoBehaviour>())
            {
                if (behaviour == null) { continue; }
                for (Type type = behaviour.GetType(); type != null && type != typeof(UnityEngine.MonoBehaviour); type = type.BaseType)
                {
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (method.Name != rpcName || !IsRpc(method)) { continue; }
                        object[] call = Arguments(method.GetParameters(), args, info);
                        if (call == null) { continue; }
                        found = true;
                        try
                        {
                            method.Invoke(method.IsStatic ? null : behaviour, call);
                        }
                        catch (TargetInvocationException e)
                        {
                            UnityEngine.Debug.LogException(e.InnerException);
                        }
                    }
                }
            }
            return found;
        }

        /// <summary>The engine's [RPC] and uLink's mark RPC methods alike.</summary>
        private static bool IsRpc(MethodInfo method)
        {
            foreach (object attribute in method.GetCustomAttributes(false))
            {
                string name = attribute.GetType().Name;
                if (name == "RPC" || name == "RPCAttribute") { return true; }
            }
            return false;
        }

        private static object[] Arguments(ParameterInfo[] parameters, object[] args, NetworkMessageInfo info)
        {
            bool withInfo = parameters.Length == args.Length + 1 && parameters[args.Length].ParameterType == typeof(NetworkMessageInfo);
            if (parameters.Length != args.Length && !withInfo) { return null; }
            object[] call = new object[parameters.Length];
            for (int i = 0; i < args.Length; i++)
            {
                Type want = parameters[i].ParameterType;
                object arg = args[i];
                if (arg == null || want.IsInstanceOfType(arg)) { call[i] = arg; continue; }
                if (arg is byte[])
                {
                    // A type the wire could not name: read it as the parameter's type.
                    try { call[i] = new BitStream((byte[])arg, false).ReadObject(want); continue; }
                    catch (Exception) { return null; }
                }
                try
                {
                    call[i] = want.IsEnum ? Enum.ToObject(want, arg) : Convert.ChangeType(arg, want);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            if (withInfo) { call[args.Length] = info; }
            return call;
        }
    }
}
