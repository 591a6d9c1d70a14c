/*
 * Modifier flags for RegisterHotKey and the WmHotKey code that CaptureForm's message handling
 * compares.
 */
using System.Windows.Forms;

namespace App {
    //Служебные константы
    internal class Win32Constants {
        public const int ModNone = 0x0000, ModAlt = 0x0001, ModControl = 0x0002, ModShift = 0x0004, ModWin = 0x0008;
        public const int MessageCode402 = 0x0192, WmHotKey = 0x0312;
    }
}
