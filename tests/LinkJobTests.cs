using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Open_Locally.Tests
{
    /// <summary>Jobs 6, 7 and 8: ping, local app and browser app links; each ends the agent.</summary>
    [Collection("agent")]
    public class LinkJobTests
    {
        private readonly Portal portal;

        public LinkJobTests(Portal portal)
        {
            this.portal = portal;
            Host.ClearTempCopies();
        }

        private static Running Finished(string link)
        {
            Running agent = Host.Agent(link);
            Assert.True(agent.Process.WaitForExit(30000), agent.Output);
            agent.Process.WaitForExit();
            Assert.Equal(0, agent.Process.ExitCode);
            return agent;
        }

        [Fact]
        public void PingReachesThePortalWithItsTokenAndTheAgentsVersion()
        {
            int before = portal.Count("POST /ping");
            Finished(Host.Link("ping")).Dispose();
            Assert.True(Host.Eventually(() => portal.Count("POST /ping") == before + 1), portal.Log);
            Assert.Contains("POST /ping token=portal-session-token version=" + Host.Version, portal.Log);
        }

        [Fact]
        public void PingWithAChangedSignatureSendsNothing()
        {
            JObject json = CryptoTests.Decrypt(Host.Link("ping"));
            string signature = (string)json["signature"];
            json["signature"] = (signature[0] == 'A' ? "B" : "A") + signature.Substring(1);
            int before = portal.Count("POST /ping");
            using (Running agent = Host.Agent(Host.Link("json", JsonConvert.SerializeObject(json))))
            {
                Assert.True(agent.Process.WaitForExit(30000), agent.Output);
            }
            Assert.Equal(before, portal.Count("POST /ping"));
        }

        [Fact]
        public void LocalAppRunsTheFirstProgramThatExistsWithItsParam()
        {
            string made = Path.Combine(Path.GetTempPath(), "made by app " + Guid.NewGuid().ToString("N"));
            JObject app = new JObject
            {
                { "LocalAppLaunchType", "LOCALAPP" },
                { "path", new JArray("/no/such/program", "/usr/bin/touch", "/bin/false") },
                { "param", made },
                { "ignorepath", 0 }
            };
            Finished(Host.Link("json", app.ToString(Formatting.None))).Dispose();
            Assert.True(Host.Eventually(() => File.Exists(made)));
            File.Delete(made);
        }

        [Fact]
        public void BrowserAppGetsTheUrlWithoutRedundantSlashes()
        {
            JObject app = new JObject
            {
                { "LocalAppLaunchType", "BROWSERAPP" },
                { "browser", "Firefox" },
                { "url", "https://portal.example//apps///report//view" }
            };
            using (Running agent = Finished(Host.Link("json", app.ToString(Formatting.None))))
            {
                Assert.True(agent.Printed("firefox.exe: https://portal.example/apps/report/view"), agent.Output);
            }
        }
    }
}
