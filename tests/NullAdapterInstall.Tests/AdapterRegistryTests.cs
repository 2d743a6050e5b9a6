/*
 * Checks that AdapterRegistry fills both assembly path values of a .reg template: Fill writes the
 * template and two empty assembly files into a per-test folder, sets both paths, saves Install.reg
 * beside the template and returns its text.
 */
using System.IO;
using Xunit;

namespace NullAdapterInstall.Tests
{
    public class AdapterRegistryTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own random folder.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public AdapterRegistryTests()
        {
            Directory.CreateDirectory(folder);
        }

        string Fill(string template, string assemblyPath, string managementAssemblyPath)
        {
            File.WriteAllText(Path.Combine(folder, "AdapterReg.reg"), template);
            File.WriteAllText(assemblyPath, "");
            File.WriteAllText(managementAssemblyPath, "");

            AdapterRegistry ar = new AdapterRegistry(Path.Combine(folder, "AdapterReg.reg"));
            ar.setAssemblyPath(assemblyPath);
            ar.setManagementAssemblyPath(managementAssemblyPath);
            ar.saveRegistry(Path.Combine(folder, "Install.reg"));
            return File.ReadAllText(Path.Combine(folder, "Install.reg"));
        }

        [Fact]
        public void BothSettersFillOneTemplateWithBackslashesDoubled()
        {
            // On Unix Path.Combine joins with /, and the backslash stays part of the file name, so
            // only it is expected doubled: a\run.dll becomes a\\run.dll.
            string content = Fill("\"OutboundAssemblyPath\"=\"\"\n\"AdapterMgmtAssemblyPath\"=\"\"",
                Path.Combine(folder, @"a\run.dll"), Path.Combine(folder, @"a\mgmt.dll"));

            Assert.Contains("\"OutboundAssemblyPath\"=\"" + folder + @"/a\\run.dll" + "\"", content);
            Assert.Contains("\"AdapterMgmtAssemblyPath\"=\"" + folder + @"/a\\mgmt.dll" + "\"", content);
        }

        [Fact]
        public void ValueThatAlreadyHoldsAPathIsLeftUnchanged()
        {
            string template = "\"OutboundAssemblyPath\"=\"C:\\\\old.dll\"\n\"AdapterMgmtAssemblyPath\"=\"C:\\\\oldMgmt.dll\"";

            string content = Fill(template, Path.Combine(folder, "run.dll"), Path.Combine(folder, "mgmt.dll"));

            // The saved file ends its last line with a newline that may be \r\n, so line endings
            // are normalized before comparing.
            Assert.Equal(template + "\n", content.Replace("\r\n", "\n"));
        }
    }
}
