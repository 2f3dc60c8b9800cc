// Stand-in for the MiscUtil library, which no registry here serves: only the members that
// Opera_InternetCookies.cs and Firefox.cs use, reading big-endian values for real.
using System;
using System.IO;

namespace MiscUtil.Conversion
{
    public class EndianBitConverter
    {
        public static readonly EndianBitConverter Big = new EndianBitConverter();

        /// <summary>
        /// Joins the bytes most significant first.
        /// </summary>
        public ulong ToUInt(byte[] bytes)
        {
            ulong val = 0;
            foreach (byte b in bytes)
            {
                val = (val << 8) | b;
            }
            return val;
        }
    }
}

namespace MiscUtil.IO
{
    public class EndianBinaryReader : IDisposable
    {
        private readonly MiscUtil.Conversion.EndianBitConverter _converter;

        public EndianBinaryReader(MiscUtil.Conversion.EndianBitConverter bitConverter, Stream stream)
        {
            _converter = bitConverter;
            BaseStream = stream;
        }

        public Stream BaseStream { get; private set; }

        public byte[] ReadBytes(int count)
        {
            byte[] buf = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = BaseStream.Read(buf, read, count - read);
                if (n == 0)
                {
                    Array.Resize(ref buf, read);
                    break;
                }
                read += n;
            }
            return buf;
        }

        private ulong ReadUInt(int size)
        {
            byte[] buf = ReadBytes(size);
            if (buf.Length < size)
            {
                throw new EndOfStreamException();
            }
            return _converter.ToUInt(buf);
        }

        public byte ReadByte() { return (byte)ReadUInt(1); }
        public short ReadInt16() { return (short)ReadUInt(2); }
        public ushort ReadUInt16() { return (ushort)ReadUInt(2); }
        public int ReadInt32() { return (int)ReadUInt(4); }
        public uint ReadUInt32() { return (uint)ReadUInt(4); }
        public ulong ReadUInt64() { return ReadUInt(8); }

        public void Dispose()
        {
            BaseStream.Dispose();
        }
    }
}
