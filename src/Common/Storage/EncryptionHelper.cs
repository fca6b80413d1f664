using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Zenvodor.XQuest1.Common.Storage
{
    /// <summary>
    /// At-rest encoding of the achievement files, so they are not edited by hand. AES-256 in CBC
    /// mode with PKCS7 padding; the key is the SHA-256 of a fixed project phrase, and every
    /// encryption uses a fresh random IV written as the first 16 bytes of the output:
    /// [IV (16 bytes)][cipher text].
    /// </summary>
    public class EncryptionHelper
    {
        /// <summary>
        /// Phrase the key is derived from. Changing it makes existing achievement files unreadable
        /// (they then load as empty).
        /// </summary>
        private const string KEY_PHRASE = "XQuest1/achievements/at-rest/v1";

        private const int IV_SIZE = 16;

        /// <summary>
        /// Encrypts the UTF-8 bytes of the text.
        /// </summary>
        public static byte[] EncryptToBytes_Aes(string plainText)
        {
            using (Aes aes = CreateAes())
            {
                aes.GenerateIV();
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                using (MemoryStream output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream crypto = new CryptoStream(output, encryptor, CryptoStreamMode.Write))
                    {
                        byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                        crypto.Write(plainBytes, 0, plainBytes.Length);
                    }
                    return output.ToArray();
                }
            }
        }

        /// <summary>
        /// Decrypts bytes made by EncryptToBytes_Aes back to the text; throws on data that was not.
        /// </summary>
        public static string DecryptFromBytes_AesToString(byte[] cipherData)
        {
            using (Aes aes = CreateAes())
            {
                byte[] iv = new byte[IV_SIZE];
                System.Array.Copy(cipherData, iv, IV_SIZE);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                using (MemoryStream input = new MemoryStream(cipherData, IV_SIZE, cipherData.Length - IV_SIZE))
                using (CryptoStream crypto = new CryptoStream(input, decryptor, CryptoStreamMode.Read))
                using (StreamReader reader = new StreamReader(crypto, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        private static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (SHA256 sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(KEY_PHRASE));
            }
            return aes;
        }
    }
}
