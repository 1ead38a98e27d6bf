/*
 * Posts a form with the caller's token and this assembly's product version to the given URL, then
 * reads ResultCode and ResultDescription from the JSON reply. The whole exchange runs
 * synchronously inside the constructor, so creating a PingService blocks until the request
 * finishes or fails. The two result values stay in locals, and every exception is caught and
 * ignored, so the caller gets neither the result nor an error.
 */
using System;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Web;
using System.Security.Cryptography;


namespace Open_Locally
{
    class PingService
    {
        /// <summary>
        /// Starts as an empty PingCallBack but is replaced by the constructor argument before any
        /// request is made.
        /// </summary>
        private PingCallBack oPingCallBack = new PingCallBack();

        /// <summary>
        /// sends the ping request
        /// </summary>
        /// <param name="oPingCallBackObject"></param>
        public PingService(PingCallBack oPingCallBackObject)
        {
            // Must be stored before callPingWebAPI runs, because that method reads apiurl and
            // token from this field.
            oPingCallBack = oPingCallBackObject;
            callPingWebAPI();
        }
        #region invokePingService Request & Response

        private void callPingWebAPI()
        {
            try
            {
                Assembly assem = Assembly.GetExecutingAssembly();
                // ProductVersion comes from the version resource of the file that holds the
                // running assembly.
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(assem.Location);
                string appversion = versionInfo.ProductVersion;
                string url = oPingCallBack.apiurl;
                string callStatus = string.Empty;
                string resultMessage = string.Empty;
                ASCIIEncoding encoding = new ASCIIEncoding();
                // The token is URL encoded, as a base64 token's '+', '/' and '=' would otherwise
                // change or split the form fields.
                string _data = "token=" + HttpUtility.UrlEncode(oPingCallBack.token);
                _data = _data + "&version=" + appversion;
                // ASCII encoding turns any non-ASCII character in the version into '?'.
                byte[] data = encoding.GetBytes(_data);
                // This setting is process-wide, so it also governs every later web request in the
                // same process, not just this ping.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                WebRequest request = WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // ContentLength must equal the byte count written below, or the request stream
                // rejects the write or the request fails.
                request.ContentLength = data.Length;

                string stringData;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
                stringData = string.Empty;
                // GetResponse throws a WebException for error statuses and network failures; the
                // outer catch swallows it, so nothing is parsed.
                using (var response = request.GetResponse() as HttpWebResponse)
                {
                    var responseReader = new StreamReader(response.GetResponseStream());
                    stringData = responseReader.ReadToEnd();
                    string result = stringData;
                    if (result != null)
                    {
                        // Parse throws if the body is not a JSON object (for example an HTML error
                        // page); that also ends in the empty catch.
                        JObject values = JObject.Parse(result);

                        foreach (KeyValuePair<string, JToken> response_data in values)
                        {
                            // Only these two top-level keys are read; other keys are skipped, and
                            // a missing key leaves its local as an empty string.
                            if (response_data.Key == "ResultCode")
                            {
                                callStatus = Convert.ToString(response_data.Value);

                            }
                            if (response_data.Key == "ResultDescription")
                            {
                                resultMessage = Convert.ToString(response_data.Value);

                            }
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
            }
        }

        #endregion

    }
}
