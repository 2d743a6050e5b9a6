/*
 * Fills in a .reg template with assembly paths, then applies or removes the adapter's registration
 * in the 32-bit registry view. The template text is read once into a cached string on the first
 * setter call. Each setter puts an escaped path into an empty value, and saveRegistry writes out
 * whatever text is cached, so the setters must run before saving. importRegistry applies a saved
 * file through a silent registry-editor process, while deleteFromRegistry and
 * checkIfAlreadyInstalled work directly on the CLSID key under HKLM\SOFTWARE\Classes.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Diagnostics;
using Microsoft.Win32;

namespace NullAdapterInstall
{
    class AdapterRegistry
    {
        string content;
        private readonly string registryFile;

        public AdapterRegistry(string path)
        {
            this.registryFile = path;
        }

        private void readRegistry()
        {
            // Loads the template only while the cached text is empty, so the second setter edits
            // the text the first one already changed rather than a fresh copy.
            if (string.IsNullOrEmpty(content))
                content = File.ReadAllText(this.registryFile);
        }

        public void setAssemblyPath(string assemblyPath)
        {
            if (!File.Exists(assemblyPath))
                throw new FileNotFoundException("File not found", assemblyPath);

            readRegistry();
            // The pattern matches only an empty value, so a value already filled in is left as is.
            // Backslashes are doubled for .reg escaping, so C:\a\b.dll is written as C:\\a\\b.dll.
            Regex outboundAssemblyPath = new Regex("\"OutboundAssemblyPath\"=\"\"");
            content = outboundAssemblyPath.Replace(content, String.Format("\"OutboundAssemblyPath\"=\"{0}\"", assemblyPath.Replace("\\", "\\\\")));
        }

        public void setManagementAssemblyPath(string managementAssemblyPath)
        {
            if (!File.Exists(managementAssemblyPath))
                throw new FileNotFoundException("File not found", managementAssemblyPath);

            readRegistry();
            Regex adapterMgmtAssemblyPath = new Regex("\"AdapterMgmtAssemblyPath\"=\"\"");
            content = adapterMgmtAssemblyPath.Replace(content, String.Format("\"AdapterMgmtAssemblyPath\"=\"{0}\"", managementAssemblyPath.Replace("\\", "\\\\")));
        }

        public void saveRegistry(string fileName)
        {
            File.WriteAllLines(fileName, new String[] { content });
        }

        public void importRegistry(string filename)
        {
            // The import runs silently with /s, so no confirmation prompt appears; a failure shows
            // only in the exit code.
            Process proc = Process.Start(@"C:\Windows\SysWOW64\regedt32.exe", "/s \"" + filename + "\"");
            proc.WaitForExit();
            if (proc.ExitCode != 0)
                throw new Exception(String.Format("regedt32 failed with exit code {0}: {1}", proc.ExitCode, filename));
        }

        public void deleteFromRegistry(string clsId)
        {
            using (RegistryKey localmachinereg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                using (RegistryKey clsidKey = localmachinereg.OpenSubKey(@"SOFTWARE\Classes\CLSID", true))
                {
                    clsidKey.DeleteSubKeyTree(clsId);
                }
            }
        }

        public bool checkIfAlreadyInstalled(string clsId)
        {
            using (RegistryKey localmachinereg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                // The key is opened read-only, as this is only a check.
                using (RegistryKey clsidKey = localmachinereg.OpenSubKey(String.Format(@"SOFTWARE\Classes\CLSID\{0}", clsId), false))
                {
                    // OpenSubKey returns null when the key is absent, which is the not-installed
                    // case.
                    if (clsidKey != null)
                        return true;

                    return false;
                }
            }
        }
    }
}
