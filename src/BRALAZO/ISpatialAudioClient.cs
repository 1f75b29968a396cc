using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace BRALAZO
{
    /// <summary>
    /// COM calls these members by vtable slot after the IUnknown methods, so their order must stay
    /// as declared; reordering or inserting a member shifts every later call.
    /// </summary>
    [Guid("BBF8E066-AAAA-49BE-9A4D-FD2A858EA27F")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISpatialAudioClient
    {
        /// <summary>
        /// PreserveSig hands back the raw HRESULT as the int result, so callers must check it
        /// themselves.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetStaticObjectPosition([In] int emtype, [Out] int x, [Out] int y, [Out] int z);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetNativeStaticObjectTypeMask([Out] int emtype);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetMaxDynamicObjectCount([Out] uint value);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetSupportedAudioObjectFormatEnumerator([Out] IntPtr comInterfaceEnumerator);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetMaxFrameCount([In] IntPtr objectFormat, [Out] uint frameCountPerBuffer);

        /// <summary>
        /// Without PreserveSig, a failing HRESULT throws COMException.
        /// </summary>
        int IsAudioObjectFormatSupported([In] IntPtr objectFormat);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int IsSpatialAudioStreamAvailable([In] ref Guid streamUuid, [In] IntPtr auxiliaryInfo);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ActivateSpatialAudioStream(
            [In] IntPtr activationParams,
            [In][MarshalAs(UnmanagedType.LPStruct)] ref Guid riid,
            [Out] IntPtr stream);
    }
}
