// Stand-in for the Opc.UaFx.Client library, which no registry here serves: OpcClient speaks OPC UA binary
// over TCP with security None and an anonymous user, so it works with any server that offers that. Only the
// calls that the form makes are here: Connect, Disconnect, ReadNode and WriteNode of the Value attribute.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Opc.UaFx.Client
{
    public class OpcValue
    {
        private readonly object value;

        internal OpcValue(object value)
        {
            this.value = value;
        }

        // "null" for no value, the hex digits of a ByteString in byte order, else the value's own text.
        public override string ToString()
        {
            if (value == null)
                return "null";
            if (value is byte[] bytes)
                return BitConverter.ToString(bytes).Replace("-", "");
            return value.ToString();
        }
    }

    public class OpcStatus
    {
        private readonly uint code;

        internal OpcStatus(uint code)
        {
            this.code = code;
        }

        internal bool IsBad => code >= 0x80000000;

        public override string ToString()
        {
            switch (code)
            {
                case 0: return "Good";
                case 0x80340000: return "BadNodeIdUnknown";
                case 0x80740000: return "BadTypeMismatch";
                default: return "StatusCode 0x" + code.ToString("X8");
            }
        }
    }

    public class OpcClient
    {
        private const string SecurityPolicyNone = "http://opcfoundation.org/UA/SecurityPolicy#None";
        private const uint ValueAttribute = 13;

        private TcpClient connection;
        private NetworkStream stream;
        private uint channelId, tokenId, sequenceNumber, requestId;
        private byte[] authenticationToken = { 0, 0 };

        public Uri ServerAddress { get; set; }

        public void Connect()
        {
            if (connection != null)
                return;
            connection = new TcpClient(ServerAddress.Host, ServerAddress.Port) { NoDelay = true };
            stream = connection.GetStream();
            try
            {
                string endpointUrl = ServerAddress.OriginalString;
                var hello = new BinaryWriter(new MemoryStream());
                foreach (uint setting in new uint[] { 0, 65536, 65536, 0, 0 })
                    hello.Write(setting);
                WriteString(hello, endpointUrl);
                Send("HEL", ((MemoryStream)hello.BaseStream).ToArray());
                Receive();

                var channel = Call("OPN", 446, w =>
                {
                    w.Write(0u);
                    w.Write(0); // issue
                    w.Write(1); // security mode None
                    WriteBytes(w, new byte[0]);
                    w.Write(3600000u);
                });
                channel.ReadUInt32();
                channelId = channel.ReadUInt32();
                tokenId = channel.ReadUInt32();

                var nonce = new byte[32];
                new Random().NextBytes(nonce);
                var session = Call("MSG", 461, w =>
                {
                    WriteString(w, "urn:OpcUaClientApp");
                    WriteString(w, null);
                    w.Write((byte)0x02);
                    WriteString(w, "OPC UA Client");
                    w.Write(1); // client
                    WriteString(w, null);
                    WriteString(w, null);
                    w.Write(-1);
                    WriteString(w, null);
                    WriteString(w, endpointUrl);
                    WriteString(w, "OPC UA Client");
                    WriteBytes(w, nonce);
                    WriteBytes(w, null);
                    w.Write(60000.0);
                    w.Write(0u);
                });
                ReadNodeId(session);
                byte[] token = ReadNodeId(session);
                session.ReadDouble();
                ReadBytes(session);
                ReadBytes(session);
                string policyId = AnonymousPolicyId(session);
                authenticationToken = token;

                byte[] identity = Encoding.UTF8.GetBytes(policyId);
                Call("MSG", 467, w =>
                {
                    WriteString(w, null);
                    WriteBytes(w, null);
                    w.Write(-1);
                    w.Write(-1);
                    WriteEncodingId(w, 321); // AnonymousIdentityToken
                    w.Write((byte)1);
                    w.Write(4 + identity.Length);
                    WriteString(w, policyId);
                    WriteString(w, null);
                    WriteBytes(w, null);
                });
            }
            catch
            {
                Close();
                throw;
            }
        }

        public void Disconnect()
        {
            if (connection == null)
                return;
            try
            {
                Call("MSG", 473, w => w.Write(true));
                Call("CLO", 452, w => { });
            }
            catch (IOException)
            {
                // The server has gone already; the socket is closed below all the same.
            }
            finally
            {
                Close();
            }
        }

        public OpcValue ReadNode(string nodeId)
        {
            var response = Call("MSG", 631, w =>
            {
                w.Write(0.0);
                w.Write(3); // no timestamps
                w.Write(1);
                WriteNodeId(w, nodeId);
                w.Write(ValueAttribute);
                WriteString(w, null);
                w.Write((ushort)0);
                WriteString(w, null);
            });
            response.ReadInt32();
            byte mask = response.ReadByte();
            return new OpcValue((mask & 0x01) != 0 ? ReadVariant(response) : null);
        }

        public OpcStatus WriteNode(string nodeId, object value)
        {
            var response = Call("MSG", 673, w =>
            {
                w.Write(1);
                WriteNodeId(w, nodeId);
                w.Write(ValueAttribute);
                WriteString(w, null);
                w.Write((byte)0x01);
                WriteVariant(w, value);
            });
            response.ReadInt32();
            return new OpcStatus(response.ReadUInt32());
        }

        private void Close()
        {
            connection.Close();
            connection = null;
            channelId = tokenId = sequenceNumber = 0; // a new channel starts its sequence numbers anew
            authenticationToken = new byte[] { 0, 0 };
        }

        // Sends one request and returns its answer, read up to the end of the ResponseHeader.
        private BinaryReader Call(string messageType, ushort encodingId, Action<BinaryWriter> writeRequest)
        {
            var w = new BinaryWriter(new MemoryStream());
            w.Write(channelId);
            if (messageType == "OPN")
            {
                WriteString(w, SecurityPolicyNone);
                WriteBytes(w, null);
                WriteBytes(w, null);
            }
            else
            {
                w.Write(tokenId);
            }
            w.Write(++sequenceNumber);
            w.Write(++requestId);
            WriteEncodingId(w, encodingId);
            w.Write(authenticationToken);
            w.Write(DateTime.UtcNow.ToFileTimeUtc());
            w.Write(requestId);
            w.Write(0u);
            WriteString(w, null);
            w.Write(10000u);
            w.Write(new byte[3]); // no additional header
            writeRequest(w);
            Send(messageType, ((MemoryStream)w.BaseStream).ToArray());
            if (messageType == "CLO")
                return null;

            var r = Receive();
            r.ReadUInt32();
            if (messageType == "OPN")
            {
                ReadString(r);
                ReadBytes(r);
                ReadBytes(r);
            }
            else
            {
                r.ReadUInt32();
            }
            r.ReadUInt32();
            r.ReadUInt32();
            ReadNodeId(r);
            r.ReadInt64();
            r.ReadUInt32();
            var serviceResult = new OpcStatus(r.ReadUInt32());
            SkipDiagnosticInfo(r);
            for (int i = r.ReadInt32(); i > 0; i--)
                ReadString(r);
            ReadNodeId(r);
            if (r.ReadByte() != 0)
                ReadBytes(r);
            if (serviceResult.IsBad)
                throw new IOException("The OPC UA server answered " + serviceResult);
            return r;
        }

        private void Send(string messageType, byte[] content)
        {
            var message = new BinaryWriter(new MemoryStream());
            message.Write(Encoding.ASCII.GetBytes(messageType + "F"));
            message.Write(8 + content.Length);
            message.Write(content);
            byte[] bytes = ((MemoryStream)message.BaseStream).ToArray();
            stream.Write(bytes, 0, bytes.Length);
        }

        private BinaryReader Receive()
        {
            byte[] header = ReadFully(8);
            var r = new BinaryReader(new MemoryStream(ReadFully(BitConverter.ToInt32(header, 4) - 8)));
            if (Encoding.ASCII.GetString(header, 0, 3) == "ERR")
                throw new IOException("The OPC UA server refused: " + new OpcStatus(r.ReadUInt32()) + " " + ReadString(r));
            return r;
        }

        private byte[] ReadFully(int count)
        {
            var bytes = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = stream.Read(bytes, read, count - read);
                if (n == 0)
                    throw new IOException("The OPC UA server closed the connection.");
                read += n;
            }
            return bytes;
        }

        // The policy id of the anonymous user token on an endpoint without security, from CreateSession's answer.
        private static string AnonymousPolicyId(BinaryReader r)
        {
            string policyId = null;
            for (int endpoint = r.ReadInt32(); endpoint > 0; endpoint--)
            {
                ReadString(r);
                ReadString(r);
                ReadString(r);
                byte mask = r.ReadByte();
                if ((mask & 0x01) != 0)
                    ReadString(r);
                if ((mask & 0x02) != 0)
                    ReadString(r);
                r.ReadInt32();
                ReadString(r);
                ReadString(r);
                for (int i = r.ReadInt32(); i > 0; i--)
                    ReadString(r);
                ReadBytes(r);
                int securityMode = r.ReadInt32();
                ReadString(r);
                for (int token = r.ReadInt32(); token > 0; token--)
                {
                    string id = ReadString(r);
                    int tokenType = r.ReadInt32();
                    ReadString(r);
                    ReadString(r);
                    ReadString(r);
                    if (securityMode == 1 && tokenType == 0)
                        policyId = id;
                }
                ReadString(r);
                r.ReadByte();
            }
            return policyId ?? throw new IOException("The OPC UA server offers no anonymous user without security.");
        }

        private static void WriteEncodingId(BinaryWriter w, ushort id)
        {
            w.Write((byte)0x01);
            w.Write((byte)0);
            w.Write(id);
        }

        // The form's node ids have the form "ns=<index>;s=<name>".
        private static void WriteNodeId(BinaryWriter w, string nodeId)
        {
            // Any other form fails with an exception here: for "i=2258" or "ns=2;i=5" the
            // separator index is -1, so Substring throws. The real library also takes numeric,
            // GUID and opaque node ids.
            int separator = nodeId.IndexOf(";s=");
            w.Write((byte)0x03);
            w.Write(ushort.Parse(nodeId.Substring(3, separator - 3)));
            WriteString(w, nodeId.Substring(separator + 3));
        }

        // Returns a NodeId exactly as it was encoded.
        private static byte[] ReadNodeId(BinaryReader r)
        {
            long start = r.BaseStream.Position;
            switch (r.ReadByte() & 0x0F)
            {
                case 0: r.ReadByte(); break;
                case 1: r.ReadBytes(3); break;
                case 2: r.ReadBytes(6); break;
                case 4: r.ReadBytes(18); break;
                default: r.ReadUInt16(); ReadBytes(r); break;
            }
            long end = r.BaseStream.Position;
            r.BaseStream.Position = start;
            return r.ReadBytes((int)(end - start));
        }

        private static void SkipDiagnosticInfo(BinaryReader r)
        {
            byte mask = r.ReadByte();
            for (int field = 0x01; field <= 0x08; field <<= 1)
                if ((mask & field) != 0)
                    r.ReadInt32();
            if ((mask & 0x10) != 0)
                ReadString(r);
            if ((mask & 0x20) != 0)
                r.ReadUInt32();
            if ((mask & 0x40) != 0)
                SkipDiagnosticInfo(r);
        }

        private static void WriteString(BinaryWriter w, string text)
        {
            WriteBytes(w, text == null ? null : Encoding.UTF8.GetBytes(text));
        }

        private static void WriteBytes(BinaryWriter w, byte[] bytes)
        {
            w.Write(bytes == null ? -1 : bytes.Length);
            if (bytes != null)
                w.Write(bytes);
        }

        private static string ReadString(BinaryReader r)
        {
            byte[] bytes = ReadBytes(r);
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }

        private static byte[] ReadBytes(BinaryReader r)
        {
            int length = r.ReadInt32();
            return length < 0 ? null : r.ReadBytes(length);
        }

        private static void WriteVariant(BinaryWriter w, object value)
        {
            switch (value)
            {
                case bool v: w.Write((byte)1); w.Write(v); break;
                case sbyte v: w.Write((byte)2); w.Write(v); break;
                case byte v: w.Write((byte)3); w.Write(v); break;
                case short v: w.Write((byte)4); w.Write(v); break;
                case ushort v: w.Write((byte)5); w.Write(v); break;
                case int v: w.Write((byte)6); w.Write(v); break;
                case uint v: w.Write((byte)7); w.Write(v); break;
                case float v: w.Write((byte)10); w.Write(v); break;
                case double v: w.Write((byte)11); w.Write(v); break;
                case string v: w.Write((byte)12); WriteString(w, v); break;
                case DateTime v: w.Write((byte)13); w.Write(v.ToFileTimeUtc()); break;
                // Int64, UInt64 and byte arrays reach this exception in the stub even though
                // ReadVariant reads them, while the real library writes those types.
                default: throw new NotSupportedException("No OPC UA type for " + value.GetType());
            }
        }

        private static object ReadVariant(BinaryReader r)
        {
            byte type = r.ReadByte();
            // The stub throws on any array value, whereas the real library reads array values of a
            // node.
            if ((type & 0x80) != 0)
                throw new NotSupportedException("OPC UA arrays are not read.");
            switch (type)
            {
                case 0: return null;
                case 1: return r.ReadBoolean();
                case 2: return r.ReadSByte();
                case 3: return r.ReadByte();
                case 4: return r.ReadInt16();
                case 5: return r.ReadUInt16();
                case 6: return r.ReadInt32();
                case 7: return r.ReadUInt32();
                case 8: return r.ReadInt64();
                case 9: return r.ReadUInt64();
                case 10: return r.ReadSingle();
                case 11: return r.ReadDouble();
                case 12: return ReadString(r);
                case 13: return DateTime.FromFileTimeUtc(r.ReadInt64());
                case 15: return ReadBytes(r);
                default: throw new NotSupportedException("OPC UA Variant type " + type + " is not read.");
            }
        }
    }
}
