/*
 * Rewrites the registry entries of a COM class so that a Windows service serves it out of process
 * instead of it loading as an in-process DLL. Registration replaces the class's InprocServer32 key
 * with a LocalServer32 path and an AppID, then creates that AppID key naming the service.
 * Unregistration deletes both key trees.
 */
using Microsoft.Win32;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;

internal class COMHelper
{
    public static void RegasmRegisterLocalService(Type t, Guid appId, string serviceName)
    {
        GuardNullType(t, nameof(t));
        GuardAppID(appId);
        GuardServiceName(serviceName);
        // The key opens writable and is null when the class has no CLSID key. The early return
        // then also skips creating the AppID key below.
        RegistryKey clsid = Registry.ClassesRoot.OpenSubKey("CLSID\\" + t.GUID.ToString("B"), true);
        try
        {
            if (clsid == null) return;
            // The single-argument overload throws if InprocServer32 is absent, so running
            // registration twice fails here.
            clsid.DeleteSubKeyTree("InprocServer32");
            using (RegistryKey localServer = clsid.CreateSubKey("LocalServer32"))
            {
                if (localServer == null) return;
                // The empty name sets the key's default value, the path of the assembly holding
                // this code.
                localServer.SetValue("", Assembly.GetExecutingAssembly().Location,
                    RegistryValueKind.String);
            }
            clsid.SetValue("AppID", appId.ToString("B"), RegistryValueKind.String);
        }
        finally
        {
            clsid?.Dispose();
        }

        using (RegistryKey appid = Registry.ClassesRoot.CreateSubKey("AppID\\" + appId.ToString("B")))
        {
            if (appid == null) return;
            appid.SetValue("", serviceName, RegistryValueKind.String);
            appid.SetValue("LocalService", serviceName, RegistryValueKind.String);
        }
    }

    public static void RegasmUnregisterLocalService(Type t, Guid appId)
    {
        GuardNullType(t, nameof(t));
        GuardAppID(appId);
        // Each call throws if its key tree is missing.
        Registry.ClassesRoot.DeleteSubKeyTree("CLSID\\" + t.GUID.ToString("B"));
        Registry.ClassesRoot.DeleteSubKeyTree("AppID\\" + appId.ToString("B"));
    }

    private static void GuardNullType(Type t, string param)
    {
        if (t == null)
            throw new ArgumentException("The CLR type must be specified.", param);
    }

    private static void GuardAppID(Guid appId)
    {
        if (appId == Guid.Empty)
            throw new ArgumentException("The AppID must be specified.", nameof(appId));
    }

    private static void GuardServiceName(string serviceName)
    {
        if (String.IsNullOrEmpty(serviceName))
            throw new ArgumentException("Service name must be valid.");
    }
}
