// Stand-in for regedt32.exe, which does not exist here: imports a .reg file given after /s into
// Microsoft.Win32.Registry. Only what AdapterReg.reg holds: HKEY_LOCAL_MACHINE keys and string values.
using System;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace NullAdapterInstall.Stubs
{
    class RegEdt32
    {
        static readonly Regex keyLine = new Regex(@"^\[HKEY_LOCAL_MACHINE\\(.+)\]$");
        static readonly Regex valueLine = new Regex(@"^(@|""((?:[^""\\]|\\.)*)"")=""((?:[^""\\]|\\.)*)""$");

        static void Main(string[] args)
        {
            RegistryKey key = null;

            foreach (string untrimmed in File.ReadAllLines(args[args.Length - 1]))
            {
                string line = untrimmed.Trim();
                Match match = keyLine.Match(line);
                if (match.Success)
                {
                    if (key != null)
                        key.Close();
                    key = Registry.LocalMachine.CreateSubKey(match.Groups[1].Value);
                    continue;
                }

                match = valueLine.Match(line);
                if (match.Success && key != null)
                    key.SetValue(unescape(match.Groups[2].Value), unescape(match.Groups[3].Value));
            }

            if (key != null)
                key.Close();
        }

        // Reads \\ as \ and \" as ".
        static string unescape(string value)
        {
            return Regex.Replace(value, @"\\(.)", "$1");
        }
    }
}
