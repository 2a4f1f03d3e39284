/*
 * Encrypts and decrypts text with Rijndael, using a fixed IV and a 16-byte key built from a
 * passphrase. The constructors and the K setter store the passphrase and call createkey, which
 * must run before jiami or jiemi so that Key holds its final 16 bytes. jiami turns text into
 * ciphertext in which each char carries one byte. The jiemi overloads read that form back, either
 * into a string or into a reader over the plaintext. Both string methods return 0 on success and
 * -1 when the crypto stream fails.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace BRITEZA.IndexCenterCore
{
    public class Encrypt
    {
        private string m_sourcestr,m_deststr;
        private byte[] Key = new byte[16];
        /// <summary>
        /// RijndaelManaged defaults to a 128-bit block, CBC mode and PKCS7 padding. With the
        /// 16-byte Key this works as AES-128.
        /// </summary>
        private RijndaelManaged RMCrypto = new RijndaelManaged();
        /// <summary>
        /// Encryptor and decryptor both use this IV unchanged, so ciphertext only decrypts with the
        /// same IV and Key.
        /// </summary>
        private byte[]
        IV = {0x1,0x2,0x3,0x4,0x5,0x6,0x7,0x8,0x9,0x10,0x11,0x12,0x13,0x14,0x15,0x16};
        public Encrypt()
        {
            k = "KEY_PLACEHOLDER_1";
            createkey();
        }
        public Encrypt(string p)
        {
            // An empty passphrase is replaced so that createkey's doubling loop always has a
            // non-empty string to grow.
            if (p.Length < 1)
            {
                p = "KEY_PLACEHOLDER_2";
            }
            k = p;
            createkey();
        }
        /// <summary>
        /// Doubles k until it reaches at least 16 chars, then cuts it to exactly 16. For example,
        /// "abc" grows to 6, 12 and then 24 chars, and is trimmed to 16.
        /// </summary>
        private void createkey()
        {
            {
                for (; k.Length < 16; k += k)
                {
                }

            }
            if (k.Length > 16)
            {
                k = k.Substring(0, 16);
            }
            // ASCII encoding turns each non-ASCII char into '?', so Key always has exactly 16
            // bytes.
            Key = ASCIIEncoding.ASCII.GetBytes(k);
        }
        private string k; 
        public int jiami(string sourcestr, out string deststr)   //生成加密后的密文
        {
            MemoryStream jiamistream = new MemoryStream();
            CryptoStream cs = new CryptoStream(jiamistream, RMCrypto.CreateEncryptor(Key, IV), CryptoStreamMode.Write);
            // StreamWriter defaults to UTF-8, so the plaintext is encoded as UTF-8 before it is
            // encrypted.
            StreamWriter sw = new StreamWriter(cs);
            try
            {
                sw.Write(sourcestr);
                sw.Flush();
                // FlushFinalBlock writes the padded last block. Without it the tail of the
                // ciphertext stays inside the crypto stream.
                cs.FlushFinalBlock();

            }
            catch
            {
                deststr = "";
                return -1;
            }
            jiamistream.Seek(0, System.IO.SeekOrigin.Begin);        //使流移动起始位置
            long length = jiamistream.Length;
            byte[] dest = new byte[length];
            {
                int i;
                for (i = 0; i < length; i++)
                {
                    dest[i] = System.Convert.ToByte(jiamistream.ReadByte());
                }
            }
            // Each ciphertext byte becomes the char with the same code, from 0 to 255. For
            // example, byte 200 becomes char 200, which jiemi maps straight back.
            deststr = "";
            {
                int i;
                for (i = 0; i < length; i++)
                {
                    deststr += System.Convert.ToChar(dest[i]);
                }
            }
            sw.Close();
            cs.Close();
            jiamistream.Close();
            return 0;
        }
        public int jiemi(string deststr, out string backstr)
        {
            int length = deststr.Length;
            byte[] dest = new byte[length];
            {
                int i;
                for (i = 0; i < length; i++)
                {
                    // Each char must have a code from 0 to 255, as jiami's output does, for
                    // Convert.ToByte to turn it back into one byte.
                    dest[i] = System.Convert.ToByte(deststr[i]);
                }
            }
            MemoryStream jiemistream = new MemoryStream(dest);
            CryptoStream cs = new CryptoStream(jiemistream, RMCrypto.CreateDecryptor(Key, IV), CryptoStreamMode.Read);
            StreamReader s = new StreamReader(cs);
            try
            {
                // Padding and decryption errors appear while reading. They are caught here and
                // reported as -1 with an empty backstr.
                backstr = s.ReadToEnd();

            }
            catch
            {
                backstr = "";
                return -1;
            }
            s.Close();
            cs.Close();
            jiemistream.Close();
            return 0;
        }
        /// <summary>
        /// Reads the whole input and closes it, then returns a reader over the decrypted text,
        /// which the caller must close. Returns null when the plaintext is empty or when the first
        /// read fails.
        /// </summary>
        public StreamReader jiemi(TextReader jiamistream)
        {
            string deststr = jiamistream.ReadToEnd();
            jiamistream.Close();
            int length = deststr.Length;
            byte[] dest = new byte[length];
            for (int i = 0; i < length; i++)
            {
                dest[i] = System.Convert.ToByte(deststr[i]);
            }
            MemoryStream jiemistream = new MemoryStream(dest);
            CryptoStream cs = new CryptoStream(jiemistream, RMCrypto.CreateDecryptor(Key, IV), CryptoStreamMode.Read);
            StreamReader s = new StreamReader(cs);
            try
            {
                if (!s.EndOfStream)
                {
                    return s;

                }
            }
            catch
            {
                return null;
            }
            return null;
        }
        /// <summary>
        /// A new value rebuilds Key for all later calls, while the IV stays the same.
        /// </summary>
        public string K
        {
            set
            {
                if (value.Length < 1)
                {
                    value = "KEY_PLACEHOLDER_3";
                }
                k = value;
                createkey();
            }
        }
        private string deststr
        {
            set { m_deststr = value; }
        }
        private string sourcestr
        {
            set { m_sourcestr = value; }
        }
        private string JiaMiP
        {
            // Encrypts m_sourcestr and also stores the result in m_deststr, so a later read of
            // JieMiP decrypts it back.
            get { string s1=m_sourcestr, s2=m_deststr; jiami(s1, out s2); m_deststr = s2; return s2; }
        }
        private string JieMiP
        {
            get { string s1 = m_deststr, s2; jiemi(s1, out s2); return s2; }
        }
    }
}
