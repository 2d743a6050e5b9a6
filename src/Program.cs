/*
 * Console entry point that installs or uninstalls an adapter, treating the presence of a fixed
 * CLSID key in the 32-bit registry as the installed flag. The template, the two assemblies and the
 * generated file are all located in the current working directory, so the program must be started
 * from the folder that holds them. Install fills the template, writes Install.reg, imports it and
 * then registers the run-time and management assemblies with regasm. Uninstall unregisters both
 * assemblies and then deletes the CLSID key.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace NullAdapterInstall
{
    class Program
    {
        /// <summary>
        /// Set at the start of Main, before any wrapper below uses them; a wrapper called earlier
        /// would hit a null reference.
        /// </summary>
        static AdapterRegistry ar = null;
        static AdapterGAC ag = null;

        /// <summary>
        /// The same value drives the installed check and the uninstall deletion, so both act on one
        /// key.
        /// </summary>
        static readonly string CLSID = "{C98D3C74-F722-4F50-8AFC-4C2A9CB1D961}";

        static void Main(string[] args)
        {
            ag = new AdapterGAC();
            ar = new AdapterRegistry(Path.Combine(Directory.GetCurrentDirectory(), "AdapterReg.reg"));

            string runTimeAssemblyPath = Path.Combine(Directory.GetCurrentDirectory(), "IS.BizTalk.Adapters.NullAdapter.dll");
            string managementAssemblyPath = Path.Combine(Directory.GetCurrentDirectory(), "IS.BizTalk.Adapters.NullAdapterMgmt.dll");

            Console.WriteLine("\"IS NULL Adapter\" for Microsoft BizTalk Server by");
            Console.WriteLine();
            Console.WriteLine("Example Vendor");
            Console.WriteLine("Web: http://www.vendor.example/");
            Console.WriteLine("Contact: info@vendor.example");
            Console.WriteLine("--------------------------------------------");

            if(AlreadyInstalled(CLSID))
            {
                Console.WriteLine("\"IS NULL Adapter\" is installed.");
                Console.WriteLine("Do you want to uninstall it? (y/n)");

                // Only an exact lowercase "y" proceeds; "Y", "yes" or end of input fall through,
                // and the program exits with nothing changed.
                if(Console.ReadLine() == "y") 
                {
                    // Assemblies are unregistered before the registry key is deleted, and a regasm
                    // failure throws, so the key stays if unregistration failed.
                    ImportDllToGac(managementAssemblyPath, true);
                    ImportDllToGac(runTimeAssemblyPath, true);

                    // Only access-denied errors are caught here; any other failure, including one
                    // from regasm above, propagates and ends the program.
                    try
                    {
                        DeleteFromRegistry(CLSID);
                        Console.WriteLine("Uninstallation complete... Press any key to exit.");
                    }
                    catch (System.UnauthorizedAccessException ex)
                    {
                        Console.WriteLine("You are not authorized...");
                        Console.WriteLine("Please re-run the uninstallation process as Administrator");
                        Console.WriteLine("Installation failed...");
                        Trace.WriteLine(ex.ToString());
                    }

                    Console.ReadLine();
                }
            }
            else
            {
                Console.WriteLine("\"IS NULL Adapter\" is not installed.");
                Console.WriteLine("Do you want to install it? (y/n)");

                if(Console.ReadLine() == "y") 
                {
                    string registryFile = Path.Combine(Directory.GetCurrentDirectory(), "Install.reg");

                    Console.WriteLine("Creating reg file...");
                    // The AdapterReg.reg template stays unchanged; the filled copy goes to
                    // Install.reg, which is overwritten on each install.
                    CreateInstallRegistry(registryFile, runTimeAssemblyPath, managementAssemblyPath);
                    Console.WriteLine("New registry file created \"Install.reg\"...");
                    Console.WriteLine("Importing registry file...");
                    // The registry file is imported before the assemblies are registered, and both
                    // steps wait for their process to exit and throw if it failed.
                    ImportRegistryFile(registryFile);
                    Console.WriteLine("Done importing registry file...");
                    Console.WriteLine("Importing Run Time Assembly to GAC");
                    ImportDllToGac(runTimeAssemblyPath);
                    Console.WriteLine("Done");
                    Console.WriteLine("Importing Management Assembly to GAC");
                    ImportDllToGac(managementAssemblyPath);
                    Console.WriteLine("Done");
                    Console.WriteLine("Installation complete... Press any key to exit.");
                    Console.ReadLine();
                }
            }
        }

        /// <summary>
        /// Either setter throws FileNotFoundException if its assembly is missing, and that happens
        /// before any file is written.
        /// </summary>
        static void CreateInstallRegistry(string registryFile, string runTimeAssemblyPath, string managementAssemblyPath)
        {
            ar.setAssemblyPath(runTimeAssemblyPath);
            ar.setManagementAssemblyPath(managementAssemblyPath);
            ar.saveRegistry(registryFile);
        }

        static void ImportRegistryFile(string registryFile)
        {
            ar.importRegistry(registryFile);
        }

        static void ImportDllToGac(string path, bool uninstall = false)
        {
            ag.ImportDllToGac(path, uninstall);
        }

        static void DeleteFromRegistry(string clsId)
        {
            ar.deleteFromRegistry(clsId);
        }

        static bool AlreadyInstalled(string clsId)
        {
            return ar.checkIfAlreadyInstalled(clsId);
        }
    }
}
