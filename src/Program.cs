/*
 * Registers a custom URL protocol in the classes root once installation is committed, pointing it
 * at an executable in the install directory, and adds a value under Internet Explorer's Version
 * Vector key; uninstall removes both. Main configures log4net and runs a single-instance Windows
 * Forms application whose main form gets the first command-line argument. When the program is
 * started again, the new launch's first argument is forwarded to the running form instead of
 * opening a second window. ShellOpen builds the start info used to open a target in the desktop's
 * default program, choosing the shell or xdg-open by platform.
 */
using Microsoft.Win32;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using log4net;
using Microsoft.VisualBasic.ApplicationServices;

namespace Open_Locally
{
    [RunInstaller(true)]
    public class InstallerClass : Installer
    {
        /// <summary>
        /// The same name is used to create the registry key on commit and to delete it on
        /// uninstall, so both always act on the same key.
        /// </summary>
        static string protocolName = "cyvotro";

        /// <summary>
        /// Registration is hooked to Committed, so it runs only after the install has been
        /// committed; the Committing handler does nothing.
        /// </summary>
        public InstallerClass()
            : base()
        {
            Committed += new InstallEventHandler(MyInstaller_Committed);
            Committing += new InstallEventHandler(MyInstaller_Committing);
        }
        private void MyInstaller_Committing(object sender, InstallEventArgs e)
        {
        }
        private void MyInstaller_Committed(object sender, InstallEventArgs e)
        {
            //on sucess, create url handler for the protocol  
            
            try
            {
                // The executable path and the icon folder both come from the directory of the
                // running installer assembly; the returned bool changes nothing here because
                // failures are already reported inside ProtocolDeclaration.
                if (ProtocolDeclaration(InstallerClass.protocolName, System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\MelreMex.exe", System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location)))
                {
               }
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Nothing is registered here; the protocol keys are written only later, from the Committed
        /// event.
        /// </summary>
        public override void Install(IDictionary savedState)
        {
            base.Install(savedState);
        }

        // Remove url handler for the protocol defined with ProtocolDeclaration during the
        // uninstallation process
        public override void Uninstall(IDictionary savedState)
        {        
            InstallerClass.RemoveProtocolDeclaration(InstallerClass.protocolName);
        }
        /// <summary>
        /// base.Commit raises Committing and then Committed, which is what triggers
        /// ProtocolDeclaration.
        /// </summary>
        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);

        }
        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);

        }
        /// <summary>
        /// This function registers the URL protocol handler in the classes root registry
        /// </summary>
        /// <param name="protocolName"></param>
        /// <param name="location"></param>
        /// <param name="iconLocation"></param>
        /// <returns></returns>
        private static bool ProtocolDeclaration(string protocolName, string location, string iconLocation)
        {
            // Each key is opened for writing or created if missing, so running this again over
            // existing keys overwrites their values instead of failing.
            try
            {
                 RegistryKey HiveKey = Registry.ClassesRoot;

                RegistryKey    rootKey = HiveKey.OpenSubKey(protocolName, true);
                if (rootKey == null)
                    rootKey = HiveKey.CreateSubKey(protocolName);

                RegistryKey iconKey = rootKey.OpenSubKey("DefaultIcon", true);
                if (iconKey == null)
                    iconKey = rootKey.CreateSubKey("DefaultIcon");

                RegistryKey shellKey = rootKey.OpenSubKey("shell", true);
                if (shellKey == null)
                    shellKey = rootKey.CreateSubKey("shell");

                RegistryKey openKey = shellKey.OpenSubKey("open", true);
                if (openKey == null)
                    openKey = shellKey.CreateSubKey("open");

                RegistryKey commandKey = openKey.OpenSubKey("command", true);
                if (commandKey == null)
                    commandKey = openKey.CreateSubKey("command");
                // The default text "URL:cyvotro Protocol" together with the empty "URL Protocol"
                // value is what marks the key as a URL protocol for Windows.
                rootKey.SetValue("", "URL:" + protocolName + " Protocol", RegistryValueKind.String);
                rootKey.SetValue("URL Protocol", "", RegistryValueKind.String);
                // The icon value takes the form path,index, with the index selecting an icon
                // inside ClassLinkIcon.ico in the install folder.
                iconKey.SetValue("", iconLocation+@"\ClassLinkIcon.ico,1 ", RegistryValueKind.String);
                shellKey.SetValue("", "", RegistryValueKind.String);
                openKey.SetValue("", "", RegistryValueKind.String);
                // Doubled backslashes in location are collapsed and the path is quoted; when a
                // link with this scheme is opened, Windows puts the full link in place of %1.
                commandKey.SetValue("", "\"" + location.Replace(@"\\", @"\") + "\"\",%1\"", RegistryValueKind.String);

                commandKey.Close();
                openKey.Close();
                shellKey.Close();
                iconKey.Close();
                rootKey.Close();
                HiveKey.Close();

                // Runs only after every protocol key is written; VersionVectorEntryForIE catches
                // its own errors, so true is returned even if it fails.
                VersionVectorEntryForIE("AddAction");

                return true;
            }
            catch(Exception ex)
            {
                // Any registry failure, such as lacking rights to write to the classes root, shows
                // the error, asks the application to exit and returns false.
                MessageBox.Show(ex.Message);
                MessageBox.Show("Repair setup  with  administrative rights. Installation Unsuccess");
                Application.Exit();
                return false;
            }

        }
        /// <summary>
        /// This function to remove the cyvotro URL protocol
        /// </summary>
        /// <param name="protocolName"></param>
        /// <returns></returns>
        private static bool RemoveProtocolDeclaration(string protocolName)
        {
            try
            {
                // The key is opened only to test whether it exists; when it is absent, nothing is
                // deleted and true is still returned.
                using (RegistryKey rootKey = Registry.ClassesRoot.OpenSubKey(protocolName, true))
                {
                        if (rootKey != null)
                        {
                            RegistryKey h = Registry.ClassesRoot;
                            // DeleteSubKeyTree removes the protocol key with all its subkeys in
                            // one call.
                            h.DeleteSubKeyTree(protocolName);
                            VersionVectorEntryForIE("RemoveAction");
                        }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// we have add to melremex version in Version Vector for IE 
        /// </summary>
        /// <param name="Action"></param>
        private static void VersionVectorEntryForIE(string Action)
        {
            try
            {
                // Walks SOFTWARE, then Microsoft, then Internet Explorer, then Version Vector
                // under the local machine hive; if a middle key is missing, OpenSubKey returns
                // null and the next call throws, which lands in the catch.
                using (RegistryKey filesKey = Registry.LocalMachine.OpenSubKey("SOFTWARE", true))
                {
                    if (filesKey != null)
                    {
                        RegistryKey m = filesKey.OpenSubKey("Microsoft", true);
                        RegistryKey n = m.OpenSubKey("Internet Explorer", true);
                        RegistryKey verVec = n.OpenSubKey("Version Vector", true);
                        // Only the exact strings "AddAction" and "RemoveAction" do anything; any
                        // other value just closes the keys.
                        if (Action == "AddAction")
                        {
                            verVec.SetValue("CyvoTroLaunchPadAgent", Open_Locally.Properties.CommonMessages.version, RegistryValueKind.String);
                        }
                        if (Action == "RemoveAction")
                        {
                            // DeleteValue throws an ArgumentException when the value is absent, so
                            // the catch below also shows its messages during uninstall.
                            verVec.DeleteValue("CyvoTroLaunchPadAgent");
                        }
                        verVec.Close();
                        n.Close();
                        m.Close();

                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                MessageBox.Show("Repair setup  with  administrative rights. Installation Unsuccess");
                Application.Exit();
            }
        }
    }

    /// <summary>
    /// The start: the browser runs the program with the whole link as its only argument.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // log4net reads its settings from the application configuration before anything can
            // log.
            log4net.Config.XmlConfigurator.Configure();
            // Run checks for an already running instance before any form is created.
            new SingleInstanceApplication().Run(args);
        }

        /// <summary>
        /// What opens a document, folder or URL in the desktop's default program: the shell on
        /// Windows, xdg-open elsewhere (Mono's shell execute cannot open them there).
        /// </summary>
        public static ProcessStartInfo ShellOpen(string target)
        {
            // On Windows the target goes straight to the shell, for example a document path that
            // then opens in its associated program.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                return new ProcessStartInfo(target);
            // The quotes keep a target with spaces as one argument for xdg-open, which is started
            // directly without the shell.
            return new ProcessStartInfo("xdg-open", "\"" + target + "\"") { UseShellExecute = false };
        }
    }

    /// <summary>
    /// One agent runs at a time: a later start hands its link to the running window, which adds a
    /// row for it, and ends.
    /// </summary>
    class SingleInstanceApplication : WindowsFormsApplicationBase
    {
        public SingleInstanceApplication()
        {
            // With this set, a later launch raises StartupNextInstance in the running process
            // instead of creating a second main form.
            IsSingleInstance = true;
        }

        protected override void OnCreateMainForm()
        {
            // An empty string is passed when the program is started without a link, such as when
            // it is run directly.
            MainForm = new Open_File(CommandLineArgs.Count > 0 ? CommandLineArgs[0] : "");
        }

        /// <summary>
        /// The first argument of the later launch is handed to the existing Open_File form, which
        /// adds it there.
        /// </summary>
        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs e)
        {
            ((Open_File)MainForm).NewFileInstance(e.CommandLine[0]);
        }
    }
}
