/*
 * Declares a managed binding for a COM spatial-audio client that is called through its IUnknown
 * vtable, so the declaration order must match the native slot order. Most methods return the raw
 * HRESULT as an int for callers to check, and hand their results back through out parameters.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace BRALAZO
{
    /// <summary>
    /// Casting a COM object to this type queries it for this exact GUID.
    /// </summary>
    [ComImport]
    [Guid("BBF8E066-AAAA-49BE-9A4D-FD2A858EA27F")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISpatialAudioClient
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetStaticObjectPosition([In] int emtype, [Out] out float x, [Out] out float y, [Out] out float z);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetNativeStaticObjectTypeMask([Out] out int emtype);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetMaxDynamicObjectCount([Out] out uint value);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetSupportedAudioObjectFormatEnumerator([Out] out IntPtr comInterfaceEnumerator);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetMaxFrameCount([In] IntPtr objectFormat, [Out] out uint frameCountPerBuffer);

        int IsAudioObjectFormatSupported([In] IntPtr objectFormat);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int IsSpatialAudioStreamAvailable([In] ref Guid streamUuid, [In] IntPtr auxiliaryInfo);

        /// <summary>
        /// The stream comes back as a raw interface pointer, which the caller releases under COM
        /// rules.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ActivateSpatialAudioStream(
            [In] IntPtr activationParams,
            [In] ref Guid riid,
            [Out] out IntPtr stream);
    }
}
