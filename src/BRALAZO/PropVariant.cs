/*
 * Mirrors the native PROPVARIANT layout for marshaling, with a type tag at offset 0 and
 * overlapping value fields at offset 8. The unionValue property picks the field that matches the
 * tag. WaveFormatEx can then be read from the bytes that a VT_BLOB value points to.
 */
using System.Runtime.InteropServices;
using System;

namespace BRALAZO
{

    [StructLayoutAttribute(LayoutKind.Explicit)]
    public struct PropVariant
    {
        [FieldOffset(0)]
        public VarEnum VariantType;

        // they're reserved anyway:
        [FieldOffset(2)] short wReserved1;
        [FieldOffset(4)] short wReserved2;
        [FieldOffset(6)] short wReserved3;

        /// <summary>
        /// Every value field starts at offset 8. Only the one matching VariantType holds meaningful
        /// data; reading any other reinterprets the same bytes.
        /// </summary>
        [FieldOffset(8)]
        IntPtr pwszValue;
        [FieldOffset(8)]
        public uint ulValue;
        [FieldOffset(8)]
        public int lValue;
        [FieldOffset(8)]
        public CountedArray ArrayValue;
        [FieldOffset(8)]
        public Blob blob;
        [FieldOffset(8)]
        public IntPtr pointerValue;

        public object unionValue
        {
            get
            {
                switch (VariantType)
                {
                    case VarEnum.VT_UI4:
                        return ulValue;

                    case VarEnum.VT_LPWSTR:
                        // Copies a null-terminated UTF-16 string from the pointer; the native
                        // memory stays untouched.
                        return Marshal.PtrToStringUni(pwszValue);

                    case VarEnum.VT_BLOB:
                        return blob;
                    // A vector tag is the element tag combined with VT_VECTOR, so this case
                    // matches only vectors of VT_UI4.
                    case VarEnum.VT_VECTOR | VarEnum.VT_UI4:
                        return ArrayValue;
                }
                // Any other tag, such as VT_EMPTY, yields null.
                return null;
            }
        }
    };

    /// <summary>
    /// Mirrors the native BLOB: a ULONG byte count, then the pointer to the bytes.
    /// </summary>
    public struct Blob
    {
        public uint cbSize;
        public IntPtr pBlobData;
    }

    /// <summary>
    /// Mirrors the native CAUL: a ULONG element count, then the pointer to the elements.
    /// </summary>
    public struct CountedArray
    {
        public uint cElems;
        public IntPtr pElems;
    }

    struct WaveFormatEx
    {
        public ushort wFormatTag;
        public ushort nChannels;
        public uint nSamplesPerSec;
        public uint nAvgBytesPerSec;
        public ushort nBlockAlign;
        public ushort wBitsPerSample;
        public ushort cbSize;

        public static WaveFormatEx FromBlob(Blob blob)
        {
            // Reads the fields from the start of the blob's bytes without checking cbSize, so the
            // blob must hold at least a full WaveFormatEx.
            return (WaveFormatEx)Marshal.PtrToStructure(blob.pBlobData, typeof(WaveFormatEx));
        }

        public WaveFormatEx(WaveFormatEx w)
        {
            wFormatTag = w.wFormatTag;
            nChannels = w.nChannels;
            nSamplesPerSec = w.nSamplesPerSec;
            nAvgBytesPerSec = w.nAvgBytesPerSec;
            nBlockAlign = w.nBlockAlign;
            wBitsPerSample = w.wBitsPerSample;
            cbSize = w.cbSize;
        }
    }
}
