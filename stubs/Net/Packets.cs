// Stand-in for XNA 3.1's PacketReader and PacketWriter (Microsoft.Xna.Framework.Net), written from the
// game's callers: a BinaryReader over the packet last received and a BinaryWriter that SendData empties.

using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream()) { }

        public int Position
        {
            get { return (int)BaseStream.Position; }
        }

        public int Length
        {
            get { return (int)BaseStream.Length; }
        }

        /// <summary>
        /// Replaces whatever the last packet left unread with this one, read from its start.
        /// </summary>
        internal void Load(byte[] data)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(data, 0, data.Length);
            stream.Position = 0;
        }
    }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream()) { }

        /// <summary>
        /// The bytes written so far; the writer is empty afterwards.
        /// </summary>
        internal byte[] TakeData()
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            Flush();
            byte[] data = stream.ToArray();
            stream.SetLength(0);
            return data;
        }
    }
}
