/*
 * Runs each SecurityCrypt operation on command-line text and key, printing the MD5 digest, round
 * trips through the system-key, caller-key and RC4 ciphers, and a random password.
 */
using System;

namespace GlobalLib.Example
{
    public class Program
    {
        public static void Main(string[] args)
        {
            // Needs at least two arguments; with fewer, args[0] or args[1] throws
            // IndexOutOfRangeException.
            string text = args[0];
            string key = args[1];
            string encryptedText = SecurityCrypt.EncryptText(text);
            string encrypted = SecurityCrypt.Encrypt(text, key);
            string rc4 = SecurityCrypt.EncryptRC4(key, text, false);

            Console.WriteLine("MD5: " + SecurityCrypt.MD5(text));
            Console.WriteLine("EncryptText: " + encryptedText);
            Console.WriteLine("DecryptText: " + SecurityCrypt.DecryptText(encryptedText));
            Console.WriteLine("Encrypt: " + encrypted);
            Console.WriteLine("Decrypt: " + SecurityCrypt.Decrypt(encrypted, key));
            // The RC4 result is printed as hex, two digits a byte, since its raw characters may
            // not be printable.
            Console.WriteLine("EncryptRC4 (hex): " + SecurityCrypt.bin2hex(rc4));
            Console.WriteLine("DecryptRC4: " + SecurityCrypt.DecryptRC4(key, rc4, false));
            Console.WriteLine("GetRandomPassword: " + SecurityCrypt.GetRandomPassword(10, true, true));
        }
    }
}
