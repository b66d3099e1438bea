using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TFT
{
    /// <summary>
    /// Reads files laid out as a 32-byte salt followed by AES ciphertext in CFB mode with PKCS7
    /// padding.
    /// </summary>
    public class Decryption
    {
        /// <summary>
        /// Returns the whole plaintext in memory. A wrong password usually surfaces as a
        /// CryptographicException when the final padding is checked.
        /// </summary>
        public static byte[] DecryptFile(string inputFile, string password)
        {
            using (FileStream fsInput = new FileStream(inputFile, FileMode.Open))
            {
                // Đọc salt từ file
                byte[] iv = new byte[32];
                fsInput.Read(iv, 0, iv.Length);

                byte[] passwordBytes = Encoding.UTF8.GetBytes(password);
                using (var aes = new RijndaelManaged())
                {
                    aes.KeySize = 256;
                    aes.BlockSize = 128; // Kích thước khối cố định là 128 bit
                    // Key and IV both come from this one derivation, in this order: first 32 bytes
                    // are the key, next 16 bytes the IV.
                    var key = new Rfc2898DeriveBytes(passwordBytes, iv, 1000);
                    aes.Key = key.GetBytes(aes.KeySize / 8);
                    aes.IV = key.GetBytes(aes.BlockSize / 8);
                    aes.Padding = PaddingMode.PKCS7;
                    aes.Mode = CipherMode.CFB;

                    // The stream is already past the salt, so only ciphertext reaches the
                    // decryptor.
                    using (CryptoStream cs = new CryptoStream(fsInput, aes.CreateDecryptor(), CryptoStreamMode.Read))
                    using (MemoryStream ms = new MemoryStream())
                    {
                        byte[] buffer = new byte[1048576]; // Kích thước buffer là 1MB
                        int bytesRead;
                        while ((bytesRead = cs.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            ms.Write(buffer, 0, bytesRead);
                        }
                        return ms.ToArray(); // Trả về dữ liệu đã giải mã
                    }
                }
            }
        }
    }
}
