using System.Configuration;
using System.CodeDom.Compiler;
using System.Diagnostics;

namespace PrtScr.Properties {
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    sealed class Settings : ApplicationSettingsBase {

        static Settings defaultInstance = (Settings)global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings());

        public static Settings Default {
            get { return defaultInstance; }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string server { get { return (string)this[(string)App.f.ct()]; } set { this[(string)App.f.ct()] = value; } }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string login { get { return (string)this[(string)App.f.cs()]; } set { this[(string)App.f.cs()] = value; } }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string pass { get { return (string)this[(string)App.f.cr()]; } set { this[(string)App.f.cr()] = value; } }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string ssilka { get { return (string)this[(string)App.f.cq()]; } set { this[(string)App.f.cq()] = value; } }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool autorun { get { return (bool)this[(string)App.f.Д()]; } set { this[(string)App.f.Д()] = value; } }
    }
}
