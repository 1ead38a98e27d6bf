// Stand-in for the web portal, the agent's server side, which this machine does not have. It is a
// small program on 127.0.0.1 (its port is a setting in App.config) that:
//   serve <folder>   serves that folder's files by file id (the file's name), stores what the agent
//                    uploads back into it, answers the ping, and prints a line for each request;
//   link file <name> [plain|cloud|readonly] | link ping | link json <json>
//                    prints a link as the portal hands it to the browser: the JSON signed with the
//                    portal's RSA private key (file and ping) and encrypted with the shared AES key.
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Portal
{
    public static class Program
    {
        private static string Setting(string name)
        {
            return ConfigurationManager.AppSettings[name];
        }

        private static string BaseUrl
        {
            get { return "http://127.0.0.1:" + Setting("Port") + "/"; }
        }

        public static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "serve")
            {
                Serve(args[1]);
                return 0;
            }
            if (args.Length >= 2 && args[0] == "link")
            {
                Console.WriteLine(Link(args[1], args.Length > 2 ? args[2] : "", args.Length > 3 ? args[3] : "plain"));
                return 0;
            }
            Console.Error.WriteLine("usage: Portal.exe serve <folder> | link file <name> [plain|cloud|readonly] | link ping | link json <json>");
            return 2;
        }

        /// <summary>
        /// A link of the given kind; for "file" the argument is the file's name, for "json" the JSON
        /// to encrypt as it stands.
        /// </summary>
        public static string Link(string kind, string argument, string mode)
        {
            JObject json;
            if (kind == "json")
                return Encrypt(argument);
            if (kind == "ping")
            {
                json = new JObject { { "apiurl", BaseUrl + "ping" }, { "process", "ping" }, { "token", Setting("Token") } };
            }
            else
            {
                json = new JObject
                {
                    { "rest_service", BaseUrl + "rest" },
                    { "type", mode == "cloud" ? "cloud" : "plain" },
                    { "file_id", argument },
                    { "token", Setting("Token") },
                    { "parentfolder_id", "root" },
                    { "filename", argument },
                    { "can_write", mode == "readonly" ? "false" : "true" }
                };
            }
            json.Add("signature", Sign(json.ToString(Formatting.None)));
            return Encrypt(json.ToString(Formatting.None));
        }

        public static string Sign(string data)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(Setting("RSAPrivateKey"));
                return Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes(data), "SHA256"));
            }
        }

        public static string Encrypt(string json)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Convert.FromBase64String(Setting("AESKey"));
                aes.IV = Convert.FromBase64String(Setting("AESIV"));
                byte[] plain = Encoding.UTF8.GetBytes(json);
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                return "cyvotro://open?token=" + Uri.EscapeDataString(Convert.ToBase64String(cipher));
            }
        }

        private static void Serve(string folder)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            Console.WriteLine("serving " + Path.GetFullPath(folder) + " at " + BaseUrl);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context, folder);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("error: " + ex.Message);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static void Answer(HttpListenerContext context, string folder)
        {
            HttpListenerRequest request = context.Request;
            byte[] body;
            using (MemoryStream buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }
            string[] route = request.Url.AbsolutePath.Trim('/').Split(new[] { '/' }, 2);
            string line = request.HttpMethod + " /" + route[0];

            if (route[0] == "ping")
            {
                var form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
                Console.WriteLine(line + " token=" + form["token"] + " version=" + form["version"]);
                Reply(context, Result("1", ""));
                return;
            }

            string id = HttpUtility.UrlDecode(route.Length > 1 ? route[1] : request.Headers["fileid"] ?? "");
            string path = Path.Combine(folder, Path.GetFileName(id));
            line += " fileid=" + id;
            if (route[0] == "rest" && request.Headers["token"] != Setting("Token"))
            {
                Console.WriteLine(line + " refused: wrong token");
                Reply(context, Result("0", "Invalid token"));
            }
            else if (id == "" || (!File.Exists(path) && request.HttpMethod != "PUT"))
            {
                Console.WriteLine(line + " refused: no such file");
                if (route[0] == "files")
                    context.Response.StatusCode = 404;
                else
                    Reply(context, Result("0", "File not found"));
            }
            else if (route[0] == "files")
            {
                byte[] data = File.ReadAllBytes(path);
                Console.WriteLine(line + " sent " + data.Length + " bytes");
                Send(context, data);
            }
            else if (route[0] == "cdn" || (request.HttpMethod == "POST" && request.Headers["isclose"] != "0" && body.Length > 0))
            {
                File.WriteAllBytes(path, body);
                Console.WriteLine(line + " stored " + body.Length + " bytes");
                Reply(context, Result("1", ""));
            }
            else if (request.HttpMethod == "POST")
            {
                Console.WriteLine(line + (request.Headers["isclose"] == "0" ? " lock released" : " upload committed"));
                Reply(context, Result("1", ""));
            }
            else
            {
                Console.WriteLine(line + " action=" + request.Headers["action"] + " readonly=" + request.Headers["readonly"]);
                JObject answer = Result("1", "");
                answer.AddFirst(new JProperty("cdnurl", BaseUrl + "cdn/" + Uri.EscapeDataString(id)));
                answer.AddFirst(new JProperty("directurl", BaseUrl + "files/" + Uri.EscapeDataString(id)));
                Reply(context, answer);
            }
        }

        private static JObject Result(string code, string description)
        {
            return new JObject { { "ResultCode", code }, { "ResultDescription", description } };
        }

        private static void Reply(HttpListenerContext context, JObject answer)
        {
            context.Response.ContentType = "application/json";
            Send(context, Encoding.UTF8.GetBytes(answer.ToString(Formatting.None)));
        }

        private static void Send(HttpListenerContext context, byte[] data)
        {
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
        }
    }
}
