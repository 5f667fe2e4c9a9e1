/*
 * Recovers a password from a Base64 string by decrypting it with Rijndael under a fixed hex key
 * and IV, then stripping a trailing marker. GetPassword drives the whole path: the Base64 text
 * becomes bytes, the hex key and IV become bytes, DecryptStringFromBytes produces the plaintext,
 * and the marker is removed. EncryptStringToBytes is the matching forward transform with the same
 * Rijndael defaults. Any failure inside GetPassword is logged, and the method returns an empty or
 * partly trimmed string instead of throwing.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.IO;
using System.Globalization;

using PMSLIB;

namespace PMSBL.Manager
{
    public class MobileEncryptDecryptManager
    {
        private string Iv;
        /// <summary>
        /// Encrypts text with Rijndael using its default CBC mode and PKCS7 padding, writing the
        /// text through a StreamWriter as UTF-8. The key and IV must have lengths Rijndael accepts,
        /// or the property setters throw.
        /// </summary>
        static byte[] EncryptStringToBytes(string plainText, byte[] Key, byte[] IV)
        {
            // Check arguments.
            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException("plainText");
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("Key");
            byte[] encrypted;
            // Create an RijndaelManaged object
            // with the specified key and IV.
            using (RijndaelManaged rijAlg = new RijndaelManaged())
            {
                rijAlg.Key = Key;
                rijAlg.IV = IV;

                // Create an encryptor to perform the stream transform.
                ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {

                            //Write all data to the stream.
                            swEncrypt.Write(plainText);
                        }
                        // ToArray is read only after the StreamWriter is disposed. Disposing it
                        // flushes and closes the CryptoStream, which writes the final padded
                        // block, and reading any earlier would leave that block out.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }


            // Return the encrypted bytes from the memory stream.
            return encrypted;
        }

        /// <summary>
        /// Reverses EncryptStringToBytes and needs the same key, IV, mode and padding. With any of
        /// them different, the padding check throws a CryptographicException or the text comes out
        /// garbled.
        /// </summary>
        static string DecryptStringFromBytes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException("cipherText");
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("Key");

            // Declare the string used to hold
            // the decrypted text.
            string plaintext = null;

            // Create an RijndaelManaged object
            // with the specified key and IV.
            using (RijndaelManaged rijAlg = new RijndaelManaged())
            {
                rijAlg.Key = Key;
                rijAlg.IV = IV;

                // Create a decrytor to perform the stream transform.
                ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {

                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }

            }

            return plaintext;
        }
        public string GetPassword(string EncryptedString)
        {
            string retPassword = string.Empty;
            string Key = "HEX_KEY_PLACEHOLDER";
            string IV = "HEX_IV_PLACEHOLDER";
            try
            {
                retPassword = DecryptStringFromBytes(
                               stringToBase64ByteArray(EncryptedString),
                               HexStringToBytes(Key),
                               HexStringToBytes(IV));

                // The last character works as a marker: it is removed, then everything from its
                // previous occurrence onward is cut off. For example, "secret#ab#" loses the final
                // "#" to become "secret#ab", and the last "#", at index 6, leaves "secret".
                if (retPassword != string.Empty)
                {
                    string[] strArray = { retPassword.Substring(retPassword.Length - 1, 1) };
                    if (strArray[0] != null && strArray[0] != string.Empty)
                    {
                        retPassword = retPassword.Substring(0, retPassword.Length - 1);
                        // If the marker appears only once, LastIndexOf returns -1 and Substring
                        // throws. The catch logs the error, and the method returns the value
                        // already shortened by one character.
                        retPassword = retPassword.Substring(0, retPassword.LastIndexOf(strArray[0]));
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return retPassword;
        }
        /// <summary>
        /// Turns each pair of hex digits into one byte, so "0aff" becomes {0x0A, 0xFF}. An odd
        /// length throws ArgumentOutOfRangeException, and a pair that is not hex makes Byte.Parse
        /// throw FormatException.
        /// </summary>
        static byte[] HexStringToBytes(string hexString)
        {
            if (hexString == null)
                throw new ArgumentNullException("hexString");
            if (hexString.Length % 2 != 0)
                throw new ArgumentOutOfRangeException("hexString", hexString,
                   "hexString must contain an even number of characters.");

            byte[] result = new Byte[hexString.Length / 2];

            for (int i = 0; i < hexString.Length; i += 2)
                result[i / 2] = Byte.Parse(hexString.Substring(i, 2), NumberStyles.HexNumber);

            return result;
        }
        public byte[] stringToBase64ByteArray(string input)
        {
            return (Convert.FromBase64String(input));
        }
    }
}
