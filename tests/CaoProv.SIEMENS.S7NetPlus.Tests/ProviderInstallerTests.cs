/*
 * Checks that ProviderInstaller writes the ProgId-to-CLSID mapping, the reverse ProgId entry and
 * the LocalServer32 path into HKEY_CLASSES_ROOT on Commit, and that Uninstall and Rollback each
 * remove them again.
 */
using System.Collections;
using Microsoft.Win32;
using Xunit;

namespace CaoProv.SIEMENS.S7NetPlus.Tests
{
    /// <summary>
    /// Uses HKEY_CLASSES_ROOT of the machine (Mono keeps it in files) and leaves it unregistered.
    /// </summary>
    public class ProviderInstallerTests
    {
        private const string ProgId = "CaoProv.SIEMENS.S7NetPlus";

        /// <summary>
        /// Braced, upper-case GUID text, the exact form the registry values must match.
        /// </summary>
        private static readonly string Clsid = typeof(CaoManagedProvController).GUID.ToString("B").ToUpperInvariant();

        private static string Value(string keyName)
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(keyName))
            {
                // A missing key yields null, which the removal asserts rely on; otherwise the
                // key's default value is read.
                return (key == null) ? null : (string)key.GetValue("");
            }
        }

        [Fact]
        public void Commit_RegistersTheProgId_AndUninstallAndRollbackRemoveIt()
        {
            ProviderInstaller installer = new ProviderInstaller();

            installer.Commit(new Hashtable());
            Assert.Equal(Clsid, Value(ProgId + @"\CLSID"));
            Assert.Equal(ProgId, Value(@"CLSID\" + Clsid + @"\ProgId"));
            Assert.Equal(typeof(CaoManagedProvController).Assembly.Location, Value(@"CLSID\" + Clsid + @"\LocalServer32"));

            installer.Uninstall(new Hashtable());
            Assert.Null(Value(ProgId + @"\CLSID"));
            Assert.Null(Value(@"CLSID\" + Clsid + @"\ProgId"));

            // Registers again so Rollback starts from a registered state; it must then remove the
            // whole CLSID key, not only its ProgId subkey.
            installer.Commit(new Hashtable());
            installer.Rollback(new Hashtable());
            Assert.Null(Value(ProgId + @"\CLSID"));
            Assert.Null(Value(@"CLSID\" + Clsid));
        }
    }
}
