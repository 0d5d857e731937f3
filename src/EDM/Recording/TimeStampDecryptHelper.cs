/*
 * Reads the fixed header at the start of a recording file: a 32-bit version tag, a float, a 32-bit
 * encryption flag and a 32-byte stored password. IfEncrypt reports the flag and whether the tag is
 * 500. CheckEncryptPsw compares the caller's bytes with the stored password, and accepts any bytes
 * when the tag is 500.
 */
using System;
using System.IO;

namespace EDM.Recording
{
    public class TimeStampDecryptHelper
    {
        private static TimeStampDecryptHelper helper;
        public static TimeStampDecryptHelper Hepler
        {
            get {
                if (TimeStampDecryptHelper.helper == null)
                {
                    TimeStampDecryptHelper.helper = new TimeStampDecryptHelper();
                }
                return TimeStampDecryptHelper.helper; }
        }

        public bool IfEncrypt(string path, ref bool isversion_500)
        {
            bool result;         
            byte[] szPass = new byte[32];
                      
            FileStream fs = new FileStream(path, FileMode.Open);
            isversion_500 = false;
            using (BinaryReader reader = new BinaryReader(fs))
            {
                uint tmp = reader.ReadUInt32();
                // Only tags 500 and 0x34C4 are recognised; any other tag returns false before the
                // flag is read.
                if (tmp == 500)
                {
                    isversion_500 = true;
                }
                else if (tmp != 0x34C4)
                    return false;

                // The float is read only to step past it to the flag; any nonzero flag means
                // encrypted.
                uint dbVersion = (uint)reader.ReadSingle();
                int isEncryption = reader.ReadInt32();
                result = Convert.ToBoolean(isEncryption);
            }
            fs.Close();
            return result;
        }

        public bool CheckEncryptPsw(byte[] psw, string path)
        {
            bool result = true;
            byte[] szPass = new byte[32];

            FileStream fs = new FileStream(path, FileMode.Open);
            uint version = 0;
            using (BinaryReader reader = new BinaryReader(fs))
            {
                version = reader.ReadUInt32();
                uint dbVersion = (uint)reader.ReadSingle();
                int isEncryption = reader.ReadInt32();
                reader.Read(szPass, 0, 32);
            }
            fs.Close();
            if (version == 500)
            {
                return true;
            }
            // The shorter array is padded with zeros, so a 3-byte password matches if stored bytes
            // 3 to 31 are zero.
            for (int i = 0; i < Math.Max(psw.Length, szPass.Length); i++)
            {
                byte p = i < psw.Length ? psw[i] : (byte)0;
                byte s = i < szPass.Length ? szPass[i] : (byte)0;
                if (p != s)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }
    }
}
