/*
 * Runs as a small notification window that takes a launch argument, pulls out its token= query
 * value, decrypts it with AESEncryptDecrypt and acts on the JSON inside. The JSON is a signed ping
 * request, a request to start a browser or local program, or a file request. Open_File_Load
 * handles the first argument and NewFileInstance handles later ones. Both go through TokenString,
 * then CheckFileInUse, which stores the decrypted request in oDownloadFileRequest, then
 * GenerateTable, which adds one row of controls and hands them with that request to InvokeThread.
 * The row counter i, the PanelBox row array and the window start position are static and shared by
 * every call. A timer cycles tray icon frames, and on application exit unlocked files in the temp
 * folder are deleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using log4net;
using log4net.Core;
using log4net.Repository.Hierarchy;
using log4net.Appender;
using log4net.Layout;
using System.Diagnostics;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using Microsoft.VisualBasic.FileIO;
using CyvoTro;

namespace Open_Locally
{
    /// <summary>
    /// The form is hidden while the constructor runs and stays hidden for requests that carry
    /// nothing to download. Only CheckFileInUse makes it visible, when a file request arrives, and
    /// the tray icon click handler shows or hides it later.
    /// </summary>
    public class Open_File : Form
    {
        
        private String filePath = String.Empty;
        /// <summary>
        /// Ends with a directory separator so that a requested file name can be appended by plain
        /// concatenation, as CheckFileInUse does.
        /// </summary>
        private String tempFolderPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "CyvoTro_LaunchPad_Agent") + System.IO.Path.DirectorySeparatorChar;
        private static ProgressBar[] ProgressBarArray = new ProgressBar[1];
        private static Label[] FileNameArray = new Label[1];
        private static Label[] FileDownloadingArray = new Label[1];
        /// <summary>
        /// Static count of rows built by GenerateTable. It is raised before each row is made, so
        /// the first row is 1. It sets the control name suffixes, the window resizing steps and the
        /// PanelBox slot i - 1.
        /// </summary>
        public static int i = 0;
        /// <summary>
        /// Replaced by the result of getDecryptedpassToken on every CheckFileInUse call.
        /// GenerateTable and the footer click handler read whichever request came last.
        /// </summary>
        private DownloadFileStreamToObjectRequest oDownloadFileRequest = new DownloadFileStreamToObjectRequest();
        private static String FileExtensionImagesPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "File_Images") + System.IO.Path.DirectorySeparatorChar;
        private static String NotifyIcons = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Notify") + System.IO.Path.DirectorySeparatorChar;
        /// <summary>
        /// Row panels in creation order at index i - 1. GenerateTable adds 100 slots whenever i
        /// passes the array length.
        /// </summary>
        private static Panel[] PanelBox = new Panel[100];
        private static String WebsiteLink = Properties.CommonMessages.BetaWebsiteLink;
        /// <summary>
        /// Web address chosen on the first footer click. Once it is set, later clicks reopen it
        /// without looking at rest_service again.
        /// </summary>
        private static String GoToFileHistory = String.Empty;
        private String orgToken = String.Empty;
        /// <summary>
        /// The raw launch argument, kept so GenerateTable can pass it on to InvokeThread.
        /// </summary>
        public static string argts;
        public static string[] argtsText;
        /// <summary>
        /// Window position near the bottom right of the primary working area, set in
        /// Open_File_Load. GenerateTable moves it up 55 px when the second row is added.
        /// </summary>
        private static int startPosX;
        private static int startPosY;
        /// <summary>
        /// Decremented each time the tray animation wraps back to its first frame, while it is
        /// above zero.
        /// </summary>
        private int m_loopCount = 0;
        private int m_currIndex = 0;
        private System.Windows.Forms.Timer Notificationtimer;
        private Icon[] m_animationIcons;
        private Bitmap[] bmp = new Bitmap[4];
        /// <summary>
        /// Window height recorded after each GenerateTable resize.
        /// </summary>
        private static int CurrentWindowsHeight;
        private static readonly ILog log =
        LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private System.Windows.Forms.ContextMenu contextMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.TableLayoutPanel HeaderLayoutPanel;
        private System.Windows.Forms.NotifyIcon CyvoTroNotify;
        private System.Windows.Forms.Label version;
        private System.Windows.Forms.Panel Footer;
        private System.Windows.Forms.TableLayoutPanel FileBoxPanel;
        private System.Windows.Forms.PictureBox GoToFiles;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox CyvoTroTitleLogo;
        private System.ComponentModel.IContainer components = null;

        public Open_File(string cyvotroToken)
        {
            // Hidden before the controls exist so that nothing flashes on screen while the token
            // is checked.
            this.Hide();
            argts = cyvotroToken;
            InitializeComponent();
            // The file table starts with no rows or styles, because GenerateTable clears and
            // rebuilds both on every call.
            FileBoxPanel.RowCount = 0;
            FileBoxPanel.RowStyles.Clear();
            FileBoxPanel.AutoScroll = true;
            // The four animation frames are read from the Notify folder. A missing image makes the
            // Bitmap constructor throw out of this constructor.
            bmp[0] = new Bitmap(NotifyIcons + "sync1.png");
            bmp[1] = new Bitmap(NotifyIcons + "sync2.png");
            bmp[2] = new Bitmap(NotifyIcons + "sync3.png");
            bmp[3] = new Bitmap(NotifyIcons + "sync4.png");
            // (bmp) is a Bitmap[], so this call picks the array overload, which turns every frame
            // into an icon once so the timer tick only swaps references.
            SetAnimationClip((bmp));
            Notificationtimer = new System.Windows.Forms.Timer();
            // Only a starting value; StartAnimation sets the interval it is given before starting
            // the timer.
            Notificationtimer.Interval = 100;
            Notificationtimer.Tick += new EventHandler(m_timer_Tick);
            GoToFiles.Click += new EventHandler(goToFile_Click);
            version.ForeColor = Color.FromArgb(166, 216, 232);
            this.GoToFiles.Size = new System.Drawing.Size(410, GoToFiles.Height);
            version.Text = "v" + Properties.CommonMessages.version;
            // Kept off the tray until Open_File_Load turns it on.
            CyvoTroNotify.Visible = false;
            // Set before the window exists: set in Load, it recreates the handle and Mono raises Load again.
            this.ShowInTaskbar = false;
            // The exit hook clears the temp folder of files that are not locked.
            Application.ApplicationExit += new EventHandler(this.OnApplicationExit);
        }

        private void Open_File_Load(object sender, EventArgs e)
        {
            CyvoTroNotify.Visible = true;
            Boolean isFileWriteable = false;
            try
            {
                // orgToken is empty only when the argument is null or empty, and Load then stops
                // with nothing built. In the other failing cases TokenString has already called
                // Application.Exit.
                this.orgToken = TokenString(argts);
                if (orgToken != "")
                {
                    // CheckFileInUse returns true both when the request carried nothing to
                    // download (a ping, a launch or an invalid token) and when the temp copy of
                    // the file is locked.
                    isFileWriteable = CheckFileInUse();
                }
                else
                {
                    return;
                }
                if (isFileWriteable)
                {
                    // Application.Exit does not leave this method; the negated test below is what
                    // keeps the window setup from running afterwards.
                    Application.Exit();
                }
                if (!isFileWriteable)
                {
                    // Places the window 450 px left of the right edge and 150 px above the bottom
                    // of the working area. For example, a 1920x1040 working area puts it at (1470,
                    // 890).
                    startPosX = Screen.PrimaryScreen.WorkingArea.Width - 450;
                    startPosY = Screen.PrimaryScreen.WorkingArea.Height - 150;
                    this.SetDesktopLocation(startPosX, startPosY);
                    // The window is made 35 px shorter and the footer is moved up 25 px to close
                    // the gap left in the designer layout.
                    this.Height = this.Height - 35;
                    this.Footer.Location = new Point(0, this.Footer.Location.Y - 25);
                    // The tray icon gets a one-item menu whose Exit entry closes this form.
                    this.contextMenu1 = new System.Windows.Forms.ContextMenu();
                    this.menuItem1 = new System.Windows.Forms.MenuItem();
                    this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.menuItem1 });
                    this.menuItem1.Index = 0;
                    this.menuItem1.Text = "E&xit";
                    this.menuItem1.Click += new System.EventHandler(this.addMenuItem_Click);
                    this.CyvoTroNotify.ContextMenu = this.contextMenu1;
                    this.BackColor = Color.White;
                    this.Text = "";
                    this.FileBoxPanel.Location = new System.Drawing.Point(0, 52);
                    // Builds the first row, which raises i to 1, then starts the tray icon
                    // animation at 150 ms per frame.
                    this.GenerateTable(1, 1);
                    StartAnimation(150, 5);

                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        /// <summary>
        /// Leaves the form both minimized and hidden. The tray click handler's wasHidden check
        /// brings it back from this state.
        /// </summary>
        private void Open_File_LostFocus(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Minimized;
            this.Hide();
        }

        /// <summary>
        /// Handles a later launch argument in the form that is already running. It follows the same
        /// steps as Open_File_Load but does not move the window or build the tray menu again.
        /// </summary>
        public void NewFileInstance(String argsString)
        {
            Boolean isFileinUse = false;
            try
            {
                this.orgToken = TokenString(argsString);
                if (orgToken != "")
                {
                    isFileinUse = CheckFileInUse();
                }
                else
                {
                    return;
                }
                // A true result with a blank token, meaning a ping, a launch, an invalid request
                // or a locked file, falls through both tests and leaves the running window as it
                // is.
                if (isFileinUse && oDownloadFileRequest.token != "")
                {
                    Application.Exit();
                }
                if (!isFileinUse)
                {
                    // A new file request restarts the icon animation and adds a row on top of the
                    // existing ones.
                    StartAnimation(150, 5);
                    this.GenerateTable(1, 1);
                    
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Chooses the kind of request from the decrypted JSON text. Text containing apiurl is
        /// treated as a ping, text containing LocalAppLaunchType as a program launch, and anything
        /// else as a file request. The first two kinds return a request whose token is blank, which
        /// callers read as nothing to download. A decrypt or parse failure reaches the outer catch,
        /// calls Application.Exit and returns the empty request.
        /// </summary>
        private static DownloadFileStreamToObjectRequest getDecryptedpassToken(string passToken)
        {
            DownloadFileStreamToObjectRequest oDownloadFileStreamToObjectRequest = new DownloadFileStreamToObjectRequest();
            try
            {
                string apires = string.Empty;
                AESEncryptDecrypt oAESEncryptDecrypt = new AESEncryptDecrypt();
                passToken = oAESEncryptDecrypt.AESDecrypt(passToken);
                // Parsed before any branch is chosen, so text that is not valid JSON goes straight
                // to the outer catch.
                JObject o1 = JObject.Parse(passToken);
                // The match is a substring search on the whole decrypted text, not a lookup of a
                // key.
                if (passToken.Contains("apiurl"))
                {
                    if (passToken.Contains("process"))
                    {
                        if (passToken.Contains("ping"))
                        {
                            PingCallBack oPingcallBack = new PingCallBack();
                            foreach (var x in o1)
                            {
                                if (x.Key == "process")
                                    oPingcallBack.process = Convert.ToString(x.Value);
                                if (x.Key == "token")
                                    oPingcallBack.token=Convert.ToString(x.Value);
                                if (x.Key == "apiurl")
                                    oPingcallBack.apiurl = Convert.ToString(x.Value);
                                if (x.Key == "signature")
                                    oPingcallBack.signature = Convert.ToString(x.Value);
                            }
                            // VerifyData is given the JSON with its signature field removed and
                            // re-serialized by Json.NET. Any change in key order or formatting
                            // changes the text being checked.
                            o1.Remove("signature");
                            apires = JsonConvert.SerializeObject(o1);
                            RSACrypto oRSACrypto = new RSACrypto();
                            bool isVerify = oRSACrypto.VerifyData(apires, oPingcallBack.signature);
                            if (!isVerify)
                            {
                                Application.Exit();
                            }
                            else
                            {
                                // PingService is reached only after the signature checks out.
                                PingService oPingService = new PingService(oPingcallBack);
                            }
                        } 
                    }
                    // Every token that contains apiurl ends here with a blank token, whether or
                    // not it was a ping.
                    oDownloadFileStreamToObjectRequest.token = "";
                    return oDownloadFileStreamToObjectRequest;
                }
                if (passToken.Contains("LocalAppLaunchType"))
                {
                    //// Local App >> 
                    LocalApp oLocalApp = JsonConvert.DeserializeObject<LocalApp>(passToken);

                    Process oProcess = new Process();
                    // Browser names are compared after ToUpper, so case does not matter. An
                    // unrecognized name falls back to the same executable as IE.
                    if (oLocalApp.LocalAppLaunchType.ToUpper() == "BROWSERAPP")
                    {
                        String ProcessName = string.Empty;
                        if (oLocalApp.browser.ToUpper() == "IE")
                        {
                            ProcessName = "iexplore.exe";
                        }
                        else if (oLocalApp.browser.ToUpper() == "CHROME")
                        {
                            ProcessName = "chrome.exe";
                        }
                        else if (oLocalApp.browser.ToUpper() == "FIREFOX")
                        {
                            ProcessName = "firefox.exe";
                        }
                        else if (oLocalApp.browser.ToUpper() == "EDGE")
                        {
                            // For EDGE the address goes into the process name as a protocol link.
                            // It is also passed again below as the quoted argument.
                            ProcessName = "microsoft-edge:" + oLocalApp.url;
                        }
                        else
                        {
                            ProcessName = "iexplore.exe";
                        }
                        try
                        {
                            if (UriHasRedundantSlashes(oLocalApp.url))
                            {
                                string oSanitisedURIWithoutRedundantSlashes = RemoveRedundantSlashes(oLocalApp.url);
                                oProcess.StartInfo = new ProcessStartInfo(ProcessName);
                                oProcess.StartInfo.Arguments = "\"" + oSanitisedURIWithoutRedundantSlashes + "\"";
                                oProcess.Start();
                            }
                            else
                            {
                                oProcess.StartInfo = new ProcessStartInfo(ProcessName);
                                oProcess.StartInfo.Arguments = "\"" + oLocalApp.url + "\"";
                                oProcess.Start();
                            }
                        }
                        catch
                        {
                            // A failure to start shows the chosen process name so the user can see
                            // which browser could not be started.
                            MessageBox.Show(Open_Locally.Properties.CommonMessages.UnableToLaunchApp + ":" + ProcessName);
                        }
                    }
                    if (oLocalApp.LocalAppLaunchType.ToUpper() == "LOCALAPP")
                    {
                        try
                        {
                            Boolean isProcessLaunched = false;
                            Process process = new Process();
                            // With ignorepath set to 1, param names a file to start directly, and
                            // a missing or empty param is reported before anything is started.
                            if(!File.Exists(oLocalApp.param) && oLocalApp.ignorepath == 1)
                            {
                                MessageBox.Show(Open_Locally.Properties.CommonMessages.UnableToLaunchApp + ":" + oLocalApp.param);
                                oDownloadFileStreamToObjectRequest.token = "";
                                return oDownloadFileStreamToObjectRequest;
                            }
                            if (!string.IsNullOrEmpty(oLocalApp.param) && File.Exists(oLocalApp.param) && oLocalApp.ignorepath == 1)
                            {
                                process.StartInfo = new ProcessStartInfo(oLocalApp.param);
                                process.Start();
                                oDownloadFileStreamToObjectRequest.token = "";
                                return oDownloadFileStreamToObjectRequest;
                            }
                            // Tries each candidate path in order after expanding %windir%. With
                            // ignorepath not 1, only paths that exist are used. The first start
                            // that succeeds ends the loop.
                            foreach (string apppath in oLocalApp.path)
                            {
                                string oAppPath = apppath;
                                oAppPath = oAppPath.Replace("%windir%", Environment.GetEnvironmentVariable("windir"));
                                try
                                {
                                    if (oLocalApp.ignorepath != 1)
                                    {
                                        if (File.Exists(oAppPath))
                                        {
                                            process.StartInfo = new ProcessStartInfo(oAppPath);
                                            if (!string.IsNullOrEmpty(oLocalApp.param))
                                                process.StartInfo.Arguments = string.Format("\"{0}\"", oLocalApp.param);
                                            isProcessLaunched = true;
                                        }
                                    }
                                    else
                                    {
                                        process.StartInfo = new ProcessStartInfo(oAppPath);
                                        if (!string.IsNullOrEmpty(oLocalApp.param))
                                            process.StartInfo.Arguments = string.Format("\"{0}\"", oLocalApp.param);
                                        isProcessLaunched = true;
                                    }
                                    if (isProcessLaunched)
                                    {
                                        process.Start();
                                        break;
                                    }
                                }
                                catch
                                {
                                    // A start that throws clears the flag, so the next candidate
                                    // path is tried.
                                    isProcessLaunched = false;
                                }
                            }
                            // When no candidate path started, the user may retry with the bare
                            // file name of the first path and let Process.Start search for it. For
                            // example, %windir%\notepad.exe is retried as notepad.exe. An empty
                            // path list makes path[0] throw, which the catch below reports.
                            if (isProcessLaunched == false)
                            {
                                string errstr = string.Empty;
                                if (!string.IsNullOrEmpty(oLocalApp.param))
                                    errstr = ": " + oLocalApp.param + " with ";
                                DialogResult dialogresult = MessageBox.Show(Open_Locally.Properties.CommonMessages.UnableToLaunchApp + " " + errstr + string.Join(", ", oLocalApp.path)+ ".... " + Open_Locally.Properties.CommonMessages.LaunchAppFromDefaultPath
                                    ,Properties.CommonMessages.Agent, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Asterisk
                                );
                                if(dialogresult == DialogResult.Yes)
                                {
                                    oDownloadFileStreamToObjectRequest = LaunchLocalAppFromDefaultPath(oDownloadFileStreamToObjectRequest, process,Path.GetFileName(oLocalApp.path[0]), oLocalApp.param);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The failure details, including the decrypted request text, go to
                            // log4net at Info level.
                            MessageBox.Show(Open_Locally.Properties.CommonMessages.UnableToLaunchApp);
                            log.Info("=====================[" + DateTime.Now + "]===============================");
                            log.Info("Error While launching LocalApp : " + passToken);
                            log.Info("Error  : " + ex.Message);
                            log.Info("Error  : " + ex.InnerException);
                            log.Info("=====================[" + DateTime.Now + "]===============================");
                        }
                    }

                    oDownloadFileStreamToObjectRequest.token = "";
                    return oDownloadFileStreamToObjectRequest;
                        //// Local App <<
                }
                // What remains is treated as a file request. Seven known keys are copied, and the
                // six required fields are each compared with the empty string.
                bool checkforInvalidTokenString = false;

                foreach (var x in o1)
                {
                    if (x.Key == "rest_service") oDownloadFileStreamToObjectRequest.rest_service = Convert.ToString(x.Value);
                    if (x.Key == "type") oDownloadFileStreamToObjectRequest.type = Convert.ToString(x.Value);
                    if (x.Key == "file_id") oDownloadFileStreamToObjectRequest.file_id = Convert.ToString(x.Value);
                    if (x.Key == "token") oDownloadFileStreamToObjectRequest.token = Convert.ToString(x.Value);
                    if (x.Key == "parentfolder_id") oDownloadFileStreamToObjectRequest.parentfolder_id = Convert.ToString(x.Value);
                    if (x.Key == "filename")
                    {
                        oDownloadFileStreamToObjectRequest.filename = Convert.ToString(x.Value);
                    }    
                    if (x.Key == "can_write") oDownloadFileStreamToObjectRequest.can_write = Convert.ToString(x.Value);
                }
                if (oDownloadFileStreamToObjectRequest.rest_service == "")
                {
                    checkforInvalidTokenString = true;
                }
                if (oDownloadFileStreamToObjectRequest.file_id == "")
                {
                    checkforInvalidTokenString = true;
                }
                if (oDownloadFileStreamToObjectRequest.filename == "")
                {
                    checkforInvalidTokenString = true;
                }
                if (oDownloadFileStreamToObjectRequest.parentfolder_id == "")
                {
                    checkforInvalidTokenString = true;
                }
                if (oDownloadFileStreamToObjectRequest.token == "")
                {
                    checkforInvalidTokenString = true;
                }
                if (oDownloadFileStreamToObjectRequest.type == "")
                {
                    checkforInvalidTokenString = true;
                }
                // An empty required field shows the invalid token message and requests exit, but
                // the filled request is still returned to the caller.
                if (checkforInvalidTokenString)
                {
                    MessageBox.Show(Open_Locally.Properties.CommonMessages.InvalidToken);
                    Application.Exit();
                }
            }
            catch
            {
                Application.Exit();
            }
            return oDownloadFileStreamToObjectRequest;
        }
        private static string RemoveRedundantSlashes(string uri)
        {
            string oProtocol = string.Empty;
            if (uri.Contains("http://"))
            {
                uri = uri.Replace("http://", string.Empty);
                oProtocol = "http://";
            }
            else if (uri.Contains("https://"))
            {
                uri = uri.Replace("https://", string.Empty);
                oProtocol = "https://";
            }
            while (uri.Contains("//"))
            {
                uri = uri.Replace("//", "/");
            }
            if (!string.IsNullOrEmpty(oProtocol))
            {
                return oProtocol + uri;
            }
            return uri;
        } 
        /// <summary>
        /// Uses the same scheme stripping as RemoveRedundantSlashes, so the :// of the scheme
        /// itself does not count as a repeated slash.
        /// </summary>
        private static bool UriHasRedundantSlashes(string uri)
        {
            if (uri.Contains("http://"))
            {
                uri = uri.Replace("http://", string.Empty);
            }
            else if (uri.Contains("https://"))
            {
                uri = uri.Replace("https://", string.Empty);
            }
            return uri.Contains("//");
        }
        /// <summary>
        /// Reuses the caller's Process to start the bare file name, quoting param when one is
        /// given. Success and failure both return the request with a blank token; failure also
        /// shows the name that could not be started.
        /// </summary>
        private static DownloadFileStreamToObjectRequest LaunchLocalAppFromDefaultPath(DownloadFileStreamToObjectRequest oDownloadFileStreamToObjectRequest, Process oProcess, string defaultPath, string oLocalApp_Param)
        {
            try
            {
                oProcess.StartInfo = new ProcessStartInfo(defaultPath);
                if (!string.IsNullOrEmpty(oLocalApp_Param))
                    oProcess.StartInfo.Arguments = string.Format("\"{0}\"", oLocalApp_Param);
                oProcess.Start();
                oDownloadFileStreamToObjectRequest.token = "";
                return oDownloadFileStreamToObjectRequest;
            }
            catch
            {
                string errstr = string.Empty;
                if (!string.IsNullOrEmpty(oLocalApp_Param))
                    errstr = ": " + oLocalApp_Param + " with ";
                MessageBox.Show(Open_Locally.Properties.CommonMessages.UnableToLaunchApp + " " + errstr + defaultPath);
                oDownloadFileStreamToObjectRequest.token = "";
                return oDownloadFileStreamToObjectRequest;
            }
        }

        /// <summary>
        /// Decrypts orgToken into oDownloadFileRequest. A blank token returns true with the window
        /// still hidden. Otherwise the window is shown, and if a file of the requested name already
        /// sits in the temp folder and cannot be opened exclusively, a two-second message appears,
        /// the token is blanked and true is returned. A missing or unlocked temp file returns
        /// false.
        /// </summary>
        private Boolean CheckFileInUse()
        {
            Boolean isFileInUse = false;
            this.Visible = false;
            oDownloadFileRequest = getDecryptedpassToken(orgToken);
            if (oDownloadFileRequest.token == "")
            {
                return true;
            }
            else
            {
                this.Visible = true;
                if (System.IO.File.Exists(this.tempFolderPath + oDownloadFileRequest.filename))
                {
                    System.IO.FileInfo file = new System.IO.FileInfo(this.tempFolderPath + oDownloadFileRequest.filename);
                    if (IsFileinUse(file))
                    {
                        // The form stays topmost only while the auto-closing message is up, then
                        // returns to normal stacking.
                        this.TopMost = true;
                        AutoClosingMessageBox.Show(Open_Locally.Properties.CommonMessages.FileIsInUse, "File in use", 2000);
                        this.TopMost = false;
                        isFileInUse = true;
                        oDownloadFileRequest.token = "";
                    }
                    else
                    {
                        isFileInUse = false;
                    }
                }
                return isFileInUse;
            }
        }

        /// <summary>
        /// A left click toggles the window. When it is hidden or minimized it is restored and
        /// activated. When it is shown in Normal state it is minimized and hidden. Right clicks are
        /// left to the tray icon's context menu.
        /// </summary>
        private void CyvoTroNotify_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // A hidden window is shown even where it is not minimized (hidden after a download, or Mono without a window manager).
                bool wasHidden = !this.Visible;
                this.Show();
                if (this.WindowState == FormWindowState.Minimized || wasHidden)
                {
                    this.WindowState = FormWindowState.Normal;
                    this.Activate();
                }
                else if (this.WindowState == FormWindowState.Normal)
                {
                    this.WindowState = FormWindowState.Minimized;
                    this.Hide();
                }
            }
        }

        private void addMenuItem_Click(Object Sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Takes the text after the first '?', splits it on '&amp;' and keeps the single part that
        /// starts with token=, returning what follows those six characters. For example,
        /// x?a=1&amp;token=abc gives abc. The value is not URL-decoded.
        /// </summary>
        string TokenString(String args)
        {
            String tokenString = String.Empty;
            int tokenStartsIndex;
            string token;
            try
            {
                tokenString = args;
                tokenStartsIndex = tokenString.IndexOf('?');
                // Without a '?', IndexOf gives -1 and the whole string is searched. Two token=
                // parts make SingleOrDefault throw into the catch. In either failing case the
                // unchanged argument is returned, or an empty string when the argument was null.
                token = tokenString.Substring(tokenStartsIndex + 1).Split('&').SingleOrDefault(s => s.StartsWith("token="));
                if (token != null)
                {
                    tokenString = token.Substring(6);
                }
                else
                {
                    this.Hide();
                    Application.Exit();
                }
            }
            catch
            {
                this.Hide();
                Application.Exit();
            }
            return tokenString;
        }

        /// <summary>
        /// Tests for a lock by opening the file for read-write with no sharing. Only IOException
        /// and its subclasses count as in use; UnauthorizedAccessException and other errors pass to
        /// the caller. The finally block closes the stream whenever the open succeeded.
        /// </summary>
        private bool IsFileinUse(FileInfo file)
        {
            FileStream stream = null;
            try
            {
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }

        /// <summary>
        /// Wraps the frame index once it passes the last icon and decrements m_loopCount on each
        /// wrap while it is above zero. With four frames at 150 ms, one full cycle takes 600 ms.
        /// The timer keeps running until StopAnimation is called.
        /// </summary>
        private void m_timer_Tick(object sender, EventArgs e)
        {
            if (m_currIndex > m_animationIcons.Length - 1)
            {
                m_currIndex = 0;
                if (m_loopCount > 0)
                {
                    m_loopCount--;
                }
            }

            this.CyvoTroNotify.Icon = m_animationIcons[m_currIndex];
            m_currIndex++;
        }

        public void StopAnimation()
        {
            Notificationtimer.Stop();
        }

        /// <summary>
        /// Each bitmap becomes an icon through its own HICON, so the icons stay in the same order
        /// as the bitmaps.
        /// </summary>
        public void SetAnimationClip(System.Drawing.Bitmap[] bitmap)
        {
            m_animationIcons = new Icon[bitmap.Length];
            for (int i = 0; i < bitmap.Length; i++)
            {
                m_animationIcons[i] = Icon.FromHandle(bitmap[i].GetHicon());
            }
        }

        /// <summary>
        /// Crops the top-left 22x20 pixels of a strip and shows them as the current tray icon.
        /// </summary>
        private void SetAnimationClip(System.Drawing.Bitmap bitmapStrip)
        {
            Rectangle dims = new Rectangle(0, 0, 22, 20);
            Bitmap bmpCrop = bitmapStrip.Clone(dims, bitmapStrip.PixelFormat);
            CyvoTroNotify.Icon = System.Drawing.Icon.FromHandle(bmpCrop.GetHicon());
        }

        /// <summary>
        /// Sets the loop count and frame interval, then starts the timer that drives m_timer_Tick.
        /// </summary>
        public void StartAnimation(int interval, int loopCount)
        {
            m_loopCount = loopCount;
            Notificationtimer.Interval = interval;
            Notificationtimer.Start();
        }
        private void goToFile_Click(Object Sender, EventArgs e)
        {
            try
            {
                if (GoToFileHistory == "")
                {
                    if (oDownloadFileRequest.rest_service != "")
                    {
                        if (!oDownloadFileRequest.rest_service.StartsWith("http://beta"))
                        {
                            GoToFileHistory = Properties.CommonMessages.LiveWebsiteLink;
                            System.Diagnostics.Process.Start(Program.ShellOpen(GoToFileHistory));
                        }
                        else
                        {
                            GoToFileHistory = Properties.CommonMessages.BetaWebsiteLink;
                            System.Diagnostics.Process.Start(Program.ShellOpen(GoToFileHistory));
                        }
                    }
                    else
                    {
                        System.Diagnostics.Process.Start(Program.ShellOpen(Properties.CommonMessages.LiveWebsiteLink));
                    }
                }
                else
                {
                    System.Diagnostics.Process.Start(Program.ShellOpen(GoToFileHistory));
                }
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            }
        }
        /// <summary>
        /// Adds one file row per call. It raises i, sizes the window, builds a 430x45 panel of
        /// controls whose names end in i and stores it in PanelBox[i - 1]. It then rebuilds
        /// FileBoxPanel with every row, newest first, and hands the new row's controls to
        /// InvokeThread.
        /// </summary>
        private void GenerateTable(int columnCount, int rowCount)
        {
            i = i + 1;
            int oHeigth = this.Size.Height;
            int oWidth = this.Size.Width;
            // On the second row only, the window moves up 55 px and grows 55 px. For example, a
            // startPosY of 890 becomes 835.
            if (i == 2)
            {
                startPosY = startPosY - 55;
                this.SetDesktopLocation(startPosX, startPosY);
                this.Size = new Size(oWidth, oHeigth + 55);

            }
            // From the second row on, the window is held at 445x205. Further rows then scroll
            // inside FileBoxPanel, whose AutoScroll the constructor turned on.
            if (i >= 2)
            {
                if(this.Height!= 205)
                {
                    this.Height = 205;
                }
                if (this.Width != 445)
                {
                    this.Width = 445;
                }
            }
            CurrentWindowsHeight = this.Size.Height;

            // Every control name ends in the row number, so controls of different rows are told
            // apart by name.
            string oCyvoTroOpenFile = "CyvoTroOpenFile_" + i;
            string oProgressBar = "ProgressBar_" + i;
            string oFileName = "Label_" + i;
            string oFileStatusLabel = "FileStatusLabel_" + i;
            string oFileSizeLabel = "FileSizeLabel_" + i;
            string oFileSeparatorLabel = "FileSeparatorLabel_" + i;
            string oFileExtensionLogo = "fileExtensionLog_" + i;
            string oShowInFolderImage = "ShowInFolderImage_" + i;
            Panel divPanel = new Panel();

            divPanel.BackColor = Color.White;
            divPanel.Name = oCyvoTroOpenFile;
            divPanel.Size = new Size(430, 45);
            divPanel.Show();
            divPanel.BorderStyle = BorderStyle.None;
            PictureBox noLoadingPictureImage = new PictureBox();
            noLoadingPictureImage.Name = oFileExtensionLogo;
            // The row starts with a loading animation as its icon and empty name and size labels.
            noLoadingPictureImage.ImageLocation = FileExtensionImagesPath + "loading.gif";
            noLoadingPictureImage.SizeMode = PictureBoxSizeMode.AutoSize;
            noLoadingPictureImage.Location = new Point(4, 6);
            noLoadingPictureImage.Size = new System.Drawing.Size(23, 20);
            divPanel.Controls.Add(noLoadingPictureImage);

            Label oFileNameLabel = new Label();
            oFileNameLabel.Name = oFileName;
            oFileNameLabel.Location = new Point(33, 5);
            divPanel.Controls.Add(oFileNameLabel);
            oFileNameLabel.Text = "";
            oFileNameLabel.Font = new System.Drawing.Font("Verdana", 8.5F, System.Drawing.FontStyle.Bold);
            oFileNameLabel.Size = new System.Drawing.Size(300, 16);

            Label oFileStatus = new Label();
            oFileStatus.Location = new Point(33, 22);
            oFileStatus.Name = oFileStatusLabel;
            oFileStatus.Text = "";
            oFileStatus.Size = new System.Drawing.Size(110, 16);
            divPanel.Controls.Add(oFileStatus);
            // The status label starts hidden at nearly the same spot as the progress bar.
            oFileStatus.Hide();
            ProgressBar oProgressBarLabel = new ProgressBar();
            oProgressBarLabel.Name = oProgressBar;
            oProgressBarLabel.Location = new Point(33, 24);
            oProgressBarLabel.Width = 280;
            oProgressBarLabel.Height = 12;
            oProgressBarLabel.ForeColor = System.Drawing.Color.FromArgb(67, 170, 203);
            oProgressBarLabel.BackColor = System.Drawing.Color.FromArgb(246, 245, 245);
            oProgressBarLabel.Style = ProgressBarStyle.Continuous;
            divPanel.Controls.Add(oProgressBarLabel);

            Label filesizeLabel = new Label();
            filesizeLabel.Location = new Point(338, 22);
            filesizeLabel.Name = oFileSizeLabel;
            filesizeLabel.Text = "";
            filesizeLabel.Size = new System.Drawing.Size(82, 16);
            filesizeLabel.Font = new System.Drawing.Font("Verdana", 7.75F, System.Drawing.FontStyle.Bold);
            divPanel.Controls.Add(filesizeLabel);

            // Rows after the first get a separator line along the bottom of the panel at y 40.
            if (i > 1)
            {
                PictureBox ShowPannelSeparatorbox = new PictureBox();
                ShowPannelSeparatorbox.Size = new Size(408, 4);
                ShowPannelSeparatorbox.Name = oFileSeparatorLabel;
                ShowPannelSeparatorbox.Location = new Point(4, 40);
                ShowPannelSeparatorbox.ImageLocation = FileExtensionImagesPath + "separator.png";
                divPanel.Controls.Add(ShowPannelSeparatorbox);
            }
            PictureBox oshowInFolderBox = new PictureBox();
                oshowInFolderBox.Name = oShowInFolderImage;
                oshowInFolderBox.ImageLocation = FileExtensionImagesPath + "opening.gif";
                oshowInFolderBox.SizeMode = PictureBoxSizeMode.AutoSize;
                oshowInFolderBox.Location = new Point(315, 20);
                oshowInFolderBox.Size = new System.Drawing.Size(20, 20);
                divPanel.Controls.Add(oshowInFolderBox);
 
            // Grows the array by 100 before index i - 1 would fall outside it. For example, the
            // 101st row finds a length of 100 and resizes the array to 200.
            if (i > PanelBox.Length)
                Array.Resize(ref PanelBox, PanelBox.Length + 100);
            PanelBox[i - 1] = divPanel;
            // The table is emptied and refilled on every call. RowCount follows the array length
            // (100, 200, ...) while only i rows are added.
            FileBoxPanel.Controls.Clear();
            FileBoxPanel.ColumnStyles.Clear();
            FileBoxPanel.RowStyles.Clear();
            FileBoxPanel.ColumnCount = 1;
            FileBoxPanel.RowCount = PanelBox.Length;
            // k counts down from i, so cell (0, y) gets PanelBox[i - 1 - y]. With i = 3, the rows
            // appear as 3, 2, 1 from the top.
            int k = i;
            string trimText = String.Empty;
            for (int x = 0; x < columnCount; x++)
            {
                FileBoxPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                for (int y = 0; y < i; y++)
                {
                    if (x == 0)
                    {
                        RowStyle rowstyle = new RowStyle(SizeType.AutoSize);
                        FileBoxPanel.RowStyles.Add(rowstyle);
                        // These moves run once per row style added in the first column. For i = 2
                        // the table grows 35 px twice, 70 in all, and the footer is set to y 148.
                        // For i = 3 the footer moves 4 px three times, 12 in all.
                        if (i == 2)
                        {
                            FileBoxPanel.Size = new Size(FileBoxPanel.Width, this.FileBoxPanel.Height + 35);
                            Footer.Location = new System.Drawing.Point(0, 148);
                        }
                        if (i == 3)
                        {
                            Footer.Location = new System.Drawing.Point(0, (this.Footer.Location.Y + 4));
                        }
                    }
                    k = k - 1;
                    FileBoxPanel.Controls.Add(PanelBox[k], x, y);
                }
            }
            

            // The new row's controls, the current request and the tray icon, timer and frames are
            // handed to InvokeThread; the instance is not kept in a field here.
            InvokeThread oInvokeThread = new InvokeThread(this, divPanel, oProgressBarLabel, oFileNameLabel, oFileStatus, filesizeLabel, noLoadingPictureImage, argts, startPosX, startPosY, true, oDownloadFileRequest, oshowInFolderBox, CyvoTroNotify, Notificationtimer, m_animationIcons, bmp);
            
        }
        /// <summary>
        /// Deletes each file in the temp folder that can be opened exclusively. Locked files, and
        /// files that vanish before the check, are left alone.
        /// </summary>
        private void OnApplicationExit(object sender, EventArgs e)
        {
            if (!Directory.Exists(tempFolderPath))
                return;
            string[] files = Directory.GetFiles(tempFolderPath);
            foreach (var filePath in files)
            {
                System.IO.FileInfo file = new System.IO.FileInfo(filePath);
                if (IsFileinUse(file))
                {
                    continue;
                }
                System.IO.File.Delete(filePath);
            }
        }

        private void Footer_Paint(object sender, PaintEventArgs e)
        {

        }

        private void FileBoxPanel_Paint(object sender, PaintEventArgs e)
        {

        }
		/// <summary>
		/// The tray icon is created on this.components, so disposing components also disposes it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				// Taken out of the tray first: Mono's tray icon, disposed while shown, blocks or crashes the exit.
				CyvoTroNotify.Visible = false;
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the fixed layout in a 439x179 client area with no control box: a header table
		/// holding the logo, banner and version label, FileBoxPanel below it at y 57, and the
		/// footer holding GoToFiles at y 123. The constructor and Open_File_Load then change
		/// several of these sizes and positions.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Open_File));
			this.HeaderLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.version = new System.Windows.Forms.Label();
			this.CyvoTroTitleLogo = new System.Windows.Forms.PictureBox();
			this.CyvoTroNotify = new System.Windows.Forms.NotifyIcon(this.components);
			this.Footer = new System.Windows.Forms.Panel();
			this.GoToFiles = new System.Windows.Forms.PictureBox();
			this.FileBoxPanel = new System.Windows.Forms.TableLayoutPanel();
			this.HeaderLayoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.CyvoTroTitleLogo)).BeginInit();
			this.Footer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.GoToFiles)).BeginInit();
			this.SuspendLayout();
		
			this.HeaderLayoutPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(248)))), ((int)(((byte)(253)))));
			this.HeaderLayoutPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.HeaderLayoutPanel.ColumnCount = 3;
			this.HeaderLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.HeaderLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 348F));
			this.HeaderLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 50F));
			this.HeaderLayoutPanel.Controls.Add(this.pictureBox2, 1, 0);
			this.HeaderLayoutPanel.Controls.Add(this.version, 2, 0);
			this.HeaderLayoutPanel.Controls.Add(this.CyvoTroTitleLogo, 0, 0);
			this.HeaderLayoutPanel.Location = new System.Drawing.Point(-1, 1);
			this.HeaderLayoutPanel.Name = "HeaderLayoutPanel";
			this.HeaderLayoutPanel.RowCount = 1;
			this.HeaderLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.HeaderLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 53F));
			this.HeaderLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 53F));
			this.HeaderLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 53F));
			this.HeaderLayoutPanel.Size = new System.Drawing.Size(439, 53);
			this.HeaderLayoutPanel.TabIndex = 0;
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(41, 5);
			this.pictureBox2.Margin = new System.Windows.Forms.Padding(0, 5, 3, 3);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(301, 37);
			this.pictureBox2.TabIndex = 3;
			this.pictureBox2.TabStop = false;
			// 
			// version
			// 
			this.version.AutoSize = true;
			this.version.Location = new System.Drawing.Point(392, 3);
			this.version.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.version.Name = "version";
			this.version.Padding = new System.Windows.Forms.Padding(2, 14, 0, 0);
			this.version.Size = new System.Drawing.Size(2, 27);
			this.version.TabIndex = 2;
			// 
			// CyvoTroTitleLogo
			// 
			this.CyvoTroTitleLogo.Image = ((System.Drawing.Image)(resources.GetObject("CyvoTroTitleLogo.Image")));
			this.CyvoTroTitleLogo.Location = new System.Drawing.Point(3, 5);
			this.CyvoTroTitleLogo.Margin = new System.Windows.Forms.Padding(3, 5, 0, 10);
			this.CyvoTroTitleLogo.Name = "CyvoTroTitleLogo";
			this.CyvoTroTitleLogo.Size = new System.Drawing.Size(38, 38);
			this.CyvoTroTitleLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.CyvoTroTitleLogo.TabIndex = 0;
			this.CyvoTroTitleLogo.TabStop = false;
			// 
			// CyvoTroNotify
			// 
			this.CyvoTroNotify.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
			this.CyvoTroNotify.BalloonTipText = "CyvoTro LaunchPad Agent";
			this.CyvoTroNotify.BalloonTipTitle = "CyvoTro LaunchPad Agent";
			this.CyvoTroNotify.Icon = ((System.Drawing.Icon)(resources.GetObject("CyvoTroNotify.Icon")));
			this.CyvoTroNotify.Text = "CyvoTro LaunchPad Agent";
			this.CyvoTroNotify.Visible = true;
			this.CyvoTroNotify.MouseClick += new System.Windows.Forms.MouseEventHandler(this.CyvoTroNotify_MouseClick);
			// 
			// Footer
			// 
			this.Footer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(250)))), ((int)(((byte)(250)))));
			this.Footer.Controls.Add(this.GoToFiles);
			this.Footer.Location = new System.Drawing.Point(2, 123);
			this.Footer.Name = "Footer";
			this.Footer.Size = new System.Drawing.Size(436, 38);
			this.Footer.TabIndex = 1;
			this.Footer.Paint += new System.Windows.Forms.PaintEventHandler(this.Footer_Paint);
			// 
			// GoToFiles
			// 
			this.GoToFiles.Image = ((System.Drawing.Image)(resources.GetObject("GoToFiles.Image")));
			this.GoToFiles.Location = new System.Drawing.Point(9, 0);
			this.GoToFiles.Name = "GoToFiles";
			this.GoToFiles.Size = new System.Drawing.Size(427, 42);
			this.GoToFiles.TabIndex = 0;
			this.GoToFiles.TabStop = false;
			// 
			// FileBoxPanel
			// 
			this.FileBoxPanel.AutoScroll = true;
			this.FileBoxPanel.BackColor = System.Drawing.Color.Transparent;
			this.FileBoxPanel.ColumnCount = 1;
			this.FileBoxPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.FileBoxPanel.Location = new System.Drawing.Point(2, 57);
			this.FileBoxPanel.Name = "FileBoxPanel";
			this.FileBoxPanel.RowCount = 1;
			this.FileBoxPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.FileBoxPanel.Size = new System.Drawing.Size(436, 65);
			this.FileBoxPanel.TabIndex = 2;
			this.FileBoxPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.FileBoxPanel_Paint);
			// 
			// Open_File
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(439, 179);
			this.ControlBox = false;
			this.Controls.Add(this.Footer);
			this.Controls.Add(this.FileBoxPanel);
			this.Controls.Add(this.HeaderLayoutPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Open_File";
			this.Text = "OpenFile";
			this.Load += new System.EventHandler(this.Open_File_Load);
			
			this.HeaderLayoutPanel.ResumeLayout(false);
			this.HeaderLayoutPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.CyvoTroTitleLogo)).EndInit();
			this.Footer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.GoToFiles)).EndInit();

			this.ResumeLayout(false);
		}
	}
}
