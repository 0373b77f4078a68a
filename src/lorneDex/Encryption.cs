using System;
using System.Security.Cryptography;
using System.Text;

namespace lorneDex
{
    /// <summary>
    /// Encrypts the stored online credentials (AES, key derived from the program's passphrase), as
    /// Base64 text for the settings file.
    /// </summary>
    public static class Encryption
    {
        private const string passphrase = "lorneDex settings";
        private static readonly byte[] salt = Encoding.UTF8.GetBytes("SettingsSalt2024");

        private static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes keyBytes = new Rfc2898DeriveBytes(passphrase, salt, 1000))
            {
                aes.Key = keyBytes.GetBytes(32);
                aes.IV = keyBytes.GetBytes(16);
            }
            return aes;
        }

        public static string Encrypt(string text)
        {
            using (Aes aes = CreateAes())
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public static string Decrypt(string text)
        {
            using (Aes aes = CreateAes())
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] cipher = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }
    }
}
