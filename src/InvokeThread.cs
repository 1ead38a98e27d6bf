/*
 * Fetches one remote file into a temp folder, opens it with the shell's default program, and sends
 * it back to the service when its bytes have changed. The constructor takes the caller's form, row
 * controls and request object, then runs processTokenString, which asks the service for a direct
 * URL through getDownloadActionCall and starts an asynchronous WebClient download.
 * client_DownloadFileCompleted snapshots the bytes, starts the viewer and begins a 3-second poll.
 * When CheckNeedToBEUpload finds the file unlocked, FileNeedToBeUpload compares bytes and either
 * uploads through UploadFile and a completion handler or sends the request built by
 * UploadClient_ReleaseLockFromFile. Request fields copied into instance strings by
 * getDownloadActionCall are reused by every later request, and status labels and tray icons track
 * each stage.
 */
using log4net;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Open_Locally.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Threading;
using System.Reflection;
using CyvoTro;


namespace Open_Locally
{
    /// <summary>
    /// One instance covers one file from download to upload. Its fields are filled stage by stage,
    /// so each method relies on the ones that run before it in the download, poll and upload
    /// callbacks.
    /// </summary>
    public class InvokeThread
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);  //log4net

        /// <summary>
        /// Set only after a successful upload: it fires at once and then once a minute, and posts
        /// FileUploadedTime to the form's thread with BeginInvoke.
        /// </summary>
        private System.Threading.Timer timer;
        /// <summary>
        /// Reassigned at each stage to a 300 ms timer that updates the tray icon. The error and
        /// info callbacks dispose it on their first run, while the upload animation keeps running
        /// until UploadClient_WEBAPIUploadDataCompleted disposes it.
        /// </summary>
        private System.Threading.Timer NotifyRefreshtimer;
        /// <summary>
        /// Poll started once the file has been opened. getUploadActionCall disposes it, and so does
        /// CheckNeedToBEUpload on its tick after the unlocked check.
        /// </summary>
        private System.Threading.Timer FileToBeUpload;
        /// <summary>
        /// Set when an upload starts and again when it succeeds; FileUploadedTime measures the
        /// elapsed minutes from this value.
        /// </summary>
        private DateTime fileUploadTime;
        /// <summary>
        /// Base position used only when a locked local copy makes processTokenString remove this
        /// row; onLoad chooses an added offset of 100 or 480.
        /// </summary>
        private int startPosX;
        private int startPosY;
        /// <summary>
        /// The constructor overwrites this with the caller's form. Visibility, TopMost, the process
        /// SynchronizingObject and every BeginInvoke go through it.
        /// </summary>
        private Form ParentForm = new Form();
        /// <summary>
        /// The row panel for this file. It is removed and disposed when the local copy is locked,
        /// and keepLocalCopy gives it a context menu.
        /// </summary>
        private Panel ChildForm = new Panel();
        /// <summary>
        /// Clicking it opens the local copy. Its image changes between opening.gif and open.png as
        /// the stages move on.
        /// </summary>
        private PictureBox ShowInFolderImageActive;
        private ProgressBar InvokeThread_pb = new ProgressBar();
        /// <summary>
        /// l1 shows the file name, l2 the status message and l4 the byte count. The constructor
        /// replaces l1, l2 and l4 with the caller's labels.
        /// </summary>
        private Label InvokeThread_l1 = new Label();
        private Label InvokeThread_l2 = new Label();
        private Label InvokeThread_l3 = new Label();
        private Label InvokeThread_l4 = new Label();
        /// <summary>
        /// Created in client_DownloadFileCompleted, started on a separate thread and closed after a
        /// successful upload. Its Exited event also leads to FileNeedToBeUpload.
        /// </summary>
        private Process File_Open_Process = null;
        /// <summary>
        /// Ends with a separator so that names such as "docx.png", "unknown.png", "opening.gif" and
        /// "open.png" can be appended directly.
        /// </summary>
        private static string FileExtensionImagesPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "File_Images") + Path.DirectorySeparatorChar;
        private PictureBox pB = new PictureBox();
        /// <summary>
        /// The constructor replaces this with the caller's request. processTokenString and
        /// menuItem_Click read the file name from it, and UploadFile reads its type.
        /// </summary>
        private DownloadFileStreamToObjectRequest oDownloadFileStreamToObjectRequest = new DownloadFileStreamToObjectRequest();
        /// <summary>
        /// getDownloadActionCall fills this shared object key by key and returns it. UploadFile
        /// later reads its cdnurl.
        /// </summary>
        private DownloadFileStreamToObjectResponse oDownloadFileStreamToObjectResponse = new DownloadFileStreamToObjectResponse();
        private NotifyIcon NotifyIcon = new NotifyIcon();
        /// <summary>
        /// Each of these images is used only through its top-left 22x20 area, which is cropped and
        /// turned into the tray icon.
        /// </summary>
        private static string SyncSuccess = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Notify", "sync_success.png");
        private static string staticImage = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Notify", "static.png");
        private static string errorImage = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Notify", "error.png");
        private static string infoImage = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Notify", "info.png");

        /// <summary>
        /// Animation frames. SetAnimationClip(Bitmap[]) turns them into icons only when
        /// m_animationIcons is null.
        /// </summary>
        private Bitmap[] bmps = new Bitmap[4];
        /// <summary>
        /// These strings are copied from the request by getDownloadActionCall. They then become
        /// headers on the upload, commit and release requests, so they must be set before any of
        /// those run.
        /// </summary>
        private string token = string.Empty;
        private string rest_service = string.Empty;
        private string type = string.Empty;
        private string parentfolder_id = string.Empty;
        private string filename = string.Empty;
        private string can_write = string.Empty;
        private string replace = string.Empty;
        private string copy = string.Empty;
        private string isclose = string.Empty;
        private string file_id = string.Empty;
        /// <summary>
        /// Counts poll ticks; CheckNeedToBEUpload does nothing on the first one.
        /// </summary>
        private int checkUpdate = 0;
        /// <summary>
        /// Set when the poll first finds the file unlocked. The next tick then compares bytes and
        /// disposes the poll.
        /// </summary>
        private bool desposeFileCheck = false;
        /// <summary>
        /// Full path inside the temp folder, produced by GetLocalFilePath. It is the download
        /// target, the file that gets opened and the source of every upload body.
        /// </summary>
        private string filePath = string.Empty;
        /// <summary>
        /// Ends with a separator. processTokenString creates it on demand, and GetLocalFilePath
        /// keeps every download inside it.
        /// </summary>
        private string tempFolderPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "CyvoTro_LaunchPad_Agent") + System.IO.Path.DirectorySeparatorChar;
        /// <summary>
        /// Name of a key under HKEY_CLASSES_ROOT. processTokenString requires this key to exist
        /// before it does anything else.
        /// </summary>
        private string protocolName = "cyvotro";
        private string dotFileText = "";
        private string QueryToken = string.Empty;
        private string originalFileName = string.Empty;
        /// <summary>
        /// Chooses the vertical offset used when the row is removed because the file is in use.
        /// </summary>
        private bool onLoad = false;
        private bool isUpload = false;
        /// <summary>
        /// Forms timer whose Tick runs m_timer_Tick. Download success stops it, and the error and
        /// info image handlers stop and dispose it.
        /// </summary>
        private System.Windows.Forms.Timer NotificationtimerIcon = new System.Windows.Forms.Timer();

        /// <summary>
        /// Supplied by the caller. m_timer_Tick reads it directly, so it must be non-null and
        /// non-empty whenever that timer ticks.
        /// </summary>
        private Icon[] m_animationIcons;
        private int m_loopCount = 0;
        /// <summary>
        /// With a four-icon array, the start value 4 is past the last index 3, so the first advance
        /// wraps to index 0 and shows the first frame.
        /// </summary>
        private int m_currIndex = 4;


        /// <summary>
        /// Built by keepLocalCopy each time it runs, then attached to the row panel.
        /// </summary>
        private ContextMenu OpenFilecontextMenu;
        private MenuItem OpenFilemenuItem;

        //File compare
        private byte[] fileBefore;
        /// <summary>
        /// Read in FileNeedToBeUpload. Its Length is sent as the filesize header by the upload,
        /// commit and release requests, which all run after it is set.
        /// </summary>
        private byte[] fileAfter;

        /// <summary>
        /// The download starts from inside this constructor, so the request object must be complete
        /// before construction. The service call in processTokenString also blocks the caller until
        /// it answers.
        /// </summary>
        public InvokeThread(Open_File frm1, Panel PanelBox, ProgressBar prg, Label lab1, Label lab2, Label lab4, PictureBox pBox, string args, int startPosXPoint, int startPosYPoint, bool isOnLoad, DownloadFileStreamToObjectRequest oDownloadFileRequest, PictureBox ShowInFolderImage, NotifyIcon CyvoTroNotifyIcon, System.Windows.Forms.Timer Notificationtimer, Icon[] animationIcons, Bitmap[] bmp)
        {
            InvokeThread_pb = prg;
            InvokeThread_l1 = lab1;
            InvokeThread_l2 = lab2;
            InvokeThread_l4 = lab4;
            ChildForm = PanelBox;
            ParentForm = frm1;
            pB = pBox;
            startPosX = startPosXPoint;
            startPosY = startPosYPoint;
            onLoad = isOnLoad;
            oDownloadFileStreamToObjectRequest = oDownloadFileRequest;
            // The form is shown before the blocking service request, so the row is already visible
            // while that request runs.
            ParentForm.Show();
            NotificationtimerIcon = Notificationtimer;
            NotifyIcon = CyvoTroNotifyIcon;
            ShowInFolderImageActive = ShowInFolderImage;
            m_animationIcons = animationIcons;
            // Each tick of the caller's timer advances this instance's icon frame through
            // m_timer_Tick.
            NotificationtimerIcon.Tick += new EventHandler(m_timer_Tick);
            bmps = bmp;

            // keepLocalCopy removes and re-adds this same handler, so the click stays registered
            // once.
            ShowInFolderImageActive.Click += new EventHandler(menuItem_Click);

            processTokenString(args);
        }

        /// <summary>
        /// Makes the window visible, checks the protocol key and ensures the temp folder exists. It
        /// then calls the service synchronously and either starts the async download or shows the
        /// service's error in the row. Any exception shows a message and calls Application.Exit.
        /// The args parameter is not read here; every value comes from the request object.
        /// </summary>
        public void processTokenString(string args)
        {
            try
            {
                try
                {
                    InvokeThread_l4.Visible = true; ;
                    InvokeThread_l4.Show();
                    InvokeThread_pb.Show();
                    ParentForm.Visible = true;
                    ParentForm.WindowState = FormWindowState.Normal;
                    ParentForm.Activate();
                    ParentForm.TopMost = true;

                    // A missing key, or an error while reading it, shows UnableToLaunch and exits
                    // the application.
                    if (ProtocolDeclaration(protocolName))
                    {
                        if (!Directory.Exists(tempFolderPath))
                        {
                            Directory.CreateDirectory(tempFolderPath);
                        }

                        try
                        {
                            log.Info("Started :-> Download File Web API called from " + oDownloadFileStreamToObjectRequest.rest_service + " using below parameters :");
                            log.Info("Token:" + (string.IsNullOrEmpty(oDownloadFileStreamToObjectRequest.token) ? "" : "****"));
                            log.Info("file_id:" + oDownloadFileStreamToObjectRequest.file_id);
                            log.Info("filename:" + oDownloadFileStreamToObjectRequest.filename);
                            log.Info("parentfolder_id:" + oDownloadFileStreamToObjectRequest.parentfolder_id);
                            log.Info("rest_service:" + oDownloadFileStreamToObjectRequest.rest_service);
                            log.Info("Token:" + oDownloadFileStreamToObjectRequest.type);
                            log.Info("Can Write:" + oDownloadFileStreamToObjectRequest.can_write);

                            DownloadFileStreamToObjectResponse oDownloadFileStreamToObjectResponse = new DownloadFileStreamToObjectResponse();
                            filename = oDownloadFileStreamToObjectRequest.filename;
                            // For "report.docx" the extension is ".docx", which becomes
                            // File_Images\docx.png. If no such image exists, unknown.png is shown
                            // instead.
                            string ext = System.IO.Path.GetExtension(filename);
                            ext = (FileExtensionImagesPath + ext.TrimStart('.') + ".png");
                            if (File.Exists(ext))
                            {
                                pB.ImageLocation = ext;
                            }
                            else
                            {
                                pB.ImageLocation = FileExtensionImagesPath + "unknown.png";
                            }

                            // Runs on the calling thread and returns the shared response object. A
                            // network or parse failure comes back with the exception message in
                            // ResultDescription.
                            oDownloadFileStreamToObjectResponse = getDownloadActionCall(oDownloadFileStreamToObjectRequest, "UPLOAD");

                            log.Info("Ends :-> Download File From Web API Ends");

                            // Success needs both ResultCode "1" and an empty ResultDescription, so
                            // a failed request always takes the error branch below.
                            if (oDownloadFileStreamToObjectResponse.ResultCode == "1" && oDownloadFileStreamToObjectResponse.ResultDescription == "")
                            {
                                ParentForm.Show();

                                log.Info("Download File Web API Direct File Link:" + oDownloadFileStreamToObjectResponse.directurl);

                                ShowInFolderImageActive.Visible = true;
                                log.Info("Download File Web API Direct File CDN URL Link:" + oDownloadFileStreamToObjectResponse.cdnurl);

                                // GetLocalFilePath returns null for an empty name or one that
                                // resolves outside the temp folder, and that is reported as an
                                // invalid token.
                                string pathServer = GetLocalFilePath(oDownloadFileStreamToObjectRequest.filename);
                                if (pathServer == null)
                                {
                                    throw new ArgumentException(CommonMessages.InvalidToken);
                                }
                                filePath = pathServer;

                                // A local copy still locked by another program is not overwritten.
                                // A 2-second message appears, the row is removed, the form shrinks
                                // by 125 pixels and moves to the onLoad position.
                                if (File.Exists(filePath))
                                {
                                    FileInfo fi = new FileInfo(filePath);
                                    if (IsFileinUse(fi))
                                    {
                                        ParentForm.TopMost = true;
                                        AutoClosingMessageBox.Show(CommonMessages.FileIsInUse, "File in use", 2000);
                                        ParentForm.TopMost = false;
                                        ParentForm.Controls.Remove(ChildForm);
                                        ChildForm.Dispose();
                                        int height = ParentForm.Size.Height;
                                        int width = ParentForm.Size.Width;
                                        ParentForm.Size = new Size(width, height - 125);
                                        if (onLoad)
                                        {
                                            ParentForm.SetDesktopLocation(startPosX, startPosY + 100);
                                        }
                                        else
                                        {
                                            ParentForm.SetDesktopLocation(startPosX, startPosY + 480);
                                        }
                                        return;
                                    }
                                }

                                InvokeThread_pb.Show();
                                // DownloadFileAsync is started from this thread, so WebClient
                                // raises the progress and completion events through this thread's
                                // synchronization context, and the handlers can touch the labels
                                // directly.
                                WebClient client = new WebClient();
                                client.Proxy.Credentials = CredentialCache.DefaultCredentials;
                                client.DownloadProgressChanged += client_DownloadProgressChanged;
                                client.DownloadFileCompleted += client_DownloadFileCompleted;

                                InvokeThread_l1.BackColor = Color.Transparent;
                                InvokeThread_l1.ForeColor = Color.FromArgb(39, 39, 39);
                                InvokeThread_l1.AutoSize = true;

                                InvokeThread_l2.BackColor = Color.Transparent;
                                InvokeThread_l2.ForeColor = Color.FromArgb(136, 136, 136);
                                InvokeThread_l2.AutoSize = true;
                                InvokeThread_l4.ForeColor = Color.FromArgb(136, 136, 136);

                                dotFileText = filename;

                                // Names longer than 40 characters show their first 30 plus "...".
                                // A 45-character name shows as 33 characters, while names up to 40
                                // characters appear in full.
                                if (filename.Length > 40)
                                {
                                    dotFileText = filename.Substring(0, 30) + "...";
                                }
                                InvokeThread_l1.Text = dotFileText;
                                log.Info("Download File :" + filename.ToString() + " Started");

                                try
                                {
                                    // Writes to pathServer and replaces any unlocked earlier copy
                                    // there. A bad directurl throws here and exits the
                                    // application.
                                    client.DownloadFileAsync(new Uri(oDownloadFileStreamToObjectResponse.directurl), pathServer);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show(ex.Message, CommonMessages.OpenLocally);
                                    Application.Exit();
                                }
                            }
                            else
                            {
                                InvokeThread_pb.Hide();
                                InvokeThread_l2.Show();

                                // The timer fires at once. Notification_Error_Image disposes it on
                                // its first run, so the error icon is set once.
                                NotifyRefreshtimer = new System.Threading.Timer((eNotify) => { Notification_Error_Image(); }, null, TimeSpan.Zero, TimeSpan.FromMilliseconds((300)));
                                ShowInFolderImageActive.Visible = false;
                                InvokeThread_l1.Text = filename;
                                InvokeThread_l2.AutoSize = true;
                                InvokeThread_l2.ForeColor = System.Drawing.Color.OrangeRed;
                                InvokeThread_l2.Text = oDownloadFileStreamToObjectResponse.ResultDescription;
                                log.Error(oDownloadFileStreamToObjectResponse.ResultDescription);
                            }
                        }
                        catch (Exception ea)
                        {
                            // The inner exception's message is shown when there is one, because it
                            // usually names the real cause.
                            MessageBox.Show((ea.InnerException ?? ea).Message, CommonMessages.OpenLocally);
                            log.Error(ea.Message);
                            Application.Exit();
                        }
                    }
                    else
                    {
                        MessageBox.Show(CommonMessages.UnableToLaunch, CommonMessages.OpenLocally);
                        Application.Exit();
                    }


                }
                catch (Exception ex)
                {
                    MessageBox.Show((ex.InnerException ?? ex).Message, CommonMessages.OpenLocally);
                    log.Error(ex.Message);
                    Application.Exit();
                }
            }
            finally
            {

            }
        }

        /// <summary>
        /// Decrypts the token with AES, parses it as a JSON object and copies eight known keys into
        /// a new request. Any of seven fields equal to "" flags an error. The signature is then
        /// checked with RSA over the remaining JSON. Unknown keys are ignored.
        /// </summary>
        private static DownloadFileStreamToObjectRequest getDecryptedpassToken(string passToken)
        {
            DownloadFileStreamToObjectRequest decryptedClass = new DownloadFileStreamToObjectRequest();

            try
            {
                AESEncryptDecrypt aes = new AESEncryptDecrypt();

                passToken = aes.AESDecrypt(passToken);

                // The decrypted text must be a JSON object. Anything else throws, and the catch
                // below logs it and calls Application.Exit.
                JObject jObject = JObject.Parse(passToken);
                bool error = false;

                foreach (KeyValuePair<string, JToken> item in jObject)
                {
                    if (item.Key == "rest_service")
                        decryptedClass.rest_service = Convert.ToString(item.Value);
                    if (item.Key == "type")
                        decryptedClass.type = Convert.ToString(item.Value);
                    if (item.Key == "file_id")
                        decryptedClass.file_id = Convert.ToString(item.Value);
                    if (item.Key == "token")
                        decryptedClass.token = Convert.ToString(item.Value);
                    if (item.Key == "parentfolder_id")
                        decryptedClass.parentfolder_id = Convert.ToString(item.Value);
                    if (item.Key == "filename")
                    {
                        decryptedClass.filename = Convert.ToString(item.Value);
                    }
                    if (item.Key == "can_write")
                        decryptedClass.can_write = Convert.ToString(item.Value);
                    if (item.Key == "signature")
                        decryptedClass.signature = Convert.ToString(item.Value);
                }

                // A field counts as missing only when it equals the empty string. can_write is not
                // checked, so a token without it passes this stage.
                if (decryptedClass.rest_service == "")
                {
                    error = true;
                }
                if (decryptedClass.file_id == "")
                {
                    error = true;
                }
                if (decryptedClass.filename == "")
                {
                    error = true;
                }
                if (decryptedClass.parentfolder_id == "")
                {
                    error = true;
                }
                if (decryptedClass.token == "")
                {
                    error = true;
                }
                if (decryptedClass.type == "")
                {
                    error = true;
                }
                if (decryptedClass.signature == "")
                {
                    error = true;
                }
                if (error)
                {
                    MessageBox.Show(CommonMessages.InvalidToken, CommonMessages.OpenLocally);
                    Application.Exit();
                }

                // The signature is removed before serialising, so the signed data is the compact
                // JSON of the other properties in the order they were received. The signer must
                // have produced exactly that text.
                jObject.Remove("signature");
                string dataToSign = JsonConvert.SerializeObject(jObject);


                RSACrypto signatureVerification = new RSACrypto();
                bool result = signatureVerification.VerifyData(dataToSign, decryptedClass.signature);

                if (!result)
                    Application.Exit();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                Application.Exit();

            }
            return decryptedClass;
        }

        /// <summary>
        /// Copies the request fields into instance fields for later uploads, then sends a GET to
        /// rest_service with the parameters as headers. It copies directurl, cdnurl, ResultCode and
        /// ResultDescription from the JSON reply into the shared response field and returns that
        /// field. Exceptions are logged and stored in ResultDescription rather than thrown.
        /// </summary>
        private DownloadFileStreamToObjectResponse getDownloadActionCall(DownloadFileStreamToObjectRequest oDownloadFileStreamToObjectRequest, string action)
        {
            try
            {
                token = oDownloadFileStreamToObjectRequest.token;
                type = oDownloadFileStreamToObjectRequest.type;
                parentfolder_id = oDownloadFileStreamToObjectRequest.parentfolder_id;
                filename = oDownloadFileStreamToObjectRequest.filename;
                can_write = oDownloadFileStreamToObjectRequest.can_write;
                replace = "0";
                copy = "0";
                isclose = "true";
                file_id = oDownloadFileStreamToObjectRequest.file_id;
                rest_service = oDownloadFileStreamToObjectRequest.rest_service;
                log.Error("Download Service URL: " + oDownloadFileStreamToObjectRequest.rest_service);

                // This ServicePointManager setting applies to the whole process, so the later
                // WebClient downloads and uploads use it too.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3
                                       | SecurityProtocolType.Tls
                                       | SecurityProtocolType.Tls11
                                       | SecurityProtocolType.Tls12;

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(oDownloadFileStreamToObjectRequest.rest_service);
                request.Method = "GET";
                request.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
                // Only folderid and action are URL-encoded. The token, location and fileid values
                // go into the headers exactly as received.
                request.Headers.Add("token: " + token);
                request.Headers.Add("location: " + oDownloadFileStreamToObjectRequest.type);
                request.Headers.Add("fileid: " + oDownloadFileStreamToObjectRequest.file_id);
                request.Headers.Add("folderid: " + HttpUtility.UrlEncode(oDownloadFileStreamToObjectRequest.parentfolder_id));
                request.Headers.Add("action: " + HttpUtility.UrlEncode(action));
                request.Headers.Add("expire: " + 60);
                // can_write is compared as text. Any value other than "true" or "false" sends no
                // readonly header.
                if (can_write == "false")
                    request.Headers.Add("readonly: " + 1);
                if (can_write == "true")
                    request.Headers.Add("readonly: " + 0);

                string responseResult = string.Empty;
                // GetResponse throws a WebException for an error status, so a refused request ends
                // in the catch and its message becomes ResultDescription.
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    StreamReader readerComplete = new StreamReader(response.GetResponseStream());
                    responseResult = readerComplete.ReadToEnd();
                    if (responseResult != null)
                    {
                        JObject jObject = JObject.Parse(responseResult);

                        // Keys not present in the reply leave whatever values the shared response
                        // object already held.
                        foreach (KeyValuePair<string, JToken> item in jObject)
                        {
                            if (item.Key == "directurl")
                                oDownloadFileStreamToObjectResponse.directurl = Convert.ToString(item.Value);
                            if (item.Key == "cdnurl")
                                oDownloadFileStreamToObjectResponse.cdnurl = Convert.ToString(item.Value);
                            if (item.Key == "ResultCode")
                                oDownloadFileStreamToObjectResponse.ResultCode = Convert.ToString(item.Value);
                            if (item.Key == "ResultDescription")
                                oDownloadFileStreamToObjectResponse.ResultDescription = Convert.ToString(item.Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                oDownloadFileStreamToObjectResponse.ResultDescription = ex.Message;
            }
            return oDownloadFileStreamToObjectResponse;
        }

        /// <summary>
        /// Disposes the poll first so no further CheckNeedToBEUpload ticks arrive, resets the
        /// progress bar and logs the parameters. It then calls UploadFile, which only starts an
        /// asynchronous transfer, and returns isUpload; a synchronous exception shows a message
        /// over the form.
        /// </summary>
        private bool getUploadActionCall()
        {
            FileToBeUpload.Dispose();
            InvokeThread_pb.Value = 0;
            InvokeThread_pb.Show();
            ChildForm.Visible = true;
            log.Info("File :" + filename.ToString() + " Upload Started");
            log.Info("Started :-> Upload File Web API called to " + rest_service + " using below parameters :");
            log.Info("Token:" + (string.IsNullOrEmpty(token) ? "" : "****"));
            log.Info("file_id:" + file_id);
            log.Info("filename:" + filename);
            log.Info("folderid:" + parentfolder_id);
            log.Info("replace:" + 0);
            log.Info("location:" + type);
            log.Info("isclose:" + 0);
            log.Info("copy:" + isclose);

            try
            {
                UploadFile();
                return isUpload;
            }
            catch (Exception ex)
            {
                ParentForm.TopMost = true;
                MessageBox.Show(ex.Message, CommonMessages.OpenLocally);
                ParentForm.TopMost = false;
                log.Error(ex.Message);
            }
            finally
            {
                log.Info("Application clossed");
            }
            return isUpload;


        }

        /// <summary>
        /// Runs once a minute on the form's thread. At 0 minutes it shows "few seconds ago" and at
        /// 45 minutes "45 mins ago". At 125 minutes nDays = (125 - 5) / 60 = 2, so strDuration is
        /// "2:5" and the label ends "2:5mins ago".
        /// </summary>
        private void FileUploadedTime()
        {
            DateTime dTimeStart = fileUploadTime;
            DateTime dTimeEnd = DateTime.Now;
            TimeSpan oTimeSpan = dTimeEnd.Subtract(dTimeStart);
            int nMinutes = (int)oTimeSpan.TotalMinutes;
            int nDays = (nMinutes - (nMinutes % 60)) / 60;
            string strDuration = nDays +
                ":" + (nMinutes - (nDays * 60));
            if (nMinutes == 0)
            {
                InvokeThread_l2.Text = CommonMessages.FileUploaded + CommonMessages.fewsecondsago;
            }
            else
            {
                if (nDays > 0)
                    InvokeThread_l2.Text = CommonMessages.FileUploaded + strDuration + "mins ago";
                else
                    InvokeThread_l2.Text = CommonMessages.FileUploaded + nMinutes + " mins " + CommonMessages.ago;
            }
        }

        /// <summary>
        /// Because SynchronizingObject is the form, this runs on the form's thread. It leads to the
        /// same check as the poll.
        /// </summary>
        private void FileProcess_Exited(object sender, System.EventArgs e)
        {
            FileNeedToBeUpload();
        }

        /// <summary>
        /// Only a writable file ("true") is compared. Changed bytes bring the form forward, start
        /// the upload animation and upload. Unchanged bytes send the release request, and a
        /// non-writable file shows the read-only state with the info icon.
        /// </summary>
        private void FileNeedToBeUpload()
        {
            bool uploadFileStatus = false;
            try
            {
                    if (can_write == "true")
                    {
                        log.Info("can_write : Test -" + can_write);
                    // If another program still holds the file, ReadAllBytes throws, and the catch
                    // below shows the message.
                    fileAfter = File.ReadAllBytes(filePath);

                    // FilesCompare also returns false when it throws, for example on a null
                    // snapshot, so that case counts as a change and triggers an upload.
                    if (!FilesCompare(fileBefore, fileAfter))

                    {
                        InvokeThread_l2.Hide();
                        InvokeThread_pb.Show();

                        ParentForm.TopMost = true;
                        ParentForm.Visible = true;
                        ParentForm.WindowState = System.Windows.Forms.FormWindowState.Normal;
                        ParentForm.Activate();

                        ShowInFolderImageActive.ImageLocation = FileExtensionImagesPath + "opening.gif";

                        log.Info("File :" + filename.ToString() + " Modified");

                        InvokeThread_l2.Text = CommonMessages.FileIsUpdatingOnServer;
                        fileUploadTime = DateTime.Now;
                        // Advances the tray animation every 300 ms until
                        // UploadClient_WEBAPIUploadDataCompleted disposes this timer.
                        NotifyRefreshtimer = new System.Threading.Timer((eNotify) => { NotifyIconUpdate(); }, null, TimeSpan.Zero, TimeSpan.FromMilliseconds((300)));
                        uploadFileStatus = getUploadActionCall();
                    }
                    else
                        {
                            InvokeThread_l4.ForeColor = Color.FromArgb(136, 136, 136);
                        FileInfo fi = new FileInfo(filePath);
                        if (IsFileinUse(fi))
                        {
                            InvokeThread_l2.Text = CommonMessages.FileDownloadedSuccessfully;
                        }
                        ShowInFolderImageActive.ImageLocation = FileExtensionImagesPath + "opening.gif";
                        // Sends the request built by UploadClient_ReleaseLockFromFile instead of
                        // an upload.
                        UploadClient_ReleaseLockFromFile();
                    }
                    }
                    else
                    {
                        NotifyRefreshtimer = new System.Threading.Timer((eNotify) => { Notification_Info_Image(); }, null, TimeSpan.Zero, TimeSpan.FromMilliseconds((300)));
                        InvokeThread_l2.Text = CommonMessages.FileIsReadOnly;
                        uploadFileStatus = false;
                    }

                log.Info("File :" + filename.ToString() + " Clossed");
            }
            catch (Exception ex)
            {
                MessageBox.Show((ex.InnerException ?? ex).Message);
                log.Error(ex.Message);
            }
            finally
            {
                log.Info("Application Clossing");
            }
        }

        /// <summary>
        /// Returns true when HKEY_CLASSES_ROOT has a subkey with this name. A registry error shows
        /// UnableToLaunch, calls Application.Exit and returns false.
        /// </summary>
        private static bool ProtocolDeclaration(string protocolName)
        {
            try
            {
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(protocolName))
                   if (key != null)
                      return true;
                   else
                      return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(CommonMessages.UnableToLaunch, CommonMessages.OpenLocally);
                log.Error(ex.Message);
                Application.Exit();

                return false;
            }

        }

        /// <summary>
        /// Given an extension such as ".pdf", it returns false only when HKEY_CLASSES_ROOT has no
        /// key for it or the registry read throws. An existing key leads to true whether or not any
        /// of the five subkeys is found.
        /// </summary>
        private static bool FileProtocolDeclaration(string protocolName)
        {
            string shellExt = "ShellEx";
            string newFile = "ShellNew";
            string OpenWithProgids = "OpenWithProgids";
            string Shell = "shell";
            string OpenWithList = "OpenWithList";
            try
            {
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(protocolName))
                    if (key != null)
                    {
                        using (RegistryKey keyExist = key.OpenSubKey(shellExt))
                            if (keyExist != null)
                                return true;
                        using (RegistryKey keyExist = key.OpenSubKey(newFile))
                            if (keyExist != null)
                                return true;
                        using (RegistryKey keyExist = key.OpenSubKey(OpenWithProgids))
                            if (keyExist != null)
                                return true;
                        using (RegistryKey keyExist = key.OpenSubKey(Shell))
                            if (keyExist != null)
                                return true;
                        using (RegistryKey keyExist = key.OpenSubKey(OpenWithList))
                            if (keyExist != null)
                                return true;
                    }
                    else
                        return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(CommonMessages.UnableToLaunch, CommonMessages.OpenLocally);
                log.Error(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Equal only when both lengths match and every byte matches. Arrays of 10 and 11 bytes
        /// return false without looping, and a null array throws inside the try and also returns
        /// false.
        /// </summary>
        private static bool FilesCompare(byte[] b1, byte[] b2)
        {
            try
            {
                if (b1.Length == b2.Length)
                {
                    for (long i = 0; i < b1.Length; i++)
                    {
                        if (b1[i] != b2[i])
                        {
                            return false;
                        }
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Tries to open the file for read-write with no sharing and closes it straight away. A
        /// FileNotFoundException is an IOException, so a missing file also reports true; other
        /// exception types are not caught here.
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
                //The file is unavailable because it is:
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
        /// Updates the status text, the bar and the byte count. For 512 of 2048 bytes the
        /// percentage is 25, and the bar is set to 25.
        /// </summary>
        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                if (InvokeThread_l2.Text == "")
                {
                    InvokeThread_l2.Text = CommonMessages.Downloading;
                }
                double bytesIn = double.Parse(e.BytesReceived.ToString());
                double totalBytes = double.Parse(e.TotalBytesToReceive.ToString());
                double percentage = bytesIn / totalBytes * 100;
                // A server that sends no length gives a total of -1: the bar then stays as it is.
                if (totalBytes > 0)
                    InvokeThread_pb.Value = int.Parse(Math.Truncate(percentage).ToString());
                // Shows the bytes received so far, formatted by BytesToString, for example "1.5
                // KB".
                InvokeThread_l4.Text = BytesToString(bytesIn);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, CommonMessages.OpenLocally);
            }
        }

        /// <summary>
        /// On error it shows the message with the error icon and returns without opening. On
        /// success it sets the success icon and checks that the extension is registered; if not, it
        /// opens the temp folder instead. Otherwise it snapshots the bytes, opens the file on
        /// another thread and starts the 3-second poll. The finally hides the form in every case.
        /// </summary>
        private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                InvokeThread_l2.Show();
                InvokeThread_pb.Hide();
                ParentForm.TopMost = false;
                if (e.Error != null)
                {
                    // A failed download is not opened: the row says why, as when the portal refuses the file.
                    NotifyRefreshtimer = new System.Threading.Timer((eNotify) => { Notification_Error_Image(); }, null, TimeSpan.Zero, TimeSpan.FromMilliseconds((300)));
                    ShowInFolderImageActive.Visible = false;
                    InvokeThread_l2.ForeColor = System.Drawing.Color.OrangeRed;
                    InvokeThread_l2.Text = (e.Error.InnerException ?? e.Error).Message;
                    log.Error(InvokeThread_l2.Text);
                    return;
                }
                InvokeThread_l4.ForeColor = Color.FromArgb(39, 39, 39);
                ShowInFolderImageActive.ImageLocation = FileExtensionImagesPath + "open.png";
                InvokeThread_l2.Text = CommonMessages.FileDownloadedSuccessfully;
                // The animation timer is stopped first so that a later tick does not replace the
                // success icon just set.
                NotificationtimerIcon.Stop();
                Bitmap BitmapStrip = new Bitmap(SyncSuccess);
                SetAnimationClip(BitmapStrip);

                log.Info("Download File :" + filename.ToString() + "Completed");

                string extension = string.Empty;
                // Path.GetExtension returns "" for a name without a dot, and that value is still
                // passed to FileProtocolDeclaration.
                extension = System.IO.Path.GetExtension(filename);

                if (extension != " ")
                {
                    if (!FileProtocolDeclaration(extension))
                    {
                        string pathDotnetCoreExeFolder = tempFolderPath;
                        if (!Directory.Exists(pathDotnetCoreExeFolder))
                        {
                            Directory.CreateDirectory(pathDotnetCoreExeFolder);
                        }
                        if (File.Exists(filePath))
                        {
                            InvokeThread_l2.Text = CommonMessages.DefaultProgramNotFound;

                            // Opens the temp folder in the shell and returns, so neither the
                            // snapshot nor the poll is set up and no upload follows.
                            Process p = new Process();
                            p.StartInfo = Program.ShellOpen(pathDotnetCoreExeFolder);
                            p.Start();
                            return;
                        }
                    }
                }

                File_Open_Process = new Process();

                // The snapshot is taken before the viewer starts, so any edit the viewer saves
                // shows up in FilesCompare.
                fileBefore = File.ReadAllBytes(filePath);

                File_Open_Process.StartInfo = Program.ShellOpen(filePath);
                File_Open_Process.StartInfo.Verb = "Open";
                File_Open_Process.StartInfo.CreateNoWindow = false;

                File_Open_Process.EnableRaisingEvents = true;
                File_Open_Process.SynchronizingObject = ParentForm;
                File_Open_Process.Exited += new EventHandler(FileProcess_Exited);

                // Starting the viewer on its own thread means the completion handler does not wait
                // on Process.Start.
                Thread separate = new Thread(separateThreadStart);
                separate.Start();

                // The first callback comes at once and the rest every 3000 ms, each posted to the
                // form's thread. CheckNeedToBEUpload skips the first one, so the first real check
                // happens after about 3 seconds.
                FileToBeUpload = new System.Threading.Timer((eNotify) => { ParentForm.BeginInvoke((MethodInvoker)CheckNeedToBEUpload); }, null, TimeSpan.Zero, TimeSpan.FromMilliseconds((3000)));
            }
            catch (Exception ex)
            {
                MessageBox.Show((ex.InnerException ?? ex).Message, CommonMessages.OpenLocally);
            }
            finally
            {
                ParentForm.Visible = false;
            }

        }

        /// <summary>
        /// On tick 1 it does nothing. While the file stays locked it keeps waiting. On the first
        /// unlocked tick it sets desposeFileCheck and runs FileNeedToBeUpload; on the tick after
        /// that it shows NoChangeMade if the bytes match and disposes the poll. For example: skip
        /// at 0 s, locked at 3 s, check at 6 s, stop at 9 s.
        /// </summary>
        private void CheckNeedToBEUpload()
        {
            checkUpdate++;

            if (checkUpdate == 1)
            {

            }
            else if (desposeFileCheck)
            {
                if (FilesCompare(fileBefore, fileAfter))
                {
                    InvokeThread_l2.Text = CommonMessages.NoChangeMade;
                }
                FileToBeUpload.Dispose();
            }
            else
            {
                FileInfo fi = new FileInfo(filePath);
                if (!IsFileinUse(fi))
                {
                    desposeFileCheck = true;
                    FileNeedToBeUpload();
                }
            }
        }

        /// <summary>
        /// Public so that it can be the start routine of the Thread created in
        /// client_DownloadFileCompleted. It does nothing if the process has not been created.
        /// </summary>
        public void separateThreadStart()
        {
            if (File_Open_Process != null)
            {
                File_Open_Process.Start();
            }
        }

        private static string ProcessInput(string s)
        {
            return s;
        }

        /// <summary>
        /// Keeps only the last path segment of the name, joins it to the temp folder and normalises
        /// the result. It returns null if the result is not strictly inside that folder.
        /// "..\x\report.docx" becomes &lt;temp&gt;\report.docx. ".." resolves to the parent and "."
        /// to the folder itself, so both give null, as do names that make GetFullPath throw.
        /// </summary>
        private string GetLocalFilePath(string name)
        {
            try
            {
                if (string.IsNullOrEmpty(name))
                    return null;
                string baseDir = Path.GetFullPath(tempFolderPath);
                if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    baseDir += Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(Path.Combine(baseDir, Path.GetFileName(name)));
                if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) || fullPath.Length <= baseDir.Length)
                    return null;
                return fullPath;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Rebuilds the path from the request's file name and opens it with the shell only if the
        /// file is still there. A deleted copy makes the click do nothing.
        /// </summary>
        private void menuItem_Click(System.Object Sender, System.EventArgs e)
        {
            string localFilePath = GetLocalFilePath(oDownloadFileStreamToObjectRequest.filename);
            if (localFilePath != null && File.Exists(localFilePath))
            {

                try
                {

                    Process p = new Process();
                    p.StartInfo = Program.ShellOpen(localFilePath);
                    p.Start();

                }
                catch (Exception ex)
                {
                    ParentForm.TopMost = true;
                    MessageBox.Show((ex.InnerException ?? ex).Message, CommonMessages.OpenLocally);
                    ParentForm.TopMost = false;
                }


            }
        }
        /// <summary>
        /// Shows the top-left 22x20 area of the strip as a single static tray icon.
        /// </summary>
        private void SetAnimationClip(Bitmap bitmapStrip)
        {
            Rectangle cloneRect = new Rectangle(0, 0, 22, 20);

            Bitmap img = bitmapStrip.Clone(cloneRect, (bitmapStrip).PixelFormat);
            NotifyIcon.Icon = Icon.FromHandle(img.GetHicon());
        }
        /// <summary>
        /// Advances one frame per call. It is called every 300 ms from NotifyIconUpdate on a timer
        /// thread, and it wraps to frame 0 past the last index in the same way as m_timer_Tick.
        /// </summary>
        public void SetAnimationClip(Bitmap[] bitmap)
        {
            // Made once: each icon holds a handle of its own, and this runs on every tick of the animation.
            if (m_animationIcons == null)
            {
                m_animationIcons = new Icon[bitmap.Length];
                for (int i = 0; i < bitmap.Length; i++)
                {
                    m_animationIcons[i] = Icon.FromHandle(((Bitmap)(bitmap[i])).GetHicon());
                }
            }
            if (m_currIndex > (m_animationIcons.Length - 1))
            {
                //loop around to the start
                m_currIndex = 0;
                if (m_loopCount > 0)
                {
                    m_loopCount--;
                }
            }
            NotifyIcon.Icon = m_animationIcons[m_currIndex];
            m_currIndex++;
        }
        /// <summary>
        /// Stores the remaining loop count and the interval, then starts the Forms timer whose
        /// ticks run m_timer_Tick.
        /// </summary>
        private void StartAnimation(int interval, int loopCount)
        {
            m_loopCount = loopCount;
            NotificationtimerIcon.Interval = interval;
            NotificationtimerIcon.Start();
        }
        /// <summary>
        /// Shows the current frame and moves the index on. Past the last frame it wraps to 0 and
        /// counts m_loopCount down while it is above zero.
        /// </summary>
        private void m_timer_Tick(object sender, EventArgs e)
        {
            if (m_currIndex > (m_animationIcons.Length - 1))
            {
                //loop around to the first index in the animation
                m_currIndex = 0;
                if (m_loopCount > 0)
                {
                    m_loopCount--; //when it gets to zero, animation will stop continuously running
                }
            }
            NotifyIcon.Icon = m_animationIcons[m_currIndex];
            m_currIndex++;
        }

        /// <summary>
        /// Sets the error icon, then stops and disposes the Forms animation timer so no tick
        /// replaces it. It disposes its own 300 ms timer so the icon is set once.
        /// </summary>
        private void Notification_Error_Image()
        {
            Bitmap BitmapStrip = new Bitmap(errorImage);
            Rectangle cloneRect = new Rectangle(0, 0, 22, 20);
            Bitmap cloneBitmap = BitmapStrip.Clone(cloneRect, (BitmapStrip).PixelFormat);
            NotifyIcon.Icon = Icon.FromHandle(cloneBitmap.GetHicon());
            NotificationtimerIcon.Stop();
            NotificationtimerIcon.Dispose();
            // The timer's first call can come before its constructor has returned into the field.
            if (NotifyRefreshtimer != null)
                NotifyRefreshtimer.Dispose();
        }
        /// <summary>
        /// Same sequence as Notification_Error_Image, using the info image.
        /// </summary>
        private void Notification_Info_Image()
        {
            Bitmap BitmapStrip = new Bitmap(infoImage);
            Rectangle cloneRect = new Rectangle(0, 0, 22, 20);
            Bitmap cloneBitmap = BitmapStrip.Clone(cloneRect, (BitmapStrip).PixelFormat);
            NotifyIcon.Icon = Icon.FromHandle(cloneBitmap.GetHicon());
            NotificationtimerIcon.Stop();
            NotificationtimerIcon.Dispose();
            // The timer's first call can come before its constructor has returned into the field.
            if (NotifyRefreshtimer != null)
                NotifyRefreshtimer.Dispose();
        }
        /// <summary>
        /// Timer callback for the upload animation. Each call shows the next frame of bmps.
        /// </summary>
        private void NotifyIconUpdate()
        {
            SetAnimationClip(bmps);
        }

        /// <summary>
        /// Picks the unit from the base-1024 logarithm and rounds to two decimals. 1536 gives a log
        /// of about 1.058, so place is 1 and the result is "1.5 KB". Zero returns "0B" with no
        /// space, and a negative count keeps its sign.
        /// </summary>
        private string BytesToString(double byteCount)
        {
            string size = string.Empty;
            string[] suffix = { "B", "KB", "MB", "GB", "TB", "PB", "EB" }; //Longs run out around EB
            if (byteCount == 0)
                return "0" + suffix[0];
            double bytes = Math.Abs(byteCount);
            int place = Convert.ToInt32(Math.Floor(Math.Log(bytes, 1024)));
            double value = Math.Round(bytes / Math.Pow(1024, place), 2);
            size = (Math.Sign(byteCount) * value).ToString() + " " + suffix[place];

            return size;
        }

        /// <summary>
        /// A file whose can_write is "false" is not sent and only shows the read-only state. For
        /// type "cloud" the bytes are sent with PUT to cdnurl, and UploadClient_UploadDataCompleted
        /// then commits. Any other type sends the bytes with POST straight to rest_service, with
        /// headers, to UploadClient_WEBAPIUploadDataCompleted.
        /// </summary>
        public void UploadFile()
        {
            try
            {
                bool webapi = false;
                if (can_write == "false")
                {
                    NotifyRefreshtimer = new System.Threading.Timer((eNotify) => { Notification_Info_Image(); }, null, TimeSpan.Zero, TimeSpan.FromMilliseconds((300)));
                    InvokeThread_l2.Text = CommonMessages.UnableToUpload + CommonMessages.FileIsReadOnly;
                    InvokeThread_l2.ForeColor = System.Drawing.Color.YellowGreen;
                    isUpload = false;
                    return;
                }


                if (oDownloadFileStreamToObjectRequest.type == "cloud")
                {
                    webapi = true;
                }

                InvokeThread_l4.ForeColor = Color.FromArgb(136, 136, 136);
                InvokeThread_l2.Text = CommonMessages.FileIsUpdatingOnServer;
                InvokeThread_pb.Value = 0;


                if (webapi)
                {
                    try
                    {
                        byte[] fileBytes = File.ReadAllBytes(filePath);
                        WebClient client = new WebClient();
                        client.Headers.ToByteArray();
                        client.Credentials = CredentialCache.DefaultCredentials;
                        client.UploadProgressChanged += UploadClient_UploadProgressChanged;
                        client.UploadDataCompleted += UploadClient_UploadDataCompleted;
                        // cdnurl comes from the download response stored in the shared field, so
                        // it is the URL the service returned when the file was fetched.
                        client.UploadDataAsync(new Uri(oDownloadFileStreamToObjectResponse.cdnurl), "PUT", fileBytes);
                    }
                    catch
                    {

                        // A synchronous failure, such as an unreadable file or a bad URL, keeps
                        // the local copy available from the row and shows the error icon.
                        InvokeThread_l4.ForeColor = Color.FromArgb(136, 136, 136);
                        InvokeThread_pb.Visible = false;
                        InvokeThread_l4.Visible = true;
                        ShowInFolderImageActive.Visible = false;
                        InvokeThread_l2.Show();
                        ParentForm.Visible = false;
                        keepLocalCopy();
                        Bitmap BitmapStrip = new Bitmap(errorImage);
                        SetAnimationClip(BitmapStrip);
                        InvokeThread_l2.Text = CommonMessages.UnableToUpload;
                        return;
                    }
                }
                else
                {
                    byte[] fileBytes = File.ReadAllBytes(filePath);
                    WebClient client = new WebClient();
                    client.Headers.ToByteArray();
                    client.Headers.Add("token: " + token);
                    client.Headers.Add("location: " + type);
                    client.Headers.Add("fileid: " + HttpUtility.UrlEncode(file_id));
                    client.Headers.Add("folderid: " + HttpUtility.UrlEncode(parentfolder_id));
                    client.Headers.Add("filename: " + HttpUtility.UrlEncode(filename));
                    // A direct upload sends replace true, copy false and isclose true. The commit
                    // after a CDN upload sends isclose false, and the release request sends
                    // isclose 0.
                    client.Headers.Add("replace: " + true.ToString());
                    client.Headers.Add("copy: " + false.ToString());
                    client.Headers.Add("isclose: " + true.ToString());
                    client.Headers.Add("filesize: " + fileAfter.Length);
                    client.Credentials = CredentialCache.DefaultCredentials;


                    log.Info("rest_service:Test-" + rest_service);
                    log.Info("token:Test-" + (string.IsNullOrEmpty(token) ? "" : "****"));
                    log.Info("location:Test-" + type);
                    log.Info("fileid:Test-" + HttpUtility.UrlEncode(file_id));
                    log.Info("folderid:Test-" + HttpUtility.UrlEncode(parentfolder_id));
                    log.Info("filename:Test-" + HttpUtility.UrlEncode(filename));
                    log.Info("replace:Test-" + true.ToString());
                    log.Info("copy:Test-" + false.ToString());
                    log.Info("isclose:Test-" + true.ToString());
                    log.Info("filesize:Test-" + fileAfter.Length);

                    client.UploadProgressChanged += UploadClient_UploadProgressChanged;
                    client.UploadDataCompleted += UploadClient_WEBAPIUploadDataCompleted;
                    client.UploadDataAsync(new Uri(rest_service), "POST", fileBytes);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

            }
        }
        /// <summary>
        /// When the CDN PUT succeeds, this POSTs an empty body with the file's headers to
        /// rest_service. The service's reply is handled by UploadClient_WEBAPIUploadDataCompleted,
        /// the same handler a direct upload uses.
        /// </summary>
        private void UploadClient_UploadDataCompleted(object sender, UploadDataCompletedEventArgs e)
        {
            try
            {
                if (e.Error != null)
                {
                    // The CDN did not take the file: nothing is committed, the failure shows as the portal's does.
                    UploadClient_WEBAPIUploadDataCompleted(sender, e);
                    return;
                }
                string uploadData = "";
                byte[] data = System.Text.Encoding.UTF8.GetBytes(uploadData);

                WebClient client_WEBAPIUploadDataCompleted = new WebClient();
                client_WEBAPIUploadDataCompleted.Headers.ToByteArray();
                client_WEBAPIUploadDataCompleted.Headers.Add("token: " + token);
                client_WEBAPIUploadDataCompleted.Headers.Add("location: " + type);
                client_WEBAPIUploadDataCompleted.Headers.Add("fileid: " + HttpUtility.UrlEncode(file_id));
                client_WEBAPIUploadDataCompleted.Headers.Add("folderid: " + HttpUtility.UrlEncode(parentfolder_id));
                client_WEBAPIUploadDataCompleted.Headers.Add("filename: " + HttpUtility.UrlEncode(filename));
                client_WEBAPIUploadDataCompleted.Headers.Add("replace: " + true.ToString());
                client_WEBAPIUploadDataCompleted.Headers.Add("copy: " + false.ToString());
                client_WEBAPIUploadDataCompleted.Headers.Add("isclose: " + false.ToString());
                client_WEBAPIUploadDataCompleted.Headers.Add("filesize: " + fileAfter.Length);
                client_WEBAPIUploadDataCompleted.Credentials = CredentialCache.DefaultCredentials;

                client_WEBAPIUploadDataCompleted.UploadDataCompleted += UploadClient_WEBAPIUploadDataCompleted;
                client_WEBAPIUploadDataCompleted.UploadDataAsync(new Uri(rest_service), "POST", data);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                keepLocalCopy();
                Bitmap BitmapStrip = new Bitmap(errorImage);
                SetAnimationClip(BitmapStrip);
                InvokeThread_l2.Text = CommonMessages.UnableToUpload;
            }
        }

        /// <summary>
        /// Stops the upload animation, then treats a transport error as a failed upload and keeps
        /// the local copy. Otherwise it reads ResultCode from the JSON reply. On "1" it sets the
        /// success icon and label, starts the minute timer and deletes the local copy; any other
        /// code shows UnableToUpload. Both outcomes then hide the progress parts of the row.
        /// </summary>
        private void UploadClient_WEBAPIUploadDataCompleted(object sender, UploadDataCompletedEventArgs e)
        {
            string responseCode = string.Empty;
            string responseDescription = string.Empty;
            NotifyRefreshtimer.Dispose();

            if (e.Error != null)
            {
                keepLocalCopy();
                Bitmap BitmapStrip = new Bitmap(errorImage);
                SetAnimationClip(BitmapStrip);
                InvokeThread_l2.Text = CommonMessages.UnableToUpload;
            }
            else
            {

                // e.Result is read only on this branch, because reading it after a failed request
                // throws.
                string result = Encoding.UTF8.GetString(e.Result, 0, e.Result.Length);
                if (result != null)
                {
                    JObject jObject = JObject.Parse(result);

                    foreach (KeyValuePair<string, JToken> item in jObject)
                    {
                        if (item.Key == "ResultCode")
                        {
                            responseCode = Convert.ToString(item.Value);
                        }
                        if (item.Key == "ResultDescription")
                        {
                            responseDescription = Convert.ToString(item.Value);
                        }
                    }

                    if (responseCode == "1")
                    {
                        Bitmap BitmapStrip = new Bitmap(SyncSuccess);
                        SetAnimationClip(BitmapStrip);
                        try
                        {
                            InvokeThread_l4.ForeColor = Color.FromArgb(39, 39, 39);
                            InvokeThread_l2.Text = CommonMessages.FileUploaded + CommonMessages.fewsecondsago;
                            isUpload = true;
                            fileUploadTime = DateTime.Now;
                            // The first callback comes at once, so the label is refreshed
                            // immediately and then every minute while the instance lives.
                            timer = new System.Threading.Timer((evn) => { ParentForm.BeginInvoke((MethodInvoker)FileUploadedTime); }, null, TimeSpan.Zero, TimeSpan.FromMinutes(1));

                            if (File.Exists(filePath))
                            {
                                if (isUpload)
                                {
                                    // Close releases this object's handle to the viewer process
                                    // without ending that process. The uploaded local copy is then
                                    // deleted.
                                    File_Open_Process.Close();
                                    File.Delete(filePath);
                                }
                                else
                                {
                                    keepLocalCopy();
                                }
                            }
                            log.Info("Application Clossed");
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show((ex.InnerException ?? ex).Message, CommonMessages.OpenLocally);
                            Application.Exit();

                        }
                    }
                    else
                    {
                        InvokeThread_l2.Text = CommonMessages.UnableToUpload;
                        isUpload = false;
                    }

                }
                else
                {
                    InvokeThread_l2.Text = CommonMessages.UnableToUpload;
                    isUpload = false;

                }
                // Runs after both a successful and a refused reply, but not after a transport
                // error, which returns through the first branch.
                InvokeThread_l4.ForeColor = Color.FromArgb(136, 136, 136);
                InvokeThread_pb.Visible = false;
                InvokeThread_l4.Visible = true;
                ShowInFolderImageActive.Visible = false;
                InvokeThread_l2.Show();
                ParentForm.Visible = false;
                log.Info(filename + " Upload Response: " + responseDescription);
            }
        }
        /// <summary>
        /// Updates the status text, the bar and the byte count. For 300 of 1200 bytes the
        /// percentage is 25.
        /// </summary>
        private void UploadClient_UploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
        {
            try
            {
                if (InvokeThread_l2.Text != CommonMessages.FileIsUpdatingOnServer)
                {
                    InvokeThread_l2.Text = CommonMessages.FileIsUpdatingOnServer;
                }
                double bytesIn = double.Parse(e.BytesSent.ToString());
                // Mono reports the total to send as -1; the file being uploaded is that total.
                double totalBytes = e.TotalBytesToSend > 0 ? e.TotalBytesToSend : fileAfter.Length;
                double percentage = bytesIn / totalBytes * 100;
                InvokeThread_pb.Value = int.Parse(Math.Truncate(percentage).ToString());
                InvokeThread_l4.Text = BytesToString(bytesIn);

            }
            catch (Exception ex)
            {
                ParentForm.TopMost = true;
                MessageBox.Show((ex.InnerException ?? ex).Message, CommonMessages.OpenLocally);
                ParentForm.TopMost = false;
            }
        }

        /// <summary>
        /// Sent when the file was not changed. For "cloud" the body is empty; otherwise it is the
        /// file's bytes. The headers match an upload except isclose 0. No completion handler is
        /// attached, so the reply is not read.
        /// </summary>
        private void UploadClient_ReleaseLockFromFile()
        {
            try
            {           
                byte[] data;
                if (type == "cloud")
                {
                    string uploadData = "";
                    data = System.Text.Encoding.UTF8.GetBytes(uploadData);
                }
                else
                    data = File.ReadAllBytes(filePath);

                WebClient clientForIsClose = new WebClient();
                clientForIsClose.Headers.ToByteArray();
                clientForIsClose.Headers.Add("token: " + token);
                clientForIsClose.Headers.Add("location: " + type);
                clientForIsClose.Headers.Add("fileid: " + HttpUtility.UrlEncode(file_id));
                clientForIsClose.Headers.Add("folderid: " + HttpUtility.UrlEncode(parentfolder_id));
                clientForIsClose.Headers.Add("filename: " + HttpUtility.UrlEncode(filename));
                clientForIsClose.Headers.Add("replace: " + true.ToString());
                clientForIsClose.Headers.Add("copy: " + false.ToString());
                clientForIsClose.Headers.Add("isclose: " + 0);
                clientForIsClose.Headers.Add("filesize: " + fileAfter.Length);
                clientForIsClose.Credentials = CredentialCache.DefaultCredentials;
                log.Info(" service uri: " + rest_service);

                clientForIsClose.UploadDataAsync(new Uri(rest_service), "POST", data);
            }
            catch (Exception ex)
            {
                MessageBox.Show((ex.InnerException ?? ex).Message, CommonMessages.OpenLocally);
                log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Keeps the downloaded copy reachable from the row. It sets the open image, attaches a
        /// one-item context menu that opens the file and resizes the picture box to 30x30. Each
        /// call builds a new menu and replaces the row's menu with it.
        /// </summary>
        private void keepLocalCopy()
        {
            ShowInFolderImageActive.ImageLocation = FileExtensionImagesPath + "open.png";
            OpenFilecontextMenu = new ContextMenu();
            OpenFilemenuItem = new MenuItem();
            OpenFilecontextMenu.MenuItems.AddRange(
                        new MenuItem[] { OpenFilemenuItem });
            OpenFilemenuItem.Index = 0;
            OpenFilemenuItem.Text = CommonMessages.openfile;
            OpenFilemenuItem.Click += new System.EventHandler(menuItem_Click);
            ChildForm.ContextMenu = OpenFilecontextMenu;
            ShowInFolderImageActive.Size = new System.Drawing.Size(30, 30);
            // Registered once: the constructor has already added it.
            ShowInFolderImageActive.Click -= new System.EventHandler(menuItem_Click);
            ShowInFolderImageActive.Click += new System.EventHandler(menuItem_Click);
        }
    }
}
