using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace PMSLIB
{
    /// <summary>
    /// Encrypts the values carried in survey and mail links with the appSettings SecurityKey. The
    /// cipher text is written in hexadecimal so it can stand in a path or a query string as it is.
    /// </summary>
    public class EncryptedQueryString
    {
        public static string Encrypt(string value)
        {
            using (SymmetricAlgorithm aes = CreateAlgorithm())
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(value ?? string.Empty);
                byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                StringBuilder hex = new StringBuilder(cipher.Length * 2);
                foreach (byte b in cipher)
                {
                    hex.Append(b.ToString("X2"));
                }
                return hex.ToString();
            }
        }

        /// <summary>
        /// Gives back what Encrypt was given, or an empty string for text that it did not make.
        /// </summary>
        public static string Decrypt(string value)
        {
            try
            {
                byte[] cipher = new byte[value.Length / 2];
                for (int i = 0; i < cipher.Length; i++)
                {
                    cipher[i] = Convert.ToByte(value.Substring(i * 2, 2), 16);
                }
                using (SymmetricAlgorithm aes = CreateAlgorithm())
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        static SymmetricAlgorithm CreateAlgorithm()
        {
            string key = ConfigurationManager.AppSettings["SecurityKey"] ?? string.Empty;
            SymmetricAlgorithm aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
                aes.Key = hash;
                byte[] iv = new byte[16];
                Array.Copy(sha.ComputeHash(hash), iv, 16);
                aes.IV = iv;
            }
            return aes;
        }
    }
}
