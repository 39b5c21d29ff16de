/*
 * Turns save-data text into a Base64 string of AES ciphertext and back. Both directions use the
 * same key and IV, so DecryptString can reverse only what EncryptString produced. Each call builds
 * a fresh Aes object and nothing is kept between calls, while DecryptString converts decoding,
 * padding and length errors into IOException.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Kowaris_ex.PlayData
{
    /// <summary>
    /// セーブデータの暗号化と復号（固定鍵の AES、Base64 文字列）
    /// </summary>
    internal static class Encrypt
    {
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("Kowaris_ex.SaveData.Key.32bytes!");
        /// <summary>
        /// The IV must be exactly 16 bytes, the AES block size, and ASCII gives one byte per
        /// character; changing either array makes all earlier saves undecryptable.
        /// </summary>
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("Kowaris_ex.IV16b");

        /// <summary>
        /// 文字列を暗号化して Base64 文字列にする
        /// </summary>
        public static string EncryptString(string text)
        {
            using (var aes = Aes.Create())
            using (var encryptor = aes.CreateEncryptor(Key, IV))
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                // TransformFinalBlock pads up to the 16-byte block, so 20 bytes of UTF-8 become 32
                // bytes of ciphertext and 44 Base64 characters.
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// EncryptString で作った文字列を元に戻す。復号できないときは IOException（Record.Load が捕まえる）。
        /// 長さの合わない暗号は Mono では ArgumentException になる
        /// </summary>
        public static string DecryptString(string text)
        {
            try
            {
                using (var aes = Aes.Create())
                using (var decryptor = aes.CreateDecryptor(Key, IV))
                {
                    // Text that is not valid Base64 throws FormatException here, before any
                    // decryption is tried.
                    byte[] data = Convert.FromBase64String(text);
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
                }
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException || e is ArgumentException)
            {
                // The original exception is kept as the inner exception, so its message stays
                // available.
                throw new IOException("セーブデータを復号できません。", e);
            }
        }
    }
}
