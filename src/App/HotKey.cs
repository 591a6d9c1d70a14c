/*
 * Registers and unregisters a system-wide hotkey for one form's window handle. The id is built
 * from the modifiers, key and handle at construction, so Register and Unregister use the same id.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace App {
    internal class HotKey {
        private int modifiers, key;
        private IntPtr handle;
        private int id;

        [DllImport("user32.dll", EntryPoint = "RegisterHotKey")]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, int modifiers, int key);
        [DllImport("user32.dll", EntryPoint = "UnregisterHotKey")]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        public HotKey(int modifiers, Keys key, Form form) {
            this.modifiers = modifiers; this.key = (int)key;
            // Reading form.Handle creates the window if it doesn't exist yet.
            handle = form.Handle; id = GetHashCode();
        }

        public bool Register() => RegisterHotKey(handle, id, modifiers, key);

        public bool Unregister() => UnregisterHotKey(handle, id);

        public override int GetHashCode() => HashHelper.Compute(this);

        internal class HashHelper {

            static internal int Compute(HotKey hotKey)
            {
                // Example: Ctrl|Shift is 6 and Keys.Z is 90; 6 ^ 90 = 92, which is then XORed with
                // the handle value.
                return hotKey.modifiers ^ hotKey.key ^ hotKey.handle.ToInt32();
            }
        }
    }
}
