// Stands in for Java's base types as Xamarin.Android exposes them (java.lang.Object, Exception, Math)
// and java.util.Locale, whose default the device takes from the process culture.
using System.Globalization;

namespace Java.Lang
{
    public class Object : System.IDisposable
    {
        // Nothing native is held here, so there is nothing to release.
        public void Dispose() { }
    }

    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }

    public static class Math
    {
        public static int Min(int a, int b) => a < b ? a : b;
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        readonly string name;
        Locale(string name) => this.name = name;

        // Java writes a locale as language_COUNTRY: "es-ES" becomes "es_ES".
        public static Locale Default => new Locale(CultureInfo.CurrentCulture.Name.Replace('-', '_'));

        public override string ToString() => name;
    }
}
