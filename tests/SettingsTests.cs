/*
 * Checks the settings window, which is opened from the tray menu or at startup, by filling its
 * text boxes and autorun check box through private fields and clicking its buttons. The results
 * are read from the live Settings.Default, from a fresh read of the saved settings, and from the
 * registry value that autorun adds. The Names and Boxes arrays are matched by index, so Edit and
 * Fields map each box to its setting. The last test checks that the tray menu's exit item ends
 * Program.Main without an error.
 */
using System.Linq;
using System.Windows.Forms;
using App;
using Microsoft.Win32;
using NUnit.Framework;

namespace PrtScr.Tests {
    [TestFixture]
    public class SettingsTests {
        /// <summary>
        /// The order here must match Boxes, since each setting is compared with the box at the same
        /// index.
        /// </summary>
        static readonly string[] Names = { "server", "login", "pass", "ssilka" };
        static readonly string[] Boxes = { "serverTextBox", "loginTextBox", "passwordTextBox", "linkTextBox" };

        /// <summary>
        /// Single throws unless exactly one settings form is open after the click, so this also
        /// checks that no duplicate window appears.
        /// </summary>
        static SettingsForm OpenFromTrayMenu(RunningProgram program)
        {
            program.OnUi(() => RunningProgram.Field<ToolStripMenuItem>(program.Form, "settingsMenuItem").PerformClick());
            return program.OnUi(() => RunningProgram.SettingsForms.Single());
        }

        static string[] Fields(RunningProgram program, SettingsForm form) =>
            program.OnUi(() => Boxes.Select(box => RunningProgram.Field<TextBox>(form, box).Text).ToArray());

        /// <summary>
        /// All boxes are filled and the button is clicked inside one UI-thread call.
        /// </summary>
        static void Edit(RunningProgram program, SettingsForm form, string[] values, bool autorun, string button)
        {
            program.OnUi(() => {
                for (int i = 0; i < Boxes.Length; ++i) RunningProgram.Field<TextBox>(form, Boxes[i]).Text = values[i];
                RunningProgram.Field<CheckBox>(form, "autorunCheckBox").Checked = autorun;
                RunningProgram.Field<Button>(form, button).PerformClick();
            });
        }

        /// <summary>
        /// The ?. yields null when the key F("dr") is missing, and GetValue yields null when the
        /// value F("ds") is missing.
        /// </summary>
        static object RunValue() => Registry.CurrentUser.OpenSubKey(RunningProgram.F("dr"))?.GetValue(RunningProgram.F("ds"));

        [Test]
        public void TrayMenuOpensOneSettingsWindowAtATime()
        {
            using (RunningProgram program = new RunningProgram()) {
                SettingsForm first = OpenFromTrayMenu(program);
                program.OnUi(first.Close);
                Assert.IsFalse(program.Form.settingsOpen);
                SettingsForm second = OpenFromTrayMenu(program);
                Assert.AreNotSame(first, second);
                Assert.IsTrue(program.Form.settingsOpen);
                // A third click while the window is open must return the same instance, not a
                // second form.
                Assert.AreSame(second, OpenFromTrayMenu(program));
            }
        }

        [Test]
        public void SaveStoresTheFieldsAndClosesTheWindow()
        {
            string[] values = { "127.0.0.1:2121", "saved login", "saved password", "localhost/saved" };
            using (RunningProgram program = new RunningProgram()) {
                // The settings window opened at startup is used, not one opened from the menu.
                SettingsForm form = program.OnUi(() => RunningProgram.SettingsForms.Single());
                Edit(program, form, values, false, "saveButton");
                Assert.IsTrue(program.OnUi(() => form.IsDisposed));
                Assert.IsFalse(program.Form.settingsOpen);
                Assert.AreEqual(values, Names.Select(name => RunningProgram.Settings[name]).ToArray());
                // Settings is the live instance and SavedSettings is a fresh read, so the values
                // must reach the stored settings as well as memory.
                Assert.AreEqual(values, Names.Select(name => RunningProgram.SavedSettings[name]).ToArray());
                Assert.AreEqual(values, Fields(program, OpenFromTrayMenu(program)));
            }
        }

        [Test]
        public void AutorunAddsAndRemovesTheRunValue()
        {
            using (RunningProgram program = new RunningProgram()) {
                SettingsForm form = program.OnUi(() => RunningProgram.SettingsForms.Single());
                // The current fields are saved unchanged with autorun ticked, so the only change
                // is the run value, which must hold the executable path.
                Edit(program, form, Fields(program, form), true, "saveButton");
                Assert.AreEqual(Application.ExecutablePath, RunValue());
                Assert.AreEqual(true, RunningProgram.SavedSettings["autorun"]);
                form = OpenFromTrayMenu(program);
                Assert.IsTrue(program.OnUi(() => RunningProgram.Field<CheckBox>(form, "autorunCheckBox").Checked));
                Edit(program, form, Fields(program, form), false, "saveButton");
                Assert.IsNull(RunValue());
                Assert.AreEqual(false, RunningProgram.SavedSettings["autorun"]);
                form = OpenFromTrayMenu(program);
                // Calling SetAutorun(false) when autorun is already off must return false.
                Assert.IsFalse(program.OnUi(() => form.SetAutorun(false)));
            }
        }

        [Test]
        public void CloseButtonDropsTheEdits()
        {
            using (RunningProgram program = new RunningProgram()) {
                SettingsForm form = program.OnUi(() => RunningProgram.SettingsForms.Single());
                string[] before = Fields(program, form);
                Edit(program, form, new[] { "edited", "edited", "edited", "edited" }, true, "closeButton");
                Assert.IsTrue(program.OnUi(() => form.IsDisposed));
                Assert.AreEqual(before, Names.Select(name => RunningProgram.Settings[name]).ToArray());
                // The ticked autorun box is dropped as well; this expects autorun to be false when
                // the test starts.
                Assert.AreEqual(false, RunningProgram.Settings["autorun"]);
            }
        }

        [Test]
        public void ExitFromTheTrayMenuEndsTheProgram()
        {
            using (RunningProgram program = new RunningProgram()) {
                program.OnUi(() => RunningProgram.Field<ToolStripMenuItem>(program.Form, "exitMenuItem").PerformClick());
                // Ended is set only after Main has returned and the leftover forms are disposed;
                // Error stays null unless Main threw.
                Assert.IsTrue(program.Ended.WaitOne(15000));
                Assert.IsNull(program.Error);
            }
        }
    }
}
