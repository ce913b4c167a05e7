/*
 * Provides static helpers for an MD5 hex digest, DES string encryption that returns or takes
 * Base64, DES CryptoStream factories, an RC4 routine and random password generation. The Text and
 * System variants pass the class's built-in key to the keyed methods. Every DES call uses the same
 * IV, so equal plaintext and key give equal ciphertext. The static constructor makes Windows-1252
 * available, which the RC4 helpers use to map characters to single bytes.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace GlobalLib
{
    public class SecurityCrypt
    {
        private const string eKey = "CHANGEME";
        /// <summary>
        /// Shared IV for every DES encryptor and decryptor. Nothing in this class changes it, which
        /// keeps Encrypt output repeatable.
        /// </summary>
        private static byte[] eIV = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        static SecurityCrypt()
        {
            // Without this registration, GetEncoding(1252) throws on runtimes that ship only the
            // core encodings.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public static string MD5(string input)
        {
            byte[] bytes = new UTF8Encoding().GetBytes(input);
            var md5 = new MD5CryptoServiceProvider();
            byte[] hashBytes = md5.ComputeHash(bytes);
            string s = "";
            for (int i = 0; i < hashBytes.Length; i++)
            {
                // Each byte becomes two lowercase hex digits, so 0x0a gives "0a". The 16 digest
                // bytes give 32 characters, so the final PadLeft adds nothing.
                s += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
            }

            return s.PadLeft(32, '0');
        }

        public static string EncryptText(string text)
        {
            return SecurityCrypt.Encrypt(text, eKey);
        }

        public static string DecryptText(string text)
        {
            return SecurityCrypt.Decrypt(text, eKey);
        }

        public static bool CheckPassword(string hashedPassword, string plainPassword)
        {
            // This comparison relies on Encrypt being repeatable: the same plaintext under the
            // built-in key and fixed IV yields the same Base64 string.
            return EncryptText(plainPassword).Equals(hashedPassword);
        }

        public static string Encrypt(string text, string key)
        {
            // Only the first eight key characters are used, and they must encode to the 8-byte DES
            // key size. A key shorter than eight characters makes Substring throw, and non-ASCII
            // characters produce more than 8 bytes.
            byte[] byKey = System.Text.Encoding.UTF8.GetBytes(key.Substring(0, 8));
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
            using DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            using MemoryStream ms = new MemoryStream();
            using CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(byKey, eIV), CryptoStreamMode.Write);
            cs.Write(bytes, 0, bytes.Length);
            // Pads and writes the last block; without this call the tail of the data would be
            // missing from ms.
            cs.FlushFinalBlock();
            return Convert.ToBase64String(ms.ToArray());
        }

        public static string Decrypt(string text, string key)
        {
            byte[] byKey = System.Text.Encoding.UTF8.GetBytes(key.Substring(0, 8));
            // The input must be Base64 produced by Encrypt with the same key; FlushFinalBlock
            // below removes the padding.
            byte[] inputByteArray = Convert.FromBase64String(text);
            using DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            using MemoryStream ms = new MemoryStream();
            using CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(byKey, eIV), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            return System.Text.Encoding.UTF8.GetString(ms.ToArray());
        }

        public static CryptoStream GetEncryptStream(System.IO.Stream dest, string key)
        {
            byte[] byKey = System.Text.Encoding.UTF8.GetBytes(key.Substring(0, 8));
            // The stream is returned open and the caller owns it. Disposing it, or calling
            // FlushFinalBlock, is what pushes the final block to dest.
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            return new CryptoStream(dest, des.CreateEncryptor(byKey, eIV), CryptoStreamMode.Write);
        }

        public static CryptoStream GetDecryptStream(System.IO.Stream source, string key)
        {
            byte[] byKey = System.Text.Encoding.UTF8.GetBytes(key.Substring(0, 8));
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            return new CryptoStream(source, des.CreateDecryptor(byKey, eIV), CryptoStreamMode.Read);
        }

        public static CryptoStream GetSystemEncryptStream(Stream dest)
        {
            return SecurityCrypt.GetEncryptStream(dest, eKey);
        }

        public static CryptoStream GetSystemDecryptStream(Stream source)
        {
            return SecurityCrypt.GetDecryptStream(source, eKey);
        }
        private static int ord(char ch)
        {
            // Returns a character's Windows-1252 byte value; characters outside that code page
            // come back as a replacement byte.
            return System.Text.Encoding.GetEncoding(1252).GetBytes(ch.ToString())[0];
        }

        private static char chr(int i)
        {
            byte[] btenc = new byte[1];
            btenc[0] = (byte)i;
            return System.Text.Encoding.GetEncoding(1252).GetString(btenc)[0];
        }
        /// <summary>
        /// Turns a hex string into bytes two digits at a time, padding an odd length with '0', so
        /// "4a6" gives 0x4a and 0x60. Because j advances before Byte.Parse runs, a pair that fails
        /// to parse leaves a 0 byte.
        /// </summary>
        private static string pack(string packtype, string datastring)
        {
            int i, j=0;

            int sl = datastring.Length;

            byte[] bytearray = new byte[sl / 2 + sl % 2];
            char[] tmp = new char[2];
            for (i = 0; i < sl; i = i + 2)
            {
                tmp[0] = datastring[i];
                if (sl - i == 1)
                    tmp[1] = '0';
                else
                    tmp[1] = datastring[i + 1];
                string ch = new string(tmp,0,2);
                try
                {
                    bytearray[j++] = Byte.Parse(ch, System.Globalization.NumberStyles.HexNumber);
                }
                catch (Exception)
                {
                }
            }

            return System.Text.Encoding.GetEncoding(1252).GetString(bytearray);
        }
        public static string bin2hex(string bindata)
        {
            int i;
            byte[] bytearray = System.Text.Encoding.GetEncoding(1252).GetBytes(bindata);
           
            string d = "";
            for (i = 0; i < bytearray.Length; i++)
            {
                // Two lowercase hex digits per byte, so this reverses pack for even-length hex
                // input.
                d += bytearray[i].ToString("x2");
            }

            return d;
        
        
        }
        public static string EncryptRC4(string pwd, string data, bool ispwdHex)
        {
            if (ispwdHex)
                pwd = pack("H*", pwd);

            int a, i, j, k, tmp;
            int pwd_length = pwd.Length;
            int data_length = data.Length;

            int[] key = new int[256];
            int[] box = new int[256];

            byte[] cipher = new byte[data.Length];

            // The key characters repeat to fill 256 slots; a 5-character password fills slots 0-4,
            // 5-9, and so on. An empty password makes the modulo divide by zero.
            for (i = 0; i < 256; i++)
            {
                key[i] = ord(pwd[i % pwd_length]);
                box[i] = i;
            }

            // Scrambles the identity box so that the starting state depends on every key byte.
            for (j = i = 0; i < 256; i++)
            {
                j = (j + box[i] + key[i]) % 256;
                tmp = box[i];
                box[i] = box[j];
                box[j] = tmp;
            }

            // Each step swaps two box entries and XORs the next keystream byte into one data
            // character, so the output has the same length as the input.
            for (a = j = i = 0; i < data_length; i++)
            {
                a = (a + 1) % 256;
                j = (j + box[a]) % 256;
                tmp = box[a];
                box[a] = box[j];
                box[j] = tmp;
                k = box[((box[a] + box[j]) % 256)];
                cipher[i] = (byte)(ord(data[i]) ^ k);
            }
            return System.Text.Encoding.GetEncoding(1252).GetString(cipher);
        }
        public static string DecryptRC4(string pwd, string data, bool ispwdHex)
        {
            // The keystream depends only on the key, so applying the same XOR again restores the
            // data.
            return EncryptRC4(pwd, data, ispwdHex);
        }

        private static int NextRandom(RandomNumberGenerator rng, int minValue, int maxValue)
        {
            byte[] buffer = new byte[4];
            rng.GetBytes(buffer);
            uint value = BitConverter.ToUInt32(buffer, 0);
            // Maps a random 32-bit value into [minValue, maxValue). For 97 to 123 this takes value
            // % 26 and adds 97, giving 'a' to 'z'. Equal bounds divide by zero.
            return minValue + (int)(value % (uint)(maxValue - minValue));
        }

        public static string GetRandomPassword(int length, bool upperChars, bool numbers)
        {
            using RandomNumberGenerator random = new RNGCryptoServiceProvider();

            string newpassword = "";

            for (int i = 0; i < length; i++)
            {
                newpassword += ((char)NextRandom(random, 97, 123)).ToString();
            }

            // Only passwords longer than three characters get a digit or capital, each placed at a
            // random position.
            if ((upperChars | numbers) && length > 3)
            {
                int upperindex = NextRandom(random, 0, length);
                int numindex = NextRandom(random, 0, length);
                // The positions are kept distinct so the digit cannot overwrite the capital.
                while (numindex == upperindex)
                {
                    numindex = NextRandom(random, 0, length);
                }

                string tmp_password = newpassword;
                newpassword = "";

                for (int i = 0; i < length; i++)
                {
                    if (i == numindex & numbers)
                        newpassword += NextRandom(random, 0, 10).ToString();
                    else if (i == upperindex && upperChars)
                        newpassword += tmp_password[i].ToString().ToUpper();
                    else
                        newpassword += tmp_password[i].ToString();
                }
            }

            return newpassword;
        }

    }
}
