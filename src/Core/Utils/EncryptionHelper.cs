using System;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text;

namespace Core.Utils
{
    public static class EncryptionHelper
    {
        // Windows keeps the key for the signed-in user (DPAPI), so it is in neither the program nor its files.
        [SupportedOSPlatform("windows")]
        public static string EncryptString(string plainText)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(plainText), null, DataProtectionScope.CurrentUser));
        }
    }
}
