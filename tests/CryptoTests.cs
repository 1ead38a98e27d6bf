using CyvoTro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Open_Locally.Tests
{
    public class CryptoTests
    {
        /// <summary>The JSON a link's token holds, as the agent decrypts it.</summary>
        public static JObject Decrypt(string link)
        {
            return JObject.Parse(new AESEncryptDecrypt().AESDecrypt(link.Substring(link.IndexOf("token=") + 6)));
        }

        [Fact]
        public void PortalTokenDecryptsToItsSignedJson()
        {
            JObject json = Decrypt(Host.Link("file", "report.docx", "cloud"));
            Assert.Equal("report.docx", (string)json["filename"]);
            Assert.Equal("cloud", (string)json["type"]);
            string signature = (string)json["signature"];
            json.Remove("signature");
            Assert.True(new RSACrypto().VerifyData(JsonConvert.SerializeObject(json), signature));
        }

        [Fact]
        public void SignatureOverOtherDataOrGarbledIsRefused()
        {
            JObject json = Decrypt(Host.Link("ping"));
            string signature = (string)json["signature"];
            json.Remove("signature");
            string data = JsonConvert.SerializeObject(json);
            RSACrypto rsa = new RSACrypto();
            Assert.False(rsa.VerifyData(data.Replace("ping", "pong"), signature));
            Assert.False(rsa.VerifyData(data, (signature[0] == 'A' ? "B" : "A") + signature.Substring(1)));
            Assert.False(rsa.VerifyData(data, "not base64!"));
            Assert.False(rsa.VerifyData(data, null));
        }
    }
}
