using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace CyvoTro
{
    /// <summary>
    /// Decrypts the token of a portal link: url-encoded base64 of AES (CBC, PKCS7) encrypted UTF-8
    /// JSON. The key and IV are the AESKey and AESIV settings of the program's App.config.
    /// </summary>
    public class AESEncryptDecrypt
    {
        public string AESDecrypt(string token)
        {
            byte[] cipherBytes = Convert.FromBase64String(HttpUtility.UrlDecode(token));
            using (Aes aes = Aes.Create())
            {
                aes.Key = Convert.FromBase64String(ConfigurationManager.AppSettings["AESKey"]);
                aes.IV = Convert.FromBase64String(ConfigurationManager.AppSettings["AESIV"]);
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plainBytes = decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
                    return Encoding.UTF8.GetString(plainBytes);
                }
            }
        }
    }
}
