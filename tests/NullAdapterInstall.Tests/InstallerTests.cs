using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace NullAdapterInstall.Tests
{
    /// <summary>
    /// Starts the built installer under mono, as a user does, from a fresh folder that holds the
    /// template and the two stand-in assemblies, with a fresh registry.
    /// </summary>
    public class InstallerTests
    {
        static readonly string buildFolder = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string runTimeAssembly = "IS.BizTalk.Adapters.NullAdapter.dll";
        static readonly string managementAssembly = "IS.BizTalk.Adapters.NullAdapterMgmt.dll";

        readonly string folder = NewFolder();
        readonly string registryPath = NewFolder();

        public InstallerTests()
        {
            // The installer runs with this folder as working directory, and the tests expect
            // Install.reg and both assembly paths to resolve inside it.
            foreach (string file in new string[] { "AdapterReg.reg", runTimeAssembly, managementAssembly })
                File.Copy(Path.Combine(buildFolder, file), Path.Combine(folder, file));
        }

        static string NewFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(path);
            return path;
        }

        string Run(string answer)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(buildFolder, "NullAdapterInstall.exe") + "\"");
            info.WorkingDirectory = folder;
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            // MONO_IOMAP lets Windows-style paths work on Unix, and MONO_REGISTRY_PATH points
            // Microsoft.Win32.Registry at the per-test folder instead of the user's registry.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = registryPath;

            using (Process proc = Process.Start(info))
            {
                proc.StandardInput.WriteLine(answer);
                // Closing stdin means any further read by the installer sees end of input instead
                // of waiting.
                proc.StandardInput.Close();
                // Stderr is drained in the background while stdout is read, so neither pipe can
                // fill and stall the child.
                Task<string> error = proc.StandardError.ReadToEndAsync();
                string output = proc.StandardOutput.ReadToEnd() + error.Result;
                proc.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void InstallWritesInstallRegAndImportsIt()
        {
            string output = Run("y");

            Assert.Contains("Installation complete", output);
            Assert.Contains("Types registered successfully: IS.BizTalk.Adapters.NullAdapter,", output);
            Assert.Contains("Types registered successfully: IS.BizTalk.Adapters.NullAdapterMgmt,", output);
            string installReg = File.ReadAllText(Path.Combine(folder, "Install.reg"));
            Assert.Contains("\"OutboundAssemblyPath\"=\"" + Path.Combine(folder, runTimeAssembly) + "\"", installReg);
            Assert.Contains("\"AdapterMgmtAssemblyPath\"=\"" + Path.Combine(folder, managementAssembly) + "\"", installReg);
            Assert.Contains("\"IS NULL Adapter\" is installed.", Run("n"));
        }

        [Fact]
        public void InstallFailsWhenRegasmFails()
        {
            File.WriteAllText(Path.Combine(folder, managementAssembly), "");

            string output = Run("y");

            Assert.True(output.Contains("regasm failed with exit code"), output);
            Assert.DoesNotContain("Installation complete", output);
        }

        [Fact]
        public void UninstallUnregistersAndDeletesTheKey()
        {
            Run("y");

            // With the key from the first run in place, the same answer uninstalls.
            string output = Run("y");

            Assert.Contains("Types unregistered successfully: IS.BizTalk.Adapters.NullAdapterMgmt,", output);
            Assert.Contains("Types unregistered successfully: IS.BizTalk.Adapters.NullAdapter,", output);
            Assert.Contains("Uninstallation complete", output);
            Assert.Contains("\"IS NULL Adapter\" is not installed.", Run("n"));
        }

        [Fact]
        public void AnyOtherAnswerChangesNothing()
        {
            // Only lowercase y is taken as yes; Y leaves no Install.reg and no key.
            Run("Y");

            Assert.False(File.Exists(Path.Combine(folder, "Install.reg")));
            Assert.Contains("\"IS NULL Adapter\" is not installed.", Run("n"));
        }

        [Fact]
        public void MissingAssemblyStopsTheInstallBeforeAnythingIsWritten()
        {
            File.Delete(Path.Combine(folder, managementAssembly));

            Assert.Contains("FileNotFoundException", Run("y"));
            // The missing file is noticed before Install.reg is written or the registry touched.
            Assert.False(File.Exists(Path.Combine(folder, "Install.reg")));
            Assert.Contains("\"IS NULL Adapter\" is not installed.", Run("n"));
        }
    }
}
