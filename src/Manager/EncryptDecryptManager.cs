/*
 * Turns strings into Base64 TripleDES ciphertext and back, using a key read from the "SecurityKey"
 * application setting. Encrypt and Decrypt rebuild the same key and cipher settings on every call.
 * A value decrypts only when both calls pass the same useHashing flag and the setting has not
 * changed in between.
 */
using System;
using System.Configuration;
using System.Text;
using System.Security.Cryptography;

namespace PMSBL.Manager
{
    public static class EncryptDecryptManager
    {
        public static string Encrypt(string toEncrypt, Boolean useHashing)
        {
            byte[] keyArray;
            byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);

            AppSettingsReader settingsReader = new AppSettingsReader();
            string key = (string)settingsReader.GetValue("SecurityKey", typeof(String));

            // With hashing, the MD5 digest always gives 16 key bytes, a valid TripleDES key
            // length. Without it, the raw UTF-8 key must itself be 16 or 24 bytes, or assigning
            // tdes.Key throws.
            if (useHashing)
            {
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
                hashmd5.Clear();
            }
            else
                keyArray = UTF8Encoding.UTF8.GetBytes(key);

            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = keyArray;
            tdes.Mode = CipherMode.ECB;
            // PKCS7 pads to a multiple of 8 bytes: a 5-byte input becomes one 8-byte block, and an
            // 8-byte input becomes two blocks.
            tdes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tdes.CreateEncryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        public static string Decrypt(string cipherString, Boolean useHashing)
        {
            byte[] keyArray;
            // These are the ciphertext bytes. Input that is not Base64 throws here, and a wrong
            // key or flag normally fails at the padding check in TransformFinalBlock.
            byte[] toEncryptArray = Convert.FromBase64String(cipherString);

            AppSettingsReader settingsReader = new AppSettingsReader();
            string key = (string)settingsReader.GetValue("SecurityKey", typeof(String));

            if (useHashing)
            {
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
                hashmd5.Clear();
            }
            else
                keyArray = UTF8Encoding.UTF8.GetBytes(key);

            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = keyArray;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tdes.CreateDecryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();
            return UTF8Encoding.UTF8.GetString(resultArray);
        }
    }
}
