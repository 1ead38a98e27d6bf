using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace CyvoTro
{
    /// <summary>
    /// Checks the portal's signature of a link: base64 RSA SHA-256 (PKCS#1) over the UTF-8 data,
    /// verified with the RSAPublicKey setting of the program's App.config.
    /// </summary>
    public class RSACrypto
    {
        public bool VerifyData(string data, string signature)
        {
            try
            {
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(ConfigurationManager.AppSettings["RSAPublicKey"]);
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(data), "SHA256", Convert.FromBase64String(signature));
                }
            }
            catch (Exception)
            {
                // A signature that is missing or not base64 is refused like a wrong one.
                return false;
            }
        }
    }
}
