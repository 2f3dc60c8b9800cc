/*
 * Finds cookies4.dat files under the roaming application data folder and walks each one as a
 * big-endian record stream. After a header of two 32-bit values and two 16-bit widths, each record
 * is a tag of the first width and a length of the second, followed by that many data bytes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using MiscUtil.IO;
using MiscUtil.Conversion;

namespace torranor.client
{
    public class Opera_InternetCookies : Cleaner.BaseAppProcess
    {
        public override string Name
        {
            get { return "Internet Cookies"; }
        }

        public override int ImageIndex
        {
            get { return 5; }
        }

        public override string UniqueId
        {
            get { return "FBCC2F05-7638-4039-A006-952F137586FB"; }
        }



        public override void Run(Cleaner.Mode mode, List<Cleaner.CookieExclude> cookieExcludes)
        {
            string cookie_0 = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\opera\opera";
            string cookie_1 = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\opera\opera";

            List<string> files = new List<string>();
            // Only files named cookies4.dat under the roaming folder are listed; the name is
            // passed as the filter.
            ListFiles(files, cookie_1, true, "cookies4.dat");

            foreach (string file in files)
            {
                ProcessOperaFile(file);
            }
        }

        protected ulong ReadVariableInt(EndianBinaryReader reader, int length)
        {
            // The width in bytes picks the read: with widths 1 and 2, the bytes 0x05 then 0x00
            // 0x10 give a tag of 5 and a length of 16.
            switch (length)
            {
                case 1:
                    return reader.ReadByte();
                case 2:
                    return reader.ReadUInt16();
                case 4:
                    return reader.ReadUInt32();
                case 8:
                    return reader.ReadUInt64();
                default:
                    // Any other width, such as 3 or a zero from the header, throws and stops
                    // reading the file.
                    throw new Exception("unknown");
            }
        }

        protected void ProcessOperaFile(string file)
        {
            // Opened for reading only, sharing writes, so a file the browser holds open can be read.
            using (EndianBinaryReader reader = new EndianBinaryReader(EndianBitConverter.Big, File.Open(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                int unk0 = reader.ReadInt32();
                int unk1 = reader.ReadInt32();
                short keyLen = reader.ReadInt16();
                short valLen = reader.ReadInt16();

                // One record per pass, read as tag, length and data, until the position reaches
                // the end of the stream.
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    //Read key
                    ulong keyOp = ReadVariableInt(reader, keyLen);
                    ulong len = ReadVariableInt(reader, valLen);

                    byte[] buf = reader.ReadBytes((int)len);
                }
            }
        }
    }
}
