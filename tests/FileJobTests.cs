using System.IO;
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
    }
}
