/*
 * xUnit tests for COMHelper's local-service registration under HKEY_CLASSES_ROOT. The constructor
 * recreates the class's CLSID key with an InprocServer32 subkey before each test. Dispose deletes
 * the CLSID tree and this instance's AppID tree, passing false so an absent key does not throw.
 * The tests check that registration swaps InprocServer32 for LocalServer32 plus an AppID naming
 * the service, that unregistration removes both trees, and what bad arguments or missing keys do.
 */
using System;
using System.Runtime.InteropServices;
using BRALAZO;
using Microsoft.Win32;
using Xunit;

namespace BRALAZO.Tests
{
    /// <summary>
    /// The fixed Guid attribute gives ServiceType.GUID the same value in every test, so ClsidPath
    /// always names one key.
    /// </summary>
    [Guid("6F3A51C2-8E0B-4D57-9A1E-3C2B7D9E4F10")]
    public class LocalServiceClass
    {
    }

    /// <summary>
    /// Runs on Mono's registry. Each test starts as regasm leaves a class: its CLSID key with
    /// InprocServer32; the keys written are removed afterwards.
    /// </summary>
    public class COMHelperTests : IDisposable
    {
        static readonly Type ServiceType = typeof(LocalServiceClass);
        static readonly string ClsidPath = "CLSID\\" + ServiceType.GUID.ToString("B");
        /// <summary>
        /// Each test instance gets a new AppID, so AppID keys written by different tests never
        /// share a path.
        /// </summary>
        readonly Guid appId = Guid.NewGuid();
        string AppIdPath { get { return "AppID\\" + appId.ToString("B"); } }

        public COMHelperTests()
        {
            Registry.ClassesRoot.CreateSubKey(ClsidPath + "\\InprocServer32").Dispose();
        }

        public void Dispose()
        {
            Registry.ClassesRoot.DeleteSubKeyTree(ClsidPath, false);
            Registry.ClassesRoot.DeleteSubKeyTree(AppIdPath, false);
        }

        /// <summary>
        /// OpenSubKey returns null for an absent key, which is what makes this a presence check.
        /// </summary>
        static bool Exists(string path)
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(path))
            {
                return key != null;
            }
        }

        [Fact]
        public void RegisterLocalServiceThenUnregister()
        {
            COMHelper.RegasmRegisterLocalService(ServiceType, appId, "BralazoSvc");

            // Registration is expected to remove the InprocServer32 key that the constructor
            // created.
            Assert.False(Exists(ClsidPath + "\\InprocServer32"));
            using (RegistryKey clsid = Registry.ClassesRoot.OpenSubKey(ClsidPath))
            using (RegistryKey local = clsid.OpenSubKey("LocalServer32"))
            {
                // The LocalServer32 default value must be the location of the assembly that holds
                // ProfNameUtil.
                Assert.Equal(typeof(ProfNameUtil).Assembly.Location, local.GetValue(""));
                Assert.Equal(appId.ToString("B"), clsid.GetValue("AppID"));
            }
            using (RegistryKey app = Registry.ClassesRoot.OpenSubKey(AppIdPath))
            {
                Assert.Equal("BralazoSvc", app.GetValue(""));
                Assert.Equal("BralazoSvc", app.GetValue("LocalService"));
            }

            COMHelper.RegasmUnregisterLocalService(ServiceType, appId);

            Assert.False(Exists(ClsidPath));
            Assert.False(Exists(AppIdPath));
        }

        [Fact]
        public void InvalidArgumentsThrowAndWriteNothing()
        {
            // A null type, an empty service name and an empty AppID each throw ArgumentException.
            Assert.Throws<ArgumentException>(() => COMHelper.RegasmRegisterLocalService(null, appId, "BralazoSvc"));
            Assert.Throws<ArgumentException>(() => COMHelper.RegasmRegisterLocalService(ServiceType, appId, ""));
            Assert.Throws<ArgumentException>(() => COMHelper.RegasmRegisterLocalService(ServiceType, Guid.Empty, "BralazoSvc"));

            // The constructor's InprocServer32 key surviving, and no AppID key existing, shows
            // that each rejected call threw before writing anything.
            Assert.True(Exists(ClsidPath + "\\InprocServer32"));
            Assert.False(Exists(AppIdPath));
            Assert.False(Exists("AppID\\" + Guid.Empty.ToString("B")));
        }

        [Fact]
        public void MissingClsidKeyWritesNoAppId()
        {
            // With the CLSID key gone, registration returns without throwing but also writes no
            // AppID key.
            Registry.ClassesRoot.DeleteSubKeyTree(ClsidPath);

            COMHelper.RegasmRegisterLocalService(ServiceType, appId, "BralazoSvc");

            Assert.False(Exists(AppIdPath));
        }

        [Fact]
        public void ClsidKeyWithoutInprocServerThrows()
        {
            // A CLSID key that lacks InprocServer32 throws, unlike a fully missing CLSID key,
            // which is silently skipped.
            Registry.ClassesRoot.DeleteSubKeyTree(ClsidPath + "\\InprocServer32");

            Assert.Throws<ArgumentException>(() => COMHelper.RegasmRegisterLocalService(ServiceType, appId, "BralazoSvc"));
        }
    }
}
