using System;
using System.Security.Cryptography;
using System.Text;

namespace Core.Utils
{
    public static class EncryptionHelper
    {
        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("SMAP_Developer_Ver2"));

        public static string EncryptString(string plainText)
        {
            using var aes = Aes.Create();
            aes.Key = Key;
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
            byte[] result = new byte[aes.IV.Length + cipher.Length];
            aes.IV.CopyTo(result, 0);
            cipher.CopyTo(result, aes.IV.Length);
            return Convert.ToBase64String(result);
        }
    }
}
