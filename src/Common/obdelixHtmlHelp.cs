/*
 * Opens help in one of two ways. The first way formats a URL, optionally putting the host version
 * into a '{0}' placeholder, and starts it through the shell. The second way runs hh with a help
 * file and an optional topic.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace ObroVik.AddIns.Common {
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class obdelixHtmlHelp {
        public static void ShowHelp(String helpFile) {
            ShowHelpWithHostVersion(helpFile, string.Empty);
        }
        //use '{0}' in the url for 'urlHostVersion' (if you need the Host version of the running office)
        public static void ShowHelpWithHostVersion(String helpFile, String urlHostVersion) {
            string url = TryAddParams(helpFile, urlHostVersion);
            System.Diagnostics.Process.Start(url);
        }
        /// <summary>
        /// With no host version, the '&amp;r3={0}' parameter is removed. The URL is formatted only
        /// when exactly one brace pair remains. For example, 'x?r3={0}' with '16' becomes
        /// 'x?r3=16', while a URL with no brace pair or several comes back unchanged.
        /// </summary>
        public static string TryAddParams(string helpFile, string urlHostVersion) {
            string url = helpFile;
            if (urlHostVersion.Length == 0) {
                url = url.Replace("&r3={0}", "");
            }
            string pattern = @"{(.*?)}";
            var matches = Regex.Matches(url, pattern);
            int count = matches.Count;
            if (count == 1)
            {
                return String.Format(url, urlHostVersion);
            }
            else
            {
                return url;
            }
        }
        public static void ShowHelp(String helpFile, String helpTopic) {
            ProcessStartInfo info = new ProcessStartInfo();
            info.Verb = "open";
            info.FileName = "hh";
            // The file, or file::topic, is quoted so that hh receives it as a single argument.
            info.Arguments = "\"" + (String.IsNullOrEmpty(helpTopic) ? helpFile :
                helpFile + "::" + helpTopic) + "\"";
            info.UseShellExecute = false;
            info.WindowStyle = ProcessWindowStyle.Normal;

            Process p = null;
            try {
                p = Process.Start(info);
            }
            finally {
                // This only releases the Process handle. Disposing it does not close the started
                // help window.
                if (p != null)
                    p.Dispose();
                p = null;
            }
        }
    }
}
