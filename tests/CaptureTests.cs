/*
 * Drives the capture overlay of a running program through its tray-click, hot-key and picture-box
 * mouse handlers. It then checks the overlay image, the file uploaded to the FTP folder, the local
 * file, the clipboard and the tray balloon. Each test builds a RunningProgram, which runs
 * Program.Main on a shared STA thread, and every UI read goes through OnUi so it runs on that
 * thread. SetUp writes the FTP server, user, password and link into the live settings before each
 * test, and a test that needs other values overwrites them after that.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using NUnit.Framework;

namespace PrtScr.Tests {
    /// <summary>
    /// A capture over a red window at (100,100), 200x150, on the black desktop of the test display.
    /// </summary>
    [TestFixture]
    public class CaptureTests {
        /// <summary>
        /// The tests treat this folder as the FTP server's upload folder and read each uploaded
        /// capture back from Path.Combine(FtpDir, name).
        /// </summary>
        static readonly string FtpDir = Environment.GetEnvironmentVariable("FTP_DIR");
        const string Link = "localhost/shots";

        /// <summary>
        /// Settings is the one shared Default instance, so the wrong password or proxy server that
        /// some tests set would carry into later tests without this reset; autorun is not reset
        /// here.
        /// </summary>
        [SetUp]
        public void PointSettingsAtTheFtpServer()
        {
            RunningProgram.Settings["server"] = Environment.GetEnvironmentVariable("FTP_ADDRESS");
            RunningProgram.Settings["login"] = Environment.GetEnvironmentVariable("FTP_USER");
            RunningProgram.Settings["pass"] = Environment.GetEnvironmentVariable("FTP_PASSWORD");
            RunningProgram.Settings["ssilka"] = Link;
        }

        /// <summary>
        /// Only exact pure red counts, so blended edge pixels or the black desktop fail.
        /// </summary>
        static bool IsRed(Color color) => color.R == 255 && color.G == 0 && color.B == 0;

        /// <summary>
        /// The red window spans x 100..299 and y 100..249, so (150,150) must be red and (350,150)
        /// must be black desktop if the picture box holds a still image of the screen.
        /// </summary>
        static void AssertOverlayFrozen(RunningProgram program)
        {
            Assert.IsTrue(program.OnUi(() => program.Form.Visible));
            // The overlay must cover the whole primary screen, starting at the origin.
            Assert.AreEqual(program.OnUi(() => new Rectangle(Point.Empty, Screen.PrimaryScreen.Bounds.Size)), program.OnUi(() => program.Form.Bounds));
            Bitmap image = (Bitmap)program.OnUi(() => RunningProgram.Field<PictureBox>(program.Form, "pictureBox").Image);
            Assert.IsTrue(IsRed(program.OnUi(() => image.GetPixel(150, 150))));
            Assert.IsFalse(IsRed(program.OnUi(() => image.GetPixel(350, 150))));
        }

        /// <summary>
        /// Checks that a right click leaves the overlay hidden before a left click starts the
        /// capture.
        /// </summary>
        [Test]
        public void LeftClickOnTheTrayIconFreezesTheScreenUnderTheOverlay()
        {
            using (RunningProgram program = new RunningProgram()) {
                program.ShowRedWindow();
                program.ClickTray(MouseButtons.Right);
                Assert.IsFalse(program.OnUi(() => program.Form.Visible));
                program.ClickTray(MouseButtons.Left);
                AssertOverlayFrozen(program);
            }
        }

        [Test]
        public void HotKeyMessageStartsTheSameCapture()
        {
            using (RunningProgram program = new RunningProgram()) {
                program.ShowRedWindow();
                program.OnUi(() => {
                    // Builds message 0x312 with zero parameters and passes it straight to the
                    // form's private WndProc on the UI thread, without going through the message
                    // queue.
                    Message message = Message.Create(program.Form.Handle, 0x312, IntPtr.Zero, IntPtr.Zero);
                    RunningProgram.Invoke(program.Form, "WndProc", message);
                });
                // There is no ClickTray call here to do the one-second wait, so the test sleeps
                // the same time before checking.
                Thread.Sleep(1000);
                AssertOverlayFrozen(program);
            }
        }

        [Test]
        public void DragSavesExactlyTheSelectionInEitherDirection()
        {
            using (RunningProgram program = new RunningProgram()) {
                program.ShowRedWindow();
                // Both drags cover the same rectangle, once from the top-left and once from the
                // bottom-right, so the corners must be put in order: 400-150 gives width 250 and
                // 350-150 gives height 200.
                Point[][] drags = { new[] { new Point(150, 150), new Point(400, 350) }, new[] { new Point(400, 350), new Point(150, 150) } };
                foreach (Point[] drag in drags) {
                    program.ClickTray(MouseButtons.Left);
                    program.Drag(drag[0], drag[1]);
                    string name = program.WaitForUpload();
                    string chars = RunningProgram.F("dm");
                    // The name must be two characters from the set F("dm"), then the literal
                    // F("dn"), then digits, then the literal F("dp"); Regex.Escape keeps those
                    // literals from being read as patterns.
                    StringAssert.IsMatch("^[" + chars + "]{2}" + Regex.Escape(RunningProgram.F("dn")) + @"\d+" + Regex.Escape(RunningProgram.F("dp")) + "$", name);
                    Bitmap saved = program.OnUi(() => new Bitmap(Path.Combine(FtpDir, name)));
                    Assert.AreEqual(new Size(250, 200), program.OnUi(() => saved.Size));
                    // Inside the red window's corner and beyond it, clear of the selection frame's edge.
                    Assert.IsTrue(program.OnUi(() => IsRed(saved.GetPixel(5, 5)) && IsRed(saved.GetPixel(149, 99))));
                    // The selection starts at screen (150,150), so the window's far edges at x 300
                    // and y 250 map to 150 and 100 in the saved image; (150,100) lies just past
                    // the corner, and (240,190) lies in the desktop.
                    Assert.IsFalse(program.OnUi(() => IsRed(saved.GetPixel(150, 100)) || IsRed(saved.GetPixel(240, 190))));
                }
            }
        }

        [Test]
        public void ClickWithoutDragSavesNothingAndRightButtonEndsTheSelection()
        {
            using (RunningProgram program = new RunningProgram()) {
                program.ClickTray(MouseButtons.Left);
                // A zero-size drag must save nothing: fileName stays empty and the overlay stays
                // up for another try.
                program.Drag(new Point(200, 200), new Point(200, 200));
                Assert.IsEmpty(program.OnUi(() => RunningProgram.Field<string>(program.Form, "fileName")));
                Assert.IsTrue(program.OnUi(() => program.Form.Visible));
                // A second selection is started, then the right button is pressed mid-drag; this
                // must cancel without saving and send the overlay back to the tray, minimized and
                // hidden.
                program.Mouse("pictureBox_MouseDown", new Point(200, 200));
                program.Mouse("pictureBox_MouseMove", new Point(300, 300));
                program.Mouse("pictureBox_MouseDown", new Point(300, 300), MouseButtons.Right);
                program.Mouse("pictureBox_MouseUp", new Point(300, 300), MouseButtons.Right);
                Assert.IsEmpty(program.OnUi(() => RunningProgram.Field<string>(program.Form, "fileName")));
                Assert.AreEqual(FormWindowState.Minimized, program.OnUi(() => program.Form.WindowState));
                Assert.IsFalse(program.OnUi(() => program.Form.Visible));
            }
        }

        [Test]
        public void UploadDeletesTheLocalFileAndCopiesThePublicLink()
        {
            using (RunningProgram program = new RunningProgram()) {
                bool balloonShown = false;
                // The handler is hooked before the capture so that a balloon shown when the upload
                // finishes sets the flag.
                program.OnUi(() => RunningProgram.Field<NotifyIcon>(program.Form, "notifyIcon").BalloonTipShown += (sender, e) => balloonShown = true);
                program.ClickTray(MouseButtons.Left);
                program.Drag(new Point(10, 10), new Point(60, 40));
                string name = program.WaitForUpload();
                Assert.IsTrue(File.Exists(Path.Combine(FtpDir, name)));
                // The relative name resolves in the fresh working folder that RunningProgram made,
                // where the capture is written before it is uploaded.
                Assert.IsFalse(File.Exists(name));
                Assert.AreEqual("http://" + Link + "/" + name, RunningProgram.Clipboard());
                Assert.IsTrue(balloonShown);
            }
        }

        [Test]
        public void CaptureSavedDuringAnUploadLeavesThatUploadItsOwnFile()
        {
            // The FTP control connection is passed on to the server only once released, so the first
            // upload is still running when the second capture is saved.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint
            // further down.
            listener.Start();
            ManualResetEvent release = new ManualResetEvent(false);
            string[] ftp = Environment.GetEnvironmentVariable("FTP_ADDRESS").Split(':');
            // The proxy accepts one client and connects to the real FTP server, but it relays
            // nothing until release is set; after that it copies both ways until either direction
            // ends.
            Task.Run(() => {
                using (TcpClient client = listener.AcceptTcpClient()) using (TcpClient server = new TcpClient(ftp[0], int.Parse(ftp[1]))) {
                    release.WaitOne();
                    Task.WaitAny(client.GetStream().CopyToAsync(server.GetStream()), server.GetStream().CopyToAsync(client.GetStream()));
                }
            });
            // SetUp has already run, so this points only this test at the proxy.
            RunningProgram.Settings["server"] = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            using (RunningProgram program = new RunningProgram()) {
                program.ClickTray(MouseButtons.Left);
                program.Drag(new Point(10, 10), new Point(60, 40));
                // The first capture's name is read while its upload is still held at the proxy.
                string first = program.OnUi(() => RunningProgram.Field<string>(program.Form, "fileName"));
                program.ClickTray(MouseButtons.Left);
                program.Mouse("pictureBox_MouseDown", new Point(10, 10));
                program.Mouse("pictureBox_MouseMove", new Point(70, 50));
                // The worker is busy, so the second save shows RunWorkerAsync's message.
                Task up = Task.Run(() => program.Mouse("pictureBox_MouseUp", new Point(70, 50)));
                // MouseUp runs on a task because OnUi blocks until the handler returns, and the
                // handler waits on this modal box; the test closes the box and then waits for that
                // task.
                Form box = RunningProgram.WaitForMessageBox();
                box.Invoke((Action)box.Close);
                up.Wait();
                string second = program.OnUi(() => RunningProgram.Field<string>(program.Form, "fileName"));
                // Releasing the proxy lets the first upload go on, and WaitForUpload waits until
                // it has ended.
                release.Set();
                program.WaitForUpload();
                listener.Stop();
                // Only the first file went up and left the working folder; the second stays local,
                // and the clipboard keeps the first link.
                Assert.IsTrue(File.Exists(Path.Combine(FtpDir, first)));
                Assert.IsFalse(File.Exists(first));
                Assert.IsTrue(File.Exists(second));
                Assert.AreEqual("http://" + Link + "/" + first, RunningProgram.Clipboard());
            }
        }

        [Test]
        public void FailedUploadShowsTheMessageAndKeepsTheFile()
        {
            // This overrides the password from SetUp for this test only, so the login fails.
            RunningProgram.Settings["pass"] = "wrong";
            using (RunningProgram program = new RunningProgram()) {
                program.ClickTray(MouseButtons.Left);
                program.Drag(new Point(10, 10), new Point(60, 40));
                Form box = RunningProgram.WaitForMessageBox();
                // The title is checked against F("dl") and the text against F("dk"); the text is
                // read from the private msgbox_text field of the box form.
                Assert.AreEqual(RunningProgram.F("dl"), (string)box.Invoke((Func<string>)(() => box.Text)));
                Assert.AreEqual(RunningProgram.F("dk"), RunningProgram.Field<string>(box, "msgbox_text"));
                box.Invoke((Action)box.Close);
                // The worker only finishes once the box is closed, so WaitForUpload returns the
                // name of the file kept in the working folder.
                string name = program.WaitForUpload();
                Assert.IsTrue(File.Exists(name));
                Assert.IsFalse(File.Exists(Path.Combine(FtpDir, name)));
                StringAssert.DoesNotContain(name, RunningProgram.Clipboard());
            }
        }
    }
}
