using System.Reflection;
using System.Resources;
using System.Globalization;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ComponentModel;

namespace PrtScr.Properties {
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    class Resources {

        private static ResourceManager resourceMan; private static CultureInfo resourceCulture;

        internal Resources() { }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        static internal ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    ResourceManager manager = new App.HashedResourceManager((string)App.f.cu(), typeof(Resources).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)] static internal CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
    }
}
