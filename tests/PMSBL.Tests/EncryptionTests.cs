/*
 * Round-trips values through three encryption helpers: EncryptDecryptManager in both hashing
 * modes, the non-public AES string methods of MobileEncryptDecryptManager, and
 * EncryptedQueryString. Each test encrypts a known value, checks that the output differs or has
 * the expected form, and decrypts it back.
 */
using System.Reflection;
using PMSBL.Manager;
using PMSLIB;
using Xunit;

namespace PMSBL.Tests
{
    public class EncryptionTests
    {
        [Fact]
        public void EncryptDecryptManagerRoundTripsWithTheSecurityKey()
        {
            foreach (bool useHashing in new[] { true, false })
            {
                string cipher = EncryptDecryptManager.Encrypt("panelist@example.com", useHashing);
                Assert.NotEqual("panelist@example.com", cipher);
                Assert.Equal("panelist@example.com", EncryptDecryptManager.Decrypt(cipher, useHashing));
            }
            // The same input yields different ciphertext with and without hashing, so the two
            // modes cannot decrypt each other's output.
            Assert.NotEqual(EncryptDecryptManager.Encrypt("x", true), EncryptDecryptManager.Encrypt("x", false));
        }

        [Fact]
        public void MobileEncryptDecryptManagerAesRoundTrip()
        {
            // The methods are private static, so reflection finds them with NonPublic|Static and
            // Invoke is called with a null target. If a method is renamed, GetMethod returns null
            // and Invoke then throws.
            MethodInfo encrypt = typeof(MobileEncryptDecryptManager).GetMethod("EncryptStringToBytes", BindingFlags.NonPublic | BindingFlags.Static);
            MethodInfo decrypt = typeof(MobileEncryptDecryptManager).GetMethod("DecryptStringFromBytes", BindingFlags.NonPublic | BindingFlags.Static);
            byte[] key = new byte[32], iv = new byte[16];
            for (int i = 0; i < key.Length; i++) key[i] = (byte)(i * 7);
            for (int i = 0; i < iv.Length; i++) iv[i] = (byte)(i * 3);
            byte[] cipher = (byte[])encrypt.Invoke(null, new object[] { "Secret#123", key, iv });
            Assert.Equal("Secret#123", (string)decrypt.Invoke(null, new object[] { cipher, key, iv }));
        }

        [Fact]
        public void EncryptedQueryStringGivesBackWhatItEncrypted()
        {
            string key = EncryptedQueryString.Encrypt("PanelistCampaignID=42");
            // Encrypt output is upper-case hex. Decrypt returns an empty string for input that is
            // not a valid key, rather than throwing.
            Assert.Matches("^[0-9A-F]+$", key);
            Assert.Equal("PanelistCampaignID=42", EncryptedQueryString.Decrypt(key));
            Assert.Equal(string.Empty, EncryptedQueryString.Decrypt("not-a-key"));
        }
    }
}
