using System.IO;
using Xunit;

namespace Open_Locally.Tests
{
    /// <summary>Jobs 1 and 2, read in Mono's registry folders (/etc/mono/registry, a folder a key).</summary>
    [Collection("agent")]
    public class InstallTests
    {
        const string Registry = "/etc/mono/registry";
        static readonly string Protocol = Path.Combine(Registry, "ClassesRoot", "cyvotro");
        static readonly string VersionVector = Path.Combine(Registry, "LocalMachine", "software", "microsoft", "internet explorer", "version vector", "values.xml");

        [Fact]
        public void InstallRegistersTheProtocolAndUninstallRemovesIt()
        {
            try
            {
                Host.Install();
                Assert.Contains("name=\"URL Protocol\"", File.ReadAllText(Path.Combine(Protocol, "values.xml")));
                string command = File.ReadAllText(Path.Combine(Protocol, "shell", "open", "command", "values.xml"));
                Assert.Contains(Host.AgentFolder, command);
                Assert.Contains("MelreMex.exe", command);
                Assert.Contains("<value name=\"CyvoTroLaunchPadAgent\"\ntype=\"string\">" + Host.Version + "</value>", File.ReadAllText(VersionVector));

                Host.Run("csharp", "-r:MelreMex.exe -e \"new Open_Locally.InstallerClass().Uninstall(null);\"");
                Assert.False(Directory.Exists(Protocol));
                Assert.DoesNotContain("CyvoTroLaunchPadAgent", File.ReadAllText(VersionVector));

                // Without the protocol the agent says it cannot launch, fetches nothing and ends.
                using (Running agent = Host.Agent(Host.Link("file", "unregistered.txt")))
                {
                    Assert.True(Host.Eventually(() => Host.Shown(Host.Message("OpenLocally"))), agent.Output);
                    Assert.True(Host.AnsweredAndEnded(agent), agent.Output);
                    Assert.False(File.Exists(Path.Combine(Host.TempCopies, "unregistered.txt")));
                }
            }
            finally
            {
                Host.Install();
            }
        }
    }
}
