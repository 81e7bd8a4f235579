/*
 * Encrypts and decrypts password text with AES under the Aes.Create defaults, using a key from
 * LicenseHandler.GenerateUIDBytes and a fixed initialization vector built once on first use.
 * Decryption works only where that key source gives the same bytes, and it returns an empty string
 * on any failure.
 */
using System.Security.Cryptography;
using System.Text;
using QLicense;

namespace ObsaNex.MasterConnection.MasterConnectors;

public class MasterPasswordEncryption
{
        private static readonly Lazy<byte[]> _initVectorLazy =
            new(() =>
            {
                byte[] initVectorArr = Encoding.UTF8.GetBytes("IV-SEED");
                // Resizing to 16 bytes, the AES block size, pads the encoded seed with zero bytes
                // or cuts it short.
                Array.Resize(ref initVectorArr, 128 / 8);
                return initVectorArr;
            });

        public static byte[] EncryptPassword(string password)
        {
            using var aes = Aes.Create();
            using var encryptor = aes.CreateEncryptor(LicenseHandler.GenerateUIDBytes(), _initVectorLazy.Value);
            var plainText = Encoding.UTF8.GetBytes(password);
            return Crypt(plainText, encryptor);
        }

        public static string DecryptPassword(byte[] data)
        {
            string plainText = string.Empty;
            using var aes = Aes.Create();
            using var decryptor = aes.CreateDecryptor(LicenseHandler.GenerateUIDBytes(), _initVectorLazy.Value);
            try
            {
                byte[] decryptedDataBytes = Crypt(data, decryptor);
                plainText = Encoding.UTF8.GetString(decryptedDataBytes);
            }
            catch
            {
                // ignored
            }

            return plainText;
        }

        private static byte[] Crypt(byte[] data, ICryptoTransform cryptor)
        {
            var ms = new MemoryStream();

            using (var cs = new CryptoStream(ms, cryptor, CryptoStreamMode.Write))
                cs.Write(data, 0, data.Length);

            // ToArray runs after the CryptoStream is disposed, which writes the final padded
            // block, and it still works after that disposal has closed the MemoryStream.
            return ms.ToArray();
        }
}
