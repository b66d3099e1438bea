using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TFT
{
    /// <summary>
    /// Writes files in the layout that Decryption reads: a random 32-byte salt followed by AES
    /// ciphertext in CFB mode with PKCS7 padding.
    /// </summary>
    public class Encryption
    {
        public static void EncryptFile(string inputFile, string outputFile, string password)
        {
            byte[] salt = new byte[32];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }

            byte[] passwordBytes = Encoding.UTF8.GetBytes(password);
            using (FileStream fsOutput = new FileStream(outputFile, FileMode.Create))
            using (var aes = new RijndaelManaged())
            {
                fsOutput.Write(salt, 0, salt.Length);
                aes.KeySize = 256;
                aes.BlockSize = 128;
                // Key then IV from one derivation, as Decryption takes them.
                var key = new Rfc2898DeriveBytes(passwordBytes, salt, 1000);
                aes.Key = key.GetBytes(aes.KeySize / 8);
                aes.IV = key.GetBytes(aes.BlockSize / 8);
                aes.Padding = PaddingMode.PKCS7;
                aes.Mode = CipherMode.CFB;

                using (CryptoStream cs = new CryptoStream(fsOutput, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] data = File.ReadAllBytes(inputFile);
                    cs.Write(data, 0, data.Length);
                }
            }
        }
    }
}
