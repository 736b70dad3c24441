using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Obrerix.Crypto
{
    /// <summary>
    /// Decrypts the Base64 texts that the connection strings carry, with 128-bit Rijndael (AES)
    /// in CBC mode and this class's own key and IV.
    /// </summary>
    public class RijndaelCrypto
    {
        private static readonly byte[] mbytKey = Encoding.ASCII.GetBytes("Obrerix.BaseUtil");
        private static readonly byte[] mbytIV = Encoding.ASCII.GetBytes("Obrerix.Crypto.V");

        /// <summary>
        /// Decrypt a Base64 cipher text
        /// </summary>
        /// <param name="strCipherText">The Base64 cipher text</param>
        /// <returns>Return the plain text</returns>
        public String Decrypto(String strCipherText)
        {
            byte[] bytCipher = Convert.FromBase64String(strCipherText);

            using (RijndaelManaged objRijndael = new RijndaelManaged())
            {
                objRijndael.KeySize = 128;
                objRijndael.BlockSize = 128;
                using (ICryptoTransform objDecryptor = objRijndael.CreateDecryptor(mbytKey, mbytIV))
                using (StreamReader objReader = new StreamReader(new CryptoStream(
                    new MemoryStream(bytCipher), objDecryptor, CryptoStreamMode.Read), Encoding.UTF8))
                {
                    return objReader.ReadToEnd();
                }
            }
        }
    }
}
