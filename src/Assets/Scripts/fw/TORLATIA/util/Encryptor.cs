using System;
using System.Security.Cryptography;
namespace TORLATIA.Util
{
    /**
     * symmetric cipher (AES) keyed by the packet serial; the text form is Base64.
     */
    public static class Encryptor
    {
        public static string EncryptB64(byte[] data, long key)
        {
            using (Aes aes = Create(key))
            {
                return Convert.ToBase64String(aes.EncryptCbc(data, aes.IV));
            }
        }

        public static byte[] DecryptB64(string str, long key)
        {
            using (Aes aes = Create(key))
            {
                return aes.DecryptCbc(Convert.FromBase64String(str), aes.IV);
            }
        }

        private static Aes Create(long key)
        {
            byte[] h = SHA256.HashData(BitConverter.GetBytes(key));
            Aes aes = Aes.Create();
            aes.Key = h[..16];
            aes.IV = h[16..];
            return aes;
        }
    }
}
