// Stand-in for Photon PUN: the wire format shared by the client (PhotonNetwork.cs) and the room server
// (stubs/Servers/RoomServer.cs): each message is an int32 length and one tagged value, an object[] whose first
// element is the message kind.
using System;
using System.IO;

namespace Photon.Pun
{
    // Tagged values: null, byte, short, int, bool, string, float and object[] come back as they went.
    internal static class Wire
    {
        public static byte[] Frame(object[] msg)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(0);
            Write(w, msg);
            w.Flush();
            byte[] b = ms.ToArray();
            BitConverter.TryWriteBytes(new Span<byte>(b, 0, 4), b.Length - 4);
            return b;
        }

        public static object[] ReadFrame(BinaryReader r)
        {
            int n = r.ReadInt32();
            return (object[])Read(new BinaryReader(new MemoryStream(r.ReadBytes(n))));
        }

        static void Write(BinaryWriter w, object v)
        {
            switch (v)
            {
                case null: w.Write((byte)0); break;
                case byte b: w.Write((byte)1); w.Write(b); break;
                case short s: w.Write((byte)2); w.Write(s); break;
                case int i: w.Write((byte)3); w.Write(i); break;
                case bool b: w.Write((byte)5); w.Write(b); break;
                case string s: w.Write((byte)6); w.Write(s); break;
                case float f: w.Write((byte)7); w.Write(f); break;
                case object[] a:
                    w.Write((byte)9);
                    w.Write(a.Length);
                    foreach (object x in a) Write(w, x);
                    break;
                default: throw new ArgumentException("PhotonNetwork can't send a " + v.GetType());
            }
        }

        static object Read(BinaryReader r)
        {
            switch (r.ReadByte())
            {
                case 0: return null;
                case 1: return r.ReadByte();
                case 2: return r.ReadInt16();
                case 3: return r.ReadInt32();
                case 5: return r.ReadBoolean();
                case 6: return r.ReadString();
                case 7: return r.ReadSingle();
                case 9:
                    var a = new object[r.ReadInt32()];
                    for (int i = 0; i < a.Length; i++) a[i] = Read(r);
                    return a;
                default: throw new InvalidDataException("bad tag");
            }
        }
    }
}
