/*
 * Declares interop types for exposing a COM class factory: the IClassFactory interface under its
 * standard IID, plus enums for COM security capabilities, impersonation levels and class-object
 * registration modes.
 */
using System;
using System.Runtime.InteropServices;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("00000001-0000-0000-C000-000000000046")]
internal interface IClassFactory
{
    /// <summary>
    /// PreserveSig returns the HRESULT as an int instead of turning failures into exceptions.
    /// </summary>
    [PreserveSig]
    int CreateInstance(
        IntPtr pUnkOuter,
        ref Guid riid,
        out IntPtr ppvObject);

    [PreserveSig]
    int LockServer(bool fLock);
}

/// <summary>
/// Each value is a distinct bit, so values combine with OR.
/// </summary>
internal enum EOLE_AUTHENTICATION_CAPABILITIES
{
    NONE = 0,
    MUTUAL_AUTH = 0x1,
    SECURE_REFS = 0x2,
    ACCESS_CONTROL = 0x4,
    APPID = 0x8,
    DYNAMIC = 0x10,
    STATIC_CLOAKING = 0x20,
    DYNAMIC_CLOAKING = 0x40,
    ANY_AUTHORITY = 0x80,
    MAKE_FULLSIC = 0x100,
    REQUIRE_FULLSIC = 0x200,
    AUTO_IMPERSONATE = 0x400,
    DEFAULT = 0x800,
    DISABLE_AAA = 0x1000,
    NO_CUSTOM_MARSHAL = 0x2000
}

internal enum RPC_C_IMP_LEVEL
{
    DEFAULT = 0,
    ANONYMOUS = 1,
    IDENTIFY = 2,
    IMPERSONATE = 3,
    DELEGATE = 4
}

internal enum REGCLS
{
    SINGLEUSE = 0,
    MULTIPLEUSE = 1,
    MULTI_SEPARATE = 2,
    SUSPENDED = 4,
    SURROGATE = 8
}
