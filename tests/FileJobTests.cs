using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;

namespace Open_Locally.Tests
{
    /// <summary>Jobs 3 and 4: a portal file opened locally, and its change saved back.</summary>
    [Collection("agent")]
    public class FileJobTests
    {
        private readonly Portal portal;

        public FileJobTests(Portal portal)
        {
            this.portal = portal;
            Host.ClearTempCopies();
        }

        [Fact]
        public void ChangedFileComesBackAndItsLocalCopyIsDeleted()
        {
            using (Running agent = Host.Agent(portal.File("plain.txt")))
            {
                Assert.True(Host.Eventually(() => portal.Log.Contains("POST /rest fileid=plain.txt stored")), portal.Log + agent.Output);
                Assert.Equal("first line\nedited in the default program\n", portal.Content("plain.txt"));
                Assert.Equal(1, portal.Count("GET /rest fileid=plain.txt"));
                Assert.True(Host.Eventually(() => !File.Exists(Path.Combine(Host.TempCopies, "plain.txt"))));
                Assert.False(Host.Shown(Host.Message("OpenLocally")), "an error box is shown");
            }
        }

        [Fact]
        public void CloudChangeIsPutToTheCdnThenCommitted()
        {
            using (Running agent = Host.Agent(portal.File("cloud.txt", "cloud")))
            {
                Assert.True(Host.Eventually(() => portal.Log.Contains("POST /rest fileid=cloud.txt upload committed")), portal.Log + agent.Output);
                Assert.Contains("PUT /cdn fileid=cloud.txt stored", portal.Log);
                Assert.Equal("first line\nedited in the default program\n", portal.Content("cloud.txt"));
            }
        }

        [Fact]
        public void ReadOnlyFileUploadsNothing()
        {
            using (Running agent = Host.Agent(portal.File("readonly.txt", "readonly")))
            {
                Assert.True(agent.Printed("xdg-open: opened"), portal.Log + agent.Output);
                Thread.Sleep(5000);
                Assert.Contains("GET /rest fileid=readonly.txt action=UPLOAD readonly=1", portal.Log);
                Assert.DoesNotContain("POST /rest fileid=readonly.txt", portal.Log);
                Assert.Equal("first line\n", portal.Content("readonly.txt"));
            }
        }

        [Fact]
        public void TokenWithAnEmptyFieldIsRefusedBeforeAnyRequest()
        {
            string json = "{\"rest_service\":\"http://127.0.0.1:1/rest\",\"type\":\"plain\",\"file_id\":\"\",\"token\":\"t\","
                + "\"parentfolder_id\":\"root\",\"filename\":\"empty-id.txt\",\"can_write\":\"true\",\"signature\":\"s\"}";
            using (Running agent = Host.Agent(Host.Link("json", json)))
            {
                Assert.True(Host.AnsweredAndEnded(agent), agent.Output);
                Assert.False(Directory.Exists(Host.TempCopies));
            }
        }

        [Fact]
        public void UnknownFileIdFetchesNothing()
        {
            using (Running agent = Host.Agent(Host.Link("file", "nowhere.txt")))
            {
                Assert.True(Host.Eventually(() => portal.Log.Contains("fileid=nowhere.txt refused: no such file")), portal.Log + agent.Output);
                Thread.Sleep(2000);
                Assert.DoesNotContain("GET /files fileid=nowhere.txt", portal.Log);
                Assert.False(File.Exists(Path.Combine(Host.TempCopies, "nowhere.txt")));
                Assert.False(agent.Process.HasExited);
            }
        }

        [Fact]
        public void FileWithoutAnExtensionIsDownloaded()
        {
            using (Running agent = Host.Agent(portal.File("README")))
            {
                Assert.True(Host.Eventually(() => portal.Log.Contains("GET /files fileid=README sent")), portal.Log + agent.Output);
                Thread.Sleep(3000);
                Assert.False(Host.Shown(Host.Message("OpenLocally")), "an error box is shown");
                Assert.False(agent.Process.HasExited, agent.Output);
            }
        }

        [Fact]
        public void DownloadWithoutALengthIsOpenedWithoutAnErrorBox()
        {
            using (ScriptedPortal scripted = new ScriptedPortal(null, null))
            using (Running agent = Host.Agent(scripted.Link("nolength.txt", "plain")))
            {
                Assert.True(agent.Printed("xdg-open: opened"), agent.Output);
                Assert.False(Host.Shown(Host.Message("OpenLocally")), "an error box is shown");
            }
        }

        [Fact]
        public void FailedDownloadIsNeitherOpenedNorShownAsDownloaded()
        {
            using (ScriptedPortal scripted = new ScriptedPortal(ScriptedPortal.Url + "broken", null))
            using (Running agent = Host.Agent(scripted.Link("broken.txt", "plain")))
            {
                Assert.True(Host.Eventually(() => scripted.Received("GET /broken")), agent.Output);
                Thread.Sleep(3000);
                Assert.DoesNotContain("xdg-open: opened", agent.Output);
                Assert.False(Host.Shown(Host.Message("OpenLocally")), "an error box is shown");
                Assert.False(agent.Process.HasExited, agent.Output);
            }
        }

        [Fact]
        public void RefusedCdnUploadIsNotCommittedAndTheLocalCopyIsKept()
        {
            using (ScriptedPortal scripted = new ScriptedPortal(null, ScriptedPortal.Url + "broken"))
            using (Running agent = Host.Agent(scripted.Link("refused.txt", "cloud")))
            {
                Assert.True(Host.Eventually(() => scripted.Received("PUT /broken")), agent.Output);
                Thread.Sleep(3000);
                Assert.False(scripted.Received("POST /rest"), "the upload is committed");
                Assert.True(File.Exists(Path.Combine(Host.TempCopies, "refused.txt")));
            }
        }
    }

    /// <summary>
    /// A portal the test answers itself, for what the stand-in never does: it sends the file with no
    /// length (chunked), and its /broken address fails (500), for the download or the CDN.
    /// </summary>
    public sealed class ScriptedPortal : IDisposable
    {
        public const string Url = "http://127.0.0.1:8766/";
        private readonly List<string> Requests = new List<string>();
        private readonly HttpListener listener = new HttpListener();

        public ScriptedPortal(string directurl, string cdnurl)
        {
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (HttpListenerException) { return; }
                    string path = context.Request.Url.AbsolutePath;
                    lock (Requests) Requests.Add(context.Request.HttpMethod + " " + path);
                    if (path == "/broken")
                    {
                        context.Response.StatusCode = 500;
                        context.Response.Close();
                        continue;
                    }
                    string answer = path == "/files" ? "first line\n" : context.Request.HttpMethod == "GET"
                        ? "{\"directurl\":\"" + (directurl ?? Url + "files") + "\",\"cdnurl\":\"" + (cdnurl ?? Url + "cdn") + "\",\"ResultCode\":\"1\",\"ResultDescription\":\"\"}"
                        : "{\"ResultCode\":\"1\",\"ResultDescription\":\"\"}";
                    context.Response.SendChunked = true;
                    byte[] data = Encoding.UTF8.GetBytes(answer);
                    context.Response.OutputStream.Write(data, 0, data.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        public bool Received(string request)
        {
            lock (Requests) return Requests.Contains(request);
        }

        public string Link(string filename, string type)
        {
            return Host.Link("json", "{\"rest_service\":\"" + Url + "rest\",\"type\":\"" + type + "\",\"file_id\":\"" + filename + "\",\"token\":\"t\","
                + "\"parentfolder_id\":\"root\",\"filename\":\"" + filename + "\",\"can_write\":\"true\",\"signature\":\"s\"}");
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
