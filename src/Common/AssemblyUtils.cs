/*
 * Returns the folder that holds the running assembly. It builds a path from the assembly's
 * CodeBase URI, turns slashes into the platform separator and decodes escaped characters.
 */
using System;
using System.IO;
using System.Reflection;

namespace ObroVik.AddIns.Common
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class AssemblyUtils
    {
        public static string GetAddinDirectory()
        {
            Assembly curAssembly = Assembly.GetExecutingAssembly();

            UriBuilder uri = new UriBuilder(curAssembly.CodeBase);
            // The fragment is appended because a '#' in the folder path is parsed as the URI
            // fragment and would otherwise be lost.
            string path = Uri.UnescapeDataString(uri.Path.Replace("/", Path.DirectorySeparatorChar.ToString()) + uri.Fragment.Replace("/", Path.DirectorySeparatorChar.ToString()));

            return Path.GetDirectoryName(path);
        }
    }
}
