/*
 * Packing helpers: one joins two bytes into a 16-bit word, and the other copies a struct's
 * marshalled bytes into a byte array.
 */
using System;
using System.Runtime.InteropServices;

namespace SocketNet.socket
{
    public class CommonFunc
    {
        //------------------------------------------------------------------------------
        // Name: MAKEWORD()
        // Desc: 하위 바이트 category, 상위 바이트 protocol
        //------------------------------------------------------------------------------
        public static ushort MAKEWORD(byte byLow, byte byHigh)
        {
            // byLow fills bits 0 to 7 and byHigh fills bits 8 to 15, so (1, 2) gives 0x0201, which
            // is 513.
            return (ushort)(byLow | (byHigh << 8));
        }

        //------------------------------------------------------------------------------
        // Name: StructToBytes()
        // Desc: struct를 byte 배열로 변환한다
        //------------------------------------------------------------------------------
        public static void StructToBytes(object obj, byte[] buffer, int size)
        {
            // size should be Marshal.SizeOf of the struct, and buffer must be at least that long.
            // The finally frees the block even when marshalling throws.
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(obj, ptr, false);
                Marshal.Copy(ptr, buffer, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }
    }
}
