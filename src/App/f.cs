/*
 * Each member returns a string boxed as object, which callers cast back with (string). The values
 * come from nameof, Uri constants and literals, so all are fixed at compile time. Renaming a
 * member that returns nameof of itself also changes the resource key, control name or text that
 * depends on it.
 */
using System;

namespace App {
    /// <summary>
    /// Supplies the program's strings. The settings keys, the resource base name, the URL parts, the
    /// file extension, the Print Screen key code and the Run key are what their callers need; every
    /// other member returns its own name.
    /// </summary>
    internal static class f {
        /// <summary>
        /// nameof yields only the last identifier, so this is "ssilka", the settings property name,
        /// not a qualified path.
        /// </summary>
        internal static object cq() => nameof(PrtScr.Properties.Settings.ssilka);
        internal static object cr() => nameof(PrtScr.Properties.Settings.pass);
        internal static object cs() => nameof(PrtScr.Properties.Settings.login);
        internal static object ct() => nameof(PrtScr.Properties.Settings.server);
        /// <summary>
        /// FullName gives the namespace-qualified name of the Resources class.
        /// </summary>
        internal static object cu() => typeof(PrtScr.Properties.Resources).FullName;
        internal static object cv() => nameof(cv);
        internal static object cw() => nameof(cw);
        internal static object cx() => nameof(cx);
        internal static object cy() => nameof(cy);
        internal static object cz() => nameof(cz);
        internal static object da() => nameof(da);
        internal static object db() => nameof(db);
        internal static object dc() => nameof(dc);
        internal static object dd() => nameof(dd);
        internal static object de() => nameof(de);
        internal static object df() => Uri.UriSchemeHttp + Uri.SchemeDelimiter;
        internal static object dg() => "/";
        internal static object dh() => nameof(dh);
        internal static object di() => nameof(di);
        internal static object dj() => Uri.UriSchemeFtp + Uri.SchemeDelimiter;
        internal static object dk() => nameof(dk);
        internal static object dl() => nameof(dl);
        internal static object dm() => nameof(dm);
        internal static object dn() => nameof(dn);
        /// <summary>
        /// The extension is only text in the file name; the format that Save writes comes from
        /// bitmap.RawFormat.
        /// </summary>
        internal static object dp() => ".png";
        /// <summary>
        /// Braces mark a SendKeys key code, so this sends a keystroke rather than the literal
        /// characters.
        /// </summary>
        internal static object dq() => "{PRTSC}";
        /// <summary>
        /// This is a verbatim string, so the backslashes stay literal; SetAutorun opens this path
        /// under the current user's hive.
        /// </summary>
        internal static object dr() => @"Software\Microsoft\Windows\CurrentVersion\Run";
        /// <summary>
        /// SetAutorun uses this one name both to write and to delete the Run value, so both
        /// operations address the same entry.
        /// </summary>
        internal static object ds() => nameof(ds);
        internal static object dt() => nameof(dt);
        internal static object du() => nameof(du);
        internal static object dv() => nameof(dv);
        internal static object dw() => nameof(dw);
        internal static object dx() => nameof(dx);
        internal static object dy() => nameof(dy);
        internal static object dz() => nameof(dz);
        internal static object ea() => nameof(ea);
        internal static object eb() => nameof(eb);
        internal static object ec() => nameof(ec);
        internal static object ed() => nameof(ed);
        internal static object ee() => nameof(ee);
        internal static object ef() => nameof(ef);
        internal static object eg() => nameof(eg);
        internal static object eh() => nameof(eh);
        internal static object ei() => nameof(ei);
        internal static object ej() => nameof(ej);
        internal static object ek() => nameof(ek);
        internal static object el() => nameof(el);
        internal static object em() => nameof(em);
        internal static object en() => nameof(en);
        internal static object eo() => nameof(eo);
        internal static object ep() => nameof(ep);
        internal static object eq() => nameof(eq);
        internal static object er() => nameof(er);
        internal static object es() => nameof(es);
        internal static object Д() => nameof(PrtScr.Properties.Settings.autorun);
    }
}
