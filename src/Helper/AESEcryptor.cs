using System;
using System.Security.Cryptography;
using System.Text;

namespace IxteRel.Helper
{
    /// <summary>
    /// AES-256-CBC with PKCS7 padding. The returned Base64 text carries the 16 IV bytes in front
    /// of the cipher bytes, so the service can decrypt with the key alone.
    /// </summary>
    public class AESEcryptor
    {
        const string IVCHARACTERS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        /// <summary>
        /// The key is copied into a zeroed 32-byte array (longer keys are cut at 32 bytes) and the
        /// IV into a zeroed 16-byte array.
        /// </summary>
        public string encrypt(string plainText, string key, string iv)
        {
            byte[] keyBytes = new byte[32];
            byte[] ivBytes = new byte[16];
            byte[] keyText = Encoding.UTF8.GetBytes(key ?? string.Empty);
            byte[] ivText = Encoding.UTF8.GetBytes(iv ?? string.Empty);
            Array.Copy(keyText, keyBytes, Math.Min(keyText.Length, keyBytes.Length));
            Array.Copy(ivText, ivBytes, Math.Min(ivText.Length, ivBytes.Length));

            byte[] plainBytes = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
            byte[] cipherBytes;
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = keyBytes;
                aes.IV = ivBytes;
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    cipherBytes = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
                }
            }

            byte[] output = new byte[ivBytes.Length + cipherBytes.Length];
            Buffer.BlockCopy(ivBytes, 0, output, 0, ivBytes.Length);
            Buffer.BlockCopy(cipherBytes, 0, output, ivBytes.Length, cipherBytes.Length);
            return Convert.ToBase64String(output);
        }

        /// <summary>
        /// Random letters and digits, e.g. 16 characters for a 16-byte IV.
        /// </summary>
        public static string GenerateRandomIV(int length)
        {
            StringBuilder iv = new StringBuilder(length);
            for (int i = 0; i < length; i++)
            {
                iv.Append(IVCHARACTERS[RandomNumberGenerator.GetInt32(IVCHARACTERS.Length)]);
            }
            return iv.ToString();
        }

        /// <summary>
        /// Lowercase hex SHA-256 of the UTF-8 text, cut to the first length characters.
        /// </summary>
        public static string getHashSha256(string text, int length)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
            string hex = Convert.ToHexString(hash).ToLowerInvariant();
            return hex.Substring(0, Math.Min(length, hex.Length));
        }
    }
}
