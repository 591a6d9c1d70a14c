/*
 * Starts the program once and checks its startup state: one settings window is open and
 * settingsOpen is set, the tray icon is visible with an icon and the text F("cw"), and the capture
 * form is hidden. The icon's properties are read on the UI thread through OnUi.
 */
using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;

namespace PrtScr.Tests {
    [TestFixture]
    public class StartTests {
        [Test]
        public void StartOpensOneSettingsWindowAndHidesToTheTray()
        {
            using (RunningProgram program = new RunningProgram()) {
                NotifyIcon icon = RunningProgram.Field<NotifyIcon>(program.Form, "notifyIcon");
                Assert.AreEqual(1, program.OnUi(() => RunningProgram.SettingsForms.Length));
                Assert.IsTrue(program.Form.settingsOpen);
                Assert.IsNotNull(program.OnUi(() => icon.Icon));
                Assert.AreEqual(RunningProgram.F("cw"), program.OnUi(() => icon.Text));
                Assert.IsTrue(program.OnUi(() => icon.Visible));
                Assert.IsFalse(program.OnUi(() => program.Form.Visible));
            }
        }
    }
}
