/*
 * DES helpers that generate a key string, encrypt a string into a file and decrypt such a file
 * back into a string. The key string is encoded with the given encoding and used as both Key and
 * IV, so it must encode to exactly eight bytes, the DES block and key size. A different length
 * makes the provider throw. GenerateKey yields eight ASCII characters, which fit this rule under
 * ASCII.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Torderel.Privomex.Custom.CuteBase {
    public static class Crypto {
		/// <summary>
		/// Declares RtlZeroMemory from kernel32 for clearing unmanaged memory.
		/// </summary>
		[DllImport	("KERNEL32.DLL", EntryPoint="RtlZeroMemory")]
		public static extern bool ZeroMemory(IntPtr Destination, int Length);

        public static string GenerateKey() {
            // For example, a generated byte 0xC5 is masked to 0x45.
            DESCryptoServiceProvider desProvider = (DESCryptoServiceProvider)DES.Create();
            // Use the automatically generated key, each byte cut to seven bits, so that ASCII
            // keeps every byte instead of turning those above 127 into '?'.
            return Encoding.ASCII.GetString(Array.ConvertAll(desProvider.Key, b => (byte)(b & 0x7F)));
        }

        public static void EncryptString(string strInput, string strOutputFile, System.Text.Encoding enc, string strKey) {
            // FileMode.Create overwrites an existing file.
            FileStream stm = new FileStream(strOutputFile, FileMode.Create, FileAccess.Write);
            DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
            provider.Key = enc.GetBytes(strKey);
            provider.IV = enc.GetBytes(strKey);
            ICryptoTransform transform = provider.CreateEncryptor();
            CryptoStream crstm = new CryptoStream(stm, transform, CryptoStreamMode.Write);
            Byte[] bytes = enc.GetBytes(strInput);
            crstm.Write(bytes, 0, bytes.Length);
            // Closing the CryptoStream first flushes the final padded block into the file stream.
            crstm.Close();
            stm.Close();
        }

        public static string DecryptFile(string strInputFile, System.Text.Encoding enc, string strKey) {
            FileStream stmCipherText = new FileStream(strInputFile, FileMode.Open, FileAccess.Read);
            // the file is closed also when a wrong key makes the decryption throw
            using (stmCipherText) {
                DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
                provider.Key = enc.GetBytes (strKey);
                provider.IV = enc.GetBytes(strKey);
                ICryptoTransform transform = provider.CreateDecryptor();
                CryptoStream crstmDecryptedText = new CryptoStream(stmCipherText, transform, CryptoStreamMode.Read);
                // The decrypted bytes must be decoded with the same encoding that was used for
                // encrypting.
                StreamReader sr = new System.IO.StreamReader(crstmDecryptedText, enc);  
                string strResult = sr.ReadToEnd();
                stmCipherText.Close();
                crstmDecryptedText.Close();
                return strResult;
            }
        }

    }
}
