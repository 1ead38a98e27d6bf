/*
 * Tests that start agent processes through Host, drive their window and tray icon with xdotool
 * clicks on the display, and check the results in the shared portal's log and stored contents and
 * in the agent's printed output. Each test waits for a portal log entry before clicking or
 * starting a second agent, so the agent is known to be up. The portal comes from the "agent"
 * collection fixture, so its log accumulates across tests and each check looks for a file id used
 * only in that test.
 */
using System.IO;
using System.Threading;
using Xunit;

namespace Open_Locally.Tests
{
    /// <summary>Jobs 5 and 9: a second link joins the running window; the tray icon and its Exit.</summary>
    [Collection("agent")]
    public class WindowTests
    {
        private readonly Portal portal;

        public WindowTests(Portal portal)
        {
            this.portal = portal;
        }

        [Fact]
        public void SecondLinkFromAnotherProcessJoinsTheRunningAgent()
        {
            using (Running first = Host.Agent(portal.File("first.txt")))
            {
                // Waiting until first.txt is stored makes sure the first agent is running before
                // the second link is launched.
                Assert.True(Host.Eventually(() => portal.Log.Contains("POST /rest fileid=first.txt stored")), portal.Log + first.Output);
                using (Running second = Host.Agent(portal.File("second.txt")))
                {
                    // The second process has to exit on its own within 30 seconds, while its file
                    // is then reported as opened by the first agent.
                    Assert.True(second.Process.WaitForExit(30000), second.Output);
                }
                Assert.True(Host.Eventually(() => portal.Log.Contains("POST /rest fileid=second.txt stored")), portal.Log + first.Output);
                Assert.Contains("opened " + Path.Combine(Host.TempCopies, "second.txt"), first.Output);
                Assert.Equal("first line\nedited in the default program\n", portal.Content("second.txt"));
                Assert.False(first.Process.HasExited);
            }
        }

        [Fact]
        public void GoToFilesOpensThePortalSiteInTheDefaultBrowser()
        {
            using (Running agent = Host.Agent(Host.Link("file", "absent.txt")))
            {
                Assert.True(Host.Eventually(() => portal.Log.Contains("fileid=absent.txt refused")), portal.Log + agent.Output);
                Thread.Sleep(1000);
                // The window stands 450 by 150 pixels from the bottom right corner; its footer is the link.
                string[] screen = Host.Run("xdotool", "getdisplaygeometry").Split(' ');
                // The click lands 350 pixels left of and 35 above the bottom right corner, inside
                // the window's footer; on a 1920 by 1080 display that is 1570, 1045.
                Host.Run("xdotool", "mousemove " + (int.Parse(screen[0]) - 350) + " " + (int.Parse(screen[1]) - 35) + " click 1");
                Assert.True(agent.Printed("xdg-open: " + Host.Message("LiveWebsiteLink")), agent.Output);
            }
        }

        private static int VisibleWindows()
        {
            // Counts visible top-level windows with an empty name; the tray test compares it only
            // with its own earlier count.
            return Host.Run("xdotool", "search --onlyvisible --maxdepth 1 --name \"^$\"").Split('\n').Length;
        }

        [Fact]
        public void TrayIconShowsAndHidesTheWindowAndItsExitClosesTheAgentAndDeletesTheTempCopies()
        {
            // A tray on the display, at its top left corner, that the agent's icon docks in.
            using (Running tray = Host.Start("trayer", "--edge top --align left --widthtype request --height 24 --SetDockType false"))
            using (Running agent = Host.Agent(portal.File("kept.txt"), "XDG_OPEN_KEEP=1"))
            {
                Assert.True(Host.Eventually(() => portal.Log.Contains("POST /rest fileid=kept.txt lock released")), portal.Log + agent.Output);
                // The temp copy must exist here so that the empty directory at the end shows Exit
                // deleted it.
                Assert.True(File.Exists(Path.Combine(Host.TempCopies, "kept.txt")));
                Thread.Sleep(1000);
                int hidden = VisibleWindows();
                Host.Run("xdotool", "mousemove 12 12 click 1");
                Assert.True(Host.Eventually(() => VisibleWindows() == hidden + 1, 10), "a click on the tray icon shows the window");
                Thread.Sleep(1000);
                Host.Run("xdotool", "mousemove 12 12 click 1");
                Assert.True(Host.Eventually(() => VisibleWindows() == hidden, 10), "a second click hides it");
                // A right click on the tray icon opens its menu, and the click at 40, 24 picks
                // Exit.
                Host.Run("xdotool", "mousemove 12 12 click 3");
                Thread.Sleep(1000);
                Host.Run("xdotool", "mousemove 40 24 click 1");
                Assert.True(agent.Process.WaitForExit(20000), agent.Output);
                // The untimed wait also lets asynchronous output reading finish before ExitCode is
                // read.
                agent.Process.WaitForExit();
                Assert.Equal(0, agent.Process.ExitCode);
                Assert.Empty(Directory.GetFiles(Host.TempCopies));
            }
        }
    }
}
