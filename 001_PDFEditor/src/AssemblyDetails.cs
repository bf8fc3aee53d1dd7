using System;
using System.IO;
using System.Reflection;

namespace PDFEditor
{
    public class AssemblyDetails
    {
        public static string GetApplicationVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString(2);
        }

        public static string GetProductName()
        {
            return GetAssemblyAttribute<AssemblyProductAttribute>(a => a.Product);
        }

        public static string GetProductDescription()
        {
            return GetAssemblyAttribute<AssemblyDescriptionAttribute>(a => a.Description);
        }

        public static string GetCopyrightNote()
        {
            return GetAssemblyAttribute<AssemblyCopyrightAttribute>(a => a.Copyright);
        }

        private static string GetAssemblyAttribute<T>(Func<T, string> value)
            where T : Attribute
        {
            // The attribute must be present on the assembly, because the selector reads a member
            // of whatever GetCustomAttribute returns.
            T attribute = (T)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(T));
            return value(attribute);
        }

        public static string AssemblyDirectory
        {
            get
            {
                string location = Assembly.GetExecutingAssembly().Location;
                UriBuilder uri = new UriBuilder(location);
                // The location goes through UriBuilder and is then unescaped, so percent-encoded
                // characters such as %20 come back as spaces before the directory or file name is
                // taken.
                string path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }

        public static string AssemblyName
        {
            get
            {
                string location = Assembly.GetExecutingAssembly().Location;
                UriBuilder uri = new UriBuilder(location);
                string path = Uri.UnescapeDataString(uri.Path);
                return Path.GetFileName(path);
            }
        }
    }
}
