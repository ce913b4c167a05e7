/*
 * Pins SecurityCrypt behaviour with xUnit facts: fixed digests and ciphertexts, round trips
 * through each encrypt/decrypt pair, agreement between the string methods and their stream forms,
 * and the character makeup of random passwords. EncryptThrough and DecryptThrough push the same
 * UTF-8 text through a stream, so their Base64 output compares directly with Encrypt and
 * EncryptText.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace GlobalLib.Tests
{
    public class SecurityCryptTests
    {
        [Fact]
        public void MD5GivesLowerCaseHexDigest()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", SecurityCrypt.MD5("abc"));
        }

        [Fact]
        public void TextWithSystemKeyMatchesDesCbcAndComesBack()
        {
            string hashed = SecurityCrypt.EncryptText("hello world");

            // A fixed expected string means system-key encryption is deterministic: the same text
            // gives the same ciphertext on every run.
            Assert.Equal("LWZOQLUsMTzFn7hwSuGFxg==", hashed);
            Assert.Equal("hello world", SecurityCrypt.DecryptText(hashed));
        }

        [Fact]
        public void DecryptTextOfTextMadeWithAnotherKeyThrows()
        {
            // Text made under another key must fail to decrypt with the system key, raising
            // CryptographicException rather than returning garbage.
            Assert.Throws<CryptographicException>(() => SecurityCrypt.DecryptText(SecurityCrypt.Encrypt("hello world", "otherkey")));
        }

        [Fact]
        public void CheckPasswordAcceptsOnlyTheRightPassword()
        {
            string hashed = SecurityCrypt.EncryptText("s3cret");

            Assert.True(SecurityCrypt.CheckPassword(hashed, "s3cret"));
            // A one-character change in the password must be rejected.
            Assert.False(SecurityCrypt.CheckPassword(hashed, "s3cres"));
        }

        [Fact]
        public void TextWithCallersKeyComesBackAndDependsOnTheKey()
        {
            string encrypted = SecurityCrypt.Encrypt("hello world", "secretkey1");

            Assert.Equal("hello world", SecurityCrypt.Decrypt(encrypted, "secretkey1"));
            Assert.NotEqual(SecurityCrypt.Encrypt("hello world", "anotherk"), encrypted);
        }

        private static string EncryptThrough(Func<Stream, CryptoStream> getEncryptStream)
        {
            byte[] data = Encoding.UTF8.GetBytes("hello world");
            var dest = new MemoryStream();
            // Disposing the CryptoStream writes the final padded block, so dest is read only
            // afterwards; ToArray still works once disposal has closed dest.
            using (CryptoStream cs = getEncryptStream(dest))
            {
                cs.Write(data, 0, data.Length);
            }
            return Convert.ToBase64String(dest.ToArray());
        }

        private static string DecryptThrough(Func<Stream, CryptoStream> getDecryptStream, string encrypted)
        {
            // StreamReader decodes as UTF-8 by default, matching EncryptThrough; disposing it
            // closes the decrypt stream and its source.
            using (var reader = new StreamReader(getDecryptStream(new MemoryStream(Convert.FromBase64String(encrypted)))))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void StreamsWithKeyMatchEncryptAndComeBack()
        {
            string encrypted = EncryptThrough(dest => SecurityCrypt.GetEncryptStream(dest, "secretkey1"));

            // The stream and string forms with the same key must agree byte for byte.
            Assert.Equal(SecurityCrypt.Encrypt("hello world", "secretkey1"), encrypted);
            Assert.Equal("hello world", DecryptThrough(source => SecurityCrypt.GetDecryptStream(source, "secretkey1"), encrypted));
        }

        [Fact]
        public void StreamsWithSystemKeyMatchEncryptText()
        {
            string encrypted = EncryptThrough(SecurityCrypt.GetSystemEncryptStream);

            Assert.Equal(SecurityCrypt.EncryptText("hello world"), encrypted);
            Assert.Equal("hello world", DecryptThrough(SecurityCrypt.GetSystemDecryptStream, encrypted));
        }

        [Fact]
        public void Bin2HexGivesTwoLowerCaseDigitsAByte()
        {
            // 'A' is 0x41 and 'B' is 0x42, so two characters give four digits.
            Assert.Equal("4142", SecurityCrypt.bin2hex("AB"));
        }

        [Fact]
        public void RC4MatchesTestVectorWithPlainAndHexKey()
        {
            Assert.Equal("bbf316e8d940af0ad3", SecurityCrypt.bin2hex(SecurityCrypt.EncryptRC4("Key", "Plaintext", false)));
            // With the hex flag set, the key string is read as hex digits; both calls must produce
            // the same bytes.
            Assert.Equal("bbf316e8d940af0ad3", SecurityCrypt.bin2hex(SecurityCrypt.EncryptRC4("4b6579", "Plaintext", true)));
        }

        [Fact]
        public void DecryptRC4GivesBackTextAbove0x7F()
        {
            string encrypted = SecurityCrypt.EncryptRC4("Key", "Grüße €", false);

            // Characters above 0x7F, such as ü and €, must survive the RC4 round trip unchanged.
            Assert.Equal("Grüße €", SecurityCrypt.DecryptRC4("Key", encrypted, false));
        }

        [Fact]
        public void RandomPasswordHoldsOneUpperAndOneDigitWhenAsked()
        {
            string password = SecurityCrypt.GetRandomPassword(10, true, true);

            Assert.Equal(10, password.Length);
            Assert.Equal(1, password.Count(char.IsDigit));
            Assert.Equal(1, password.Count(char.IsUpper));
            // With length 10 and both flags, there is exactly one digit and one capital, leaving 8
            // lowercase letters.
            Assert.Equal(8, password.Count(c => c >= 'a' && c <= 'z'));
        }

        [Fact]
        public void RandomPasswordOfThreeOrLessStaysLowerCase()
        {
            string password = SecurityCrypt.GetRandomPassword(3, true, true);

            Assert.Equal(3, password.Length);
            // At length 3 or less the flags have no effect and every character is lowercase.
            Assert.All(password, c => Assert.InRange(c, 'a', 'z'));
        }
    }
}
