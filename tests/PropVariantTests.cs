/*
 * Tests PropVariant marshalling by building 24-byte PROPVARIANT images in unmanaged memory and
 * reading them back with Marshal.PtrToStructure. Each test then checks unionValue by type tag:
 * VT_BLOB gives a Blob that WaveFormatEx.FromBlob decodes, VT_UI4 a uint, VT_LPWSTR a string and
 * VT_VECTOR|VT_UI4 a CountedArray. VT_I2 gives null. Memory that a value points to is allocated by
 * the test and freed in finally only after the assertions, because the read value still points
 * into it.
 */
using System;
using System.Runtime.InteropServices;
using BRALAZO;
using Xunit;

namespace BRALAZO.Tests
{
    /// <summary>
    /// Each PROPVARIANT is written into native memory as Windows lays it out: the type tag at
    /// byte 0, the value at byte 8.
    /// </summary>
    public class PropVariantTests
    {
        /// <summary>
        /// Read zeroes the buffer so unused bytes are 0, writes the tag as a 16-bit value at offset
        /// 0 and lets the caller fill the value from offset 8. It frees only its own buffer after
        /// PtrToStructure has copied it out.
        /// </summary>
        static PropVariant Read(VarEnum tag, Action<IntPtr> writeValue)
        {
            IntPtr p = Marshal.AllocHGlobal(24);
            try
            {
                for (int i = 0; i < 24; i++) Marshal.WriteByte(p, i, 0);
                Marshal.WriteInt16(p, 0, (short)tag);
                writeValue(p + 8);
                return Marshal.PtrToStructure<PropVariant>(p);
            }
            finally
            {
                Marshal.FreeHGlobal(p);
            }
        }

        [Fact]
        public void BlobValueReadsAsWaveFormat()
        {
            // 18 bytes holds the seven fields below: 2+2+4+4+2+2+2.
            IntPtr data = Marshal.AllocHGlobal(18);
            try
            {
                Marshal.WriteInt16(data, 0, 1);        // wFormatTag: PCM
                Marshal.WriteInt16(data, 2, 2);        // nChannels
                Marshal.WriteInt32(data, 4, 48000);    // nSamplesPerSec
                // 192000 is 48000 samples times a 4-byte block, where 2 channels of 16 bits make
                // nBlockAlign 4.
                Marshal.WriteInt32(data, 8, 192000);   // nAvgBytesPerSec
                Marshal.WriteInt16(data, 12, 4);       // nBlockAlign
                Marshal.WriteInt16(data, 14, 16);      // wBitsPerSample
                Marshal.WriteInt16(data, 16, 0);       // cbSize
                PropVariant pv = Read(VarEnum.VT_BLOB, v =>
                {
                    // Both BLOB and vector values put a 32-bit count at value offset 0 and the
                    // data pointer at value offset 8.
                    Marshal.WriteInt32(v, 0, 18);
                    Marshal.WriteIntPtr(v, 8, data);
                });

                var blob = Assert.IsType<Blob>(pv.unionValue);
                Assert.Equal(18u, blob.cbSize);
                WaveFormatEx w = WaveFormatEx.FromBlob(blob);
                Assert.Equal(1, w.wFormatTag);
                Assert.Equal(2, w.nChannels);
                Assert.Equal(48000u, w.nSamplesPerSec);
                Assert.Equal(192000u, w.nAvgBytesPerSec);
                Assert.Equal(4, w.nBlockAlign);
                Assert.Equal(16, w.wBitsPerSample);
                Assert.Equal(0, w.cbSize);
            }
            finally
            {
                Marshal.FreeHGlobal(data);
            }
        }

        [Fact]
        public void ScalarAndStringValuesReadByTag()
        {
            Assert.Equal(7u, Read(VarEnum.VT_UI4, v => Marshal.WriteInt32(v, 7)).unionValue);

            IntPtr s = Marshal.StringToHGlobalUni("Speakers");
            try
            {
                Assert.Equal("Speakers", Read(VarEnum.VT_LPWSTR, v => Marshal.WriteIntPtr(v, s)).unionValue);
            }
            finally
            {
                Marshal.FreeHGlobal(s);
            }
        }

        [Fact]
        public void VectorOfUI4ReadsAsCountedArray()
        {
            int[] elements = { 10, 20, 30 };
            // Three 4-byte ints need 12 bytes.
            IntPtr data = Marshal.AllocHGlobal(sizeof(int) * elements.Length);
            try
            {
                Marshal.Copy(elements, 0, data, elements.Length);
                PropVariant pv = Read(VarEnum.VT_VECTOR | VarEnum.VT_UI4, v =>
                {
                    Marshal.WriteInt32(v, 0, elements.Length);
                    Marshal.WriteIntPtr(v, 8, data);
                });

                var array = Assert.IsType<CountedArray>(pv.unionValue);
                Assert.Equal(3u, array.cElems);
                // cElems sizes the copy back, and pElems must still point at data, which is freed
                // only in the finally below.
                int[] read = new int[array.cElems];
                Marshal.Copy(array.pElems, read, 0, read.Length);
                Assert.Equal(elements, read);
            }
            finally
            {
                Marshal.FreeHGlobal(data);
            }
        }

        [Fact]
        public void UnhandledTagGivesNull()
        {
            // VT_I2 has no handled case, so unionValue stays null even though a value was written.
            Assert.Null(Read(VarEnum.VT_I2, v => Marshal.WriteInt16(v, 7)).unionValue);
        }
    }
}
