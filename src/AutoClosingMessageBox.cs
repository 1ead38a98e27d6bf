using System.Drawing;
using System.Windows.Forms;

namespace Open_Locally
{
    /// <summary>
    /// A message box that closes itself when its time is up. It is a small form of its own, so it
    /// needs no calls into the platform's window functions.
    /// </summary>
    public class AutoClosingMessageBox
    {
        public static void Show(string text, string caption, int milliseconds)
        {
            using (Form box = new Form())
            using (Timer closeTimer = new Timer())
            {
                box.Text = caption;
                box.FormBorderStyle = FormBorderStyle.FixedDialog;
                box.StartPosition = FormStartPosition.CenterScreen;
                box.MinimizeBox = false;
                box.MaximizeBox = false;
                box.ShowInTaskbar = false;
                box.TopMost = true;
                box.ClientSize = new Size(380, 100);

                Label message = new Label();
                message.Text = text;
                message.Location = new Point(12, 12);
                message.Size = new Size(356, 44);
                box.Controls.Add(message);

                Button ok = new Button();
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.Location = new Point(293, 66);
                box.Controls.Add(ok);
                box.AcceptButton = ok;

                closeTimer.Interval = milliseconds;
                closeTimer.Tick += (sender, e) => box.Close();
                box.Shown += (sender, e) => closeTimer.Start();
                box.ShowDialog();
            }
        }
    }
}
