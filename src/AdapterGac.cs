using System;
using System.Diagnostics;

namespace NullAdapterInstall
{
    class AdapterGAC
    {
        /// <summary>
        /// Runs the .NET 4.0 32-bit regasm on the given path and blocks until it exits; a non-zero
        /// exit code throws.
        /// </summary>
        public void ImportDllToGac(string path, bool uninstall = false)
        {
            Process proc = null;

            if (uninstall == false)
            {
                // The path is quoted so that spaces in the directory do not split the argument.
                proc = Process.Start(@"C:\Windows\Microsoft.NET\Framework\v4.0.30319\regasm.exe", "\"" + path + "\"");
            }
            else // Unregister
            {
                proc = Process.Start(@"C:\Windows\Microsoft.NET\Framework\v4.0.30319\regasm.exe", "\"" + path + "\" /u");
            }
            proc.WaitForExit();
            if (proc.ExitCode != 0)
                throw new Exception(String.Format("regasm failed with exit code {0}: {1}", proc.ExitCode, path));
        }
    }
}
