/*
 * Runs a tray screenshot tool that freezes the whole desktop, lets the user drag out a region,
 * saves it to a file and uploads it. Load registers the hotkey, measures the union of all screens
 * and sizes the form to it. The form then minimizes to the tray and opens the settings window. The
 * hotkey (WndProc to FormHelper to OnHotKey) or a left click on the tray icon calls CaptureScreen,
 * which shows the frozen image borderless over every screen. The three mouse handlers share
 * isSelecting, startPoint and endPoint in screen coordinates; MouseUp saves the region and starts
 * uploadWorker, whose DoWork sets uploadSucceeded for the completion handler to read.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.ComponentModel;

namespace App {
    public class CaptureForm : Form {

        /// <summary>
        /// The hotkey is Ctrl+Shift+Z. HotKey reads form.Handle, so the window handle is created
        /// here, before Load.
        /// </summary>
        public CaptureForm() { InitializeComponent(); hotKey = new HotKey(Win32Constants.ModControl | Win32Constants.ModShift, Keys.Z, this); }

        private void exitMenuItem_Click(object sender, EventArgs e) => Close();

        protected override void WndProc(ref Message message)
        {
            // Hotkey messages trigger a capture first, but every message still goes on to
            // base.WndProc.
            FormHelper.ProcessMessage(this, ref message);
            base.WndProc(ref message);
        }
        private void OnHotKey() => CaptureScreen();

        private void CaptureForm_Load(object sender, EventArgs e)
        {
            try {
                // A false return (hotkey already taken) is ignored like an exception, leaving the
                // tray icon click as the only way to start a capture.
                hotKey.Register();
            } catch {
            }
            // screenBounds starts as Rectangle.Empty at (0,0), so the union always includes the
            // origin. A screen left of or above it gives the union a negative X or Y.
            Screen[] screens = Screen.AllScreens;
            for (int i = 0; i < screens.Length; ++i) {
                // Example: screens (0,0,1920,1080) and (-1280,0,1280,1024) give the union
                // (-1280,0,3200,1080).
                screenBounds = Rectangle.Union(screenBounds, screens[i].Bounds);
            }
            // Only the size is set here; CaptureScreen moves the form to screenBounds.Location
            // when it shows it.
            this.Height = screenBounds.Height; this.Width = screenBounds.Width;
            pictureBox.Height = screenBounds.Height; pictureBox.Width = screenBounds.Width;
            // Minimizing raises Resize, which hides the form and leaves only the tray icon.
            WindowState = FormWindowState.Minimized;
            // The flag keeps a second settings window from opening; settingsMenuItem_Click checks
            // the same flag.
            if (!settingsOpen) {
                SettingsForm settingsForm = new SettingsForm(); settingsForm.OwnerForm = this; settingsOpen = true;
                settingsForm.Show();
            }
        }

        private void CaptureForm_Resize(object sender, EventArgs e)
        {
            if (FormWindowState.Minimized == WindowState) {
                notifyIcon.Visible = true;
                this.Hide();
            }
        }

        /// <summary>
        /// The picture box shows the bitmap copied here, and the form is then shown at the top-left
        /// corner of all screens, so the selection is made on the frozen image.
        /// </summary>
        public void CaptureScreen()
        {
            // The source offset is screenBounds.X and Y, so bitmap pixel (0,0) is the top-left of
            // the union, e.g. screen point (-1280,0) in the example above.
            Bitmap screenBitmap = new Bitmap(screenBounds.Width, screenBounds.Height);
            Graphics graphics = Graphics.FromImage(screenBitmap);
            graphics.CopyFromScreen(screenBounds.X, screenBounds.Y, 0, 0, screenBitmap.Size);
            graphics.Dispose();
            SendKeys.SendWait((string)f.dq());
            // The previous capture's bitmap is released before being replaced, so repeated
            // captures don't pile up images.
            pictureBox.Image?.Dispose();
            pictureBox.Image = screenBitmap;
            // Where startup never activated the form (Mono), the first activation comes with this
            // Show, and CaptureForm_Activated would hide the overlay again.
            firstActivation = false;
            base.Show();
            WindowState = FormWindowState.Normal;
            // Placing the form at the union's corner lines every picture pixel up with the same
            // screen point, which is why the mouse handlers can use Cursor.Position directly.
            Location = screenBounds.Location;
        }

        private void pictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left) {
                isSelecting = true;
                // Cursor.Position is in screen coordinates, unlike e.Location, which is relative
                // to the picture box.
                startPoint = Cursor.Position; endPoint = startPoint;
                DrawSelectionFrame();
            } else {
                // An empty selection, so that the MouseUp that follows saves nothing.
                isSelecting = false; endPoint = startPoint;
                // Any other button cancels: minimizing hides the overlay.
                WindowState = FormWindowState.Minimized;
            }
        }

        private void pictureBox_MouseUp(object sender, MouseEventArgs e)
        {
            if (isSelecting) {
                isSelecting = false;
                // DrawReversibleFrame inverts pixels, so drawing the same rectangle a second time
                // erases it.
                DrawSelectionFrame();
            }
            Rectangle selection = Rectangle.Empty;
            // Normalizes a drag up or left by swapping the fields themselves: start (500,300) and
            // end (200,100) become start (200,100) and end (500,300), giving width 300 and height
            // 200.
            if (endPoint.X - startPoint.X < 0) { int temp = endPoint.X; endPoint.X = startPoint.X; startPoint.X = temp; }
            if (endPoint.Y - startPoint.Y < 0) { int temp = endPoint.Y; endPoint.Y = startPoint.Y; startPoint.Y = temp; }
            selection.X = startPoint.X; selection.Y = startPoint.Y;
            selection.Width = endPoint.X - startPoint.X; selection.Height = endPoint.Y - startPoint.Y;
            // A click without a drag or a cancelled selection gives a zero side, and nothing is
            // saved.
            if (selection.Width != 0 && selection.Height != 0) {
                Bitmap bitmap = new Bitmap(selection.Width, selection.Height, PixelFormat.Format32bppArgb);
                Graphics graphics = Graphics.FromImage(bitmap);
                // The screen still shows the frozen overlay here, so the copy takes pixels from
                // the captured image. Minimizing only after this line keeps it that way.
                graphics.CopyFromScreen(selection.X, selection.Y, 0, 0, selection.Size);
                graphics.Dispose();
                WindowState = FormWindowState.Minimized;
                SaveScreenshot(bitmap);
                // SaveScreenshot has already written the file, so the bitmap can be released here.
                bitmap.Dispose();
            }
        }

        private void pictureBox_MouseMove(object sender, MouseEventArgs e)
        {
            if (isSelecting) {
                // Erase the old frame, move the end point, then draw the new frame.
                DrawSelectionFrame();
                endPoint = Cursor.Position;
                DrawSelectionFrame();
            }
        }

        /// <summary>
        /// Width or height is negative while dragging up or left; the frame is drawn in screen
        /// coordinates.
        /// </summary>
        private void DrawSelectionFrame() =>
            ControlPaint.DrawReversibleFrame(new Rectangle(startPoint.X, startPoint.Y, endPoint.X - startPoint.X, endPoint.Y - startPoint.Y), Color.Cyan, FrameStyle.Dashed);

        private void notifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left) {
                CaptureScreen();
            }
        }

        public void SaveScreenshot(Bitmap bitmap)
        {
            try {
                string chars = (string)f.dm();
                Random random = new Random();
                // The name is two random characters, a fixed part and the UTC tick count. It is a
                // relative path, so the file lands in the current directory. The upload worker and
                // its completion handler get their own copy, which a later capture leaves as it is.
                fileName = chars[random.Next(chars.Length)].ToString() + chars[random.Next(chars.Length)].ToString() + (string)f.dn() + DateTime.UtcNow.Ticks.ToString() + (string)f.dp();
                Graphics graphics = Graphics.FromImage(bitmap);
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.Dispose();
                bitmap.Save(fileName, bitmap.RawFormat);
                // If an earlier upload is still running, RunWorkerAsync throws. The catch below
                // then shows that message, and the saved file stays on disk.
                uploadWorker.RunWorkerAsync(fileName);
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, (string)f.dl(), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            // Runs on both success and failure, so the overlay is hidden either way.
            WindowState = FormWindowState.Minimized;
        }

        private void CaptureForm_Activated(object sender, EventArgs e)
        {
            // Hides the form on the activation that comes with startup; CaptureScreen clears the
            // flag so later activations keep the overlay.
            if (firstActivation) {
                this.Hide();
                firstActivation = false;
            }
        }

        private void uploadWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // e.Result is set before the upload so the completion handler gets the name even when
            // the upload fails.
            string fileName = (string)e.Argument; e.Result = fileName;
            string server = PrtScr.Properties.Settings.Default.server, login = PrtScr.Properties.Settings.Default.login, password = PrtScr.Properties.Settings.Default.pass;
            try {
                WebClient client = new WebClient();
                client.Credentials = new NetworkCredential(login, password);
                // An empty proxy makes the request go direct, ignoring any system proxy.
                client.Proxy = GlobalProxySelection.GetEmptyWebProxy();
                // The relative local file name is reused as the remote name after the server part.
                client.UploadFile((string)f.dj() + server + (string)f.dg() + fileName, fileName);
                // The local file is deleted only after a successful upload; on failure it remains
                // in the current directory.
                File.Delete(fileName);
                // This field is written on the worker thread and read by the completion handler on
                // the UI thread.
                uploadSucceeded = true;
            } catch (Exception) {
                uploadSucceeded = false;
                MessageBox.Show((string)f.dk(), (string)f.dl(), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Copies the public link only when DoWork succeeded. The link is built from the link
        /// setting and the file name that DoWork uploaded.
        /// </summary>
        private void uploadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try {
                string link = PrtScr.Properties.Settings.Default.ssilka, fileName = (string)e.Result;
                // e.Result is passed on even on failure, so this flag is the only thing that tells
                // success apart.
                if (uploadSucceeded) {
                    // RunWorkerCompleted is raised on the UI thread, which the clipboard needs
                    // since Main is marked STAThread.
                    Clipboard.SetText((string)f.df() + link + (string)f.dg() + fileName);
                    notifyIcon.ShowBalloonTip(1111, (string)f.dh(), (string)f.di(), ToolTipIcon.Info);
                }
            } catch (Exception) { }
        }

        private void settingsMenuItem_Click(object sender, EventArgs e)
        {
            if (!settingsOpen) {
                SettingsForm settingsForm = new SettingsForm(); settingsForm.OwnerForm = this; settingsOpen = true;
                settingsForm.Show();
            }
        }

        private void CaptureForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try {
                // Releases the global hotkey; failures are ignored so closing always proceeds.
                hotKey.Unregister();
            } catch { }
        }

        protected override void Dispose(bool disposing)
        {
            FormHelper.Dispose(this, disposing);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the tray icon with its two-item menu, the picture box and the upload worker, and
        /// wires every handler. The fixed sizes set here are replaced in Load. Resources load
        /// through HashedComponentResourceManager, so file names go through its hash.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new HashedComponentResourceManager(typeof(CaptureForm));
            notifyIcon = new NotifyIcon(components);
            contextMenu = new ContextMenuStrip(components);
            settingsMenuItem = new ToolStripMenuItem();
            exitMenuItem = new ToolStripMenuItem();
            pictureBox = new PictureBox();
            uploadWorker = new System.ComponentModel.BackgroundWorker();
            contextMenu.SuspendLayout();
            ((ISupportInitialize)pictureBox).BeginInit();
            this.SuspendLayout();
            notifyIcon.ContextMenuStrip = contextMenu;
            notifyIcon.Icon = (Icon)resources.GetObject((string)f.cv());
            notifyIcon.Text = (string)f.cw();
            notifyIcon.Visible = true;
            notifyIcon.MouseClick += new MouseEventHandler(notifyIcon_MouseClick);
            contextMenu.Items.AddRange(new ToolStripItem[]
            {
                settingsMenuItem,
                exitMenuItem
            });
            contextMenu.Name = (string)f.cx();
            contextMenu.Size = new Size(135, 48);
            settingsMenuItem.Name = (string)f.cy();
            settingsMenuItem.Size = new Size(134, 22);
            settingsMenuItem.Text = (string)f.cz();
            settingsMenuItem.Click += new EventHandler(settingsMenuItem_Click);
            exitMenuItem.Name = (string)f.da();
            exitMenuItem.Size = new Size(134, 22);
            exitMenuItem.Text = (string)f.db();
            exitMenuItem.Click += new EventHandler(exitMenuItem_Click);
            pictureBox.Cursor = Cursors.Cross;
            pictureBox.Location = new Point(0, 0);
            pictureBox.Name = (string)f.dc();
            pictureBox.Size = new Size(500, 318);
            pictureBox.TabIndex = 1;
            pictureBox.TabStop = false;
            pictureBox.MouseDown += new MouseEventHandler(pictureBox_MouseDown);
            pictureBox.MouseMove += new MouseEventHandler(pictureBox_MouseMove);
            pictureBox.MouseUp += new MouseEventHandler(pictureBox_MouseUp);
            uploadWorker.DoWork += new DoWorkEventHandler(uploadWorker_DoWork);
            uploadWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(uploadWorker_RunWorkerCompleted);
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(974, 412);
            this.Controls.Add(pictureBox);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Icon = (Icon)resources.GetObject((string)f.dd());
            this.Name = (string)f.de();
            this.Text = (string)f.de();
            this.Activated += new EventHandler(CaptureForm_Activated);
            this.FormClosing += new FormClosingEventHandler(CaptureForm_FormClosing);
            this.Load += new System.EventHandler(CaptureForm_Load);
            this.Resize += new System.EventHandler(CaptureForm_Resize);
            contextMenu.ResumeLayout(false);
            ((ISupportInitialize)pictureBox).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Set once in Load; CaptureScreen and the picture box sizing rely on it.
        /// </summary>
        private Rectangle screenBounds = Rectangle.Empty;
        private HotKey hotKey; private bool firstActivation = true;
        /// <summary>
        /// Screen coordinates of the drag's start and current end; MouseUp may swap them.
        /// </summary>
        private bool isSelecting = false; private Point startPoint, endPoint;
        private string fileName = string.Empty; private bool uploadSucceeded = false;
        /// <summary>
        /// Public so that code outside this form can read or reset it.
        /// </summary>
        public bool settingsOpen = false;
        private NotifyIcon notifyIcon; private ContextMenuStrip contextMenu;
        private ToolStripMenuItem exitMenuItem; private PictureBox pictureBox;
        private System.ComponentModel.BackgroundWorker uploadWorker; private ToolStripMenuItem settingsMenuItem;
        private IContainer components = null;

        /// <summary>
        /// Nested so it can reach the form's private OnHotKey and components.
        /// </summary>
        internal class FormHelper {

            static internal void ProcessMessage(CaptureForm form, ref Message message)
            {
                if (message.Msg == Win32Constants.WmHotKey) form.OnHotKey();
            }

            static internal void Dispose(CaptureForm form, bool disposing)
            {
                // Only managed disposal (disposing true) releases the tray icon, menu and worker
                // held by components.
                if (disposing && form.components != null) {
                    form.components.Dispose();
                }
            }
        }
    }
}
