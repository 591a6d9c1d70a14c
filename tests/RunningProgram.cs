using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using App;

namespace PrtScr.Tests {
    /// <summary>
    /// Runs the program's own Program.Main, in a fresh working folder, and reaches its forms and their
    /// private handlers the way the events would. Every run takes the same STA thread in turn: Mono
    /// marshals BackgroundWorker completions to the first thread that ran a message loop.
    /// </summary>
    class RunningProgram : IDisposable {
        static readonly BlockingCollection<Action> Runs = new BlockingCollection<Action>();
        static RunningProgram()
        {
            Thread thread = new Thread(() => { foreach (Action run in Runs.GetConsumingEnumerable()) run(); }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public readonly CaptureForm Form;
        public readonly ManualResetEvent Ended = new ManualResetEvent(false);
        public Exception Error;

        public RunningProgram()
        {
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            Runs.Add(() => {
                try { Invoke(Program, "Main"); } catch (Exception e) { Error = e; }
                // Mono leaves the thread's other forms open when Application.Run ends.
                Array.ForEach(Application.OpenForms.Cast<Form>().ToArray(), form => form.Dispose());
                Ended.Set();
            });
            Form = WaitFor(() => Application.OpenForms.OfType<CaptureForm>().FirstOrDefault());
            WaitFor(() => OnUi(() => SettingsForms.Any(form => form.Visible) && !Form.Visible));
        }

        static Type Program => typeof(CaptureForm).Assembly.GetType("App.Program");

        /// <summary>What a member of App.f returns.</summary>
        public static string F(string member) => (string)Invoke(typeof(CaptureForm).Assembly.GetType("App.f"), member);

        public static ApplicationSettingsBase Settings => (ApplicationSettingsBase)typeof(CaptureForm).Assembly.GetType("PrtScr.Properties.Settings").GetProperty("Default").GetValue(null);

        /// <summary>A new read of the saved settings, apart from Settings.Default.</summary>
        public static ApplicationSettingsBase SavedSettings => (ApplicationSettingsBase)Activator.CreateInstance(Settings.GetType(), true);

        public static SettingsForm[] SettingsForms => Application.OpenForms.OfType<SettingsForm>().ToArray();

        public static object Invoke(object target, string method, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            return type.GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target is Type ? null : target, args);
        }

        public static T Field<T>(object target, string name) =>
            (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        public T OnUi<T>(Func<T> func) => (T)Form.Invoke(func);

        public void OnUi(Action action) => Form.Invoke(action);

        public static T WaitFor<T>(Func<T> value, int milliseconds = 15000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (true) {
                T result = default(T);
                try { result = value(); } catch (InvalidOperationException) { }
                if (!Equals(result, default(T))) return result;
                if (watch.ElapsedMilliseconds > milliseconds) throw new TimeoutException("waited " + milliseconds + " ms");
                Thread.Sleep(100);
            }
        }

        /// <summary>The form that Mono shows for a MessageBox, once it is open.</summary>
        public static Form WaitForMessageBox() =>
            WaitFor(() => Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.GetType().Name == "MessageBoxForm"));

        /// <summary>Clicks the tray icon as NotifyIcon reports it.</summary>
        public void ClickTray(MouseButtons button)
        {
            OnUi(() => Invoke(Form, "notifyIcon_MouseClick", Field<NotifyIcon>(Form, "notifyIcon"), new MouseEventArgs(button, 1, 0, 0, 0)));
            Thread.Sleep(1000);
        }

        /// <summary>Sends one mouse event of the overlay's picture box with the cursor at this screen point.</summary>
        public void Mouse(string handler, Point at, MouseButtons button = MouseButtons.Left)
        {
            OnUi(() => {
                Cursor.Position = at;
                Invoke(Form, handler, Field<PictureBox>(Form, "pictureBox"), new MouseEventArgs(button, 1, 0, 0, 0));
            });
            Thread.Sleep(300);
        }

        public void Drag(Point from, Point to)
        {
            Mouse("pictureBox_MouseDown", from);
            Mouse("pictureBox_MouseMove", to);
            Mouse("pictureBox_MouseUp", to);
        }

        /// <summary>Waits until the upload that a saved selection started has ended.</summary>
        public string WaitForUpload()
        {
            WaitFor(() => !OnUi(() => Field<System.ComponentModel.BackgroundWorker>(Form, "uploadWorker").IsBusy));
            Thread.Sleep(500);
            return OnUi(() => Field<string>(Form, "fileName"));
        }

        /// <summary>A red window at (100,100), 200x150, for the capture to see.</summary>
        public void ShowRedWindow()
        {
            OnUi(() => new Form {
                BackColor = Color.Red, FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual,
                Location = new Point(100, 100), Size = new Size(200, 150), ShowInTaskbar = false
            }.Show());
            Thread.Sleep(1000);
        }

        public static string Clipboard()
        {
            Process xclip = Process.Start(new ProcessStartInfo("xclip", "-o -selection clipboard") { UseShellExecute = false, RedirectStandardOutput = true });
            string text = xclip.StandardOutput.ReadToEnd();
            xclip.WaitForExit();
            return text;
        }

        public void Dispose()
        {
            if (!Ended.WaitOne(0)) OnUi(Form.Close);
            Ended.WaitOne(15000);
        }
    }
}
