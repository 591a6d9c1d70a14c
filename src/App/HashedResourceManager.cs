/*
 * Subclasses ResourceManager and ComponentResourceManager to look up the resource file under a
 * number derived from the file name the base class would use.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace App {
    class HashedResourceManager : ResourceManager {

        protected override string GetResourceFileName(CultureInfo culture) => ComputeFileNameHash(base.GetResourceFileName(culture));

        static internal string ComputeFileNameHash(string fileName) {
            // XORs each character into r, then rotates r right by one bit. For "A" (65): 65
            // rotates to 32 + 2^31 = 2147483680.
            char[] chars = fileName.ToCharArray(); uint r = 0;
            for (int i = 0; i < chars.Length; ++i) {
                r ^= chars[i];
                r = (r >> 1) | ((r & 1) << 31);
            }
            return r.ToString();
        }
        public HashedResourceManager(string baseName, Assembly assembly) :base(baseName, assembly) { }
    }

    class HashedComponentResourceManager : ComponentResourceManager {
        protected override string GetResourceFileName(CultureInfo culture) => HashedResourceManager.ComputeFileNameHash(base.GetResourceFileName(culture));
        public HashedComponentResourceManager(Type type) : base(type) { }
    }
}
