/*
 * Mirrors native dongle structures for interop. DongleContext identifies a device by developer id,
 * product id and a serial held in two 32-bit fields. DongleDescription and DongleKey carry a
 * record with a fixed-width description, timestamps, state and 16-byte binary fields. Sequential
 * layout ties the field order to the native definitions.
 */
using System;
using System.Runtime.InteropServices;

namespace Evdetec.ED.Main.Cryptography
{
    /// <summary>
    /// Represent a structure of context for access and work with .dll.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DongleContext
    {
        [MarshalAs(UnmanagedType.U4)]
        public uint DeveloperId;
        [MarshalAs(UnmanagedType.U4)]
        public uint ProductId;
        [MarshalAs(UnmanagedType.U4)]
        public uint SerialHi;
        [MarshalAs(UnmanagedType.U4)]
        public uint SerialLo;
    }

    /// <summary>
    /// Represent a structure of special service information for the Dongle.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DongleDescription
    {
        [MarshalAs(UnmanagedType.U4)]
        public uint structSize;
        /// <summary>
        /// ByValTStr with the Unicode charset stores 33 UTF-16 characters inline, the last one used
        /// for the terminator, so at most 32 characters survive.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public string Description;
        /// <summary>
        /// Marshaled as an unsigned eight-byte value although it is declared Int64, so the bit
        /// pattern passes through unchanged.
        /// </summary>
        [MarshalAs(UnmanagedType.U8)]
        public Int64 Time;
        [MarshalAs(UnmanagedType.U4)]
        public uint MemoryValue;
        [MarshalAs(UnmanagedType.U8)]
        public Int64 LastUsedTime;
        [MarshalAs(UnmanagedType.U4)]
        public uint MajorVersion;
        [MarshalAs(UnmanagedType.U4)]
        public uint MinorVersion;
        [MarshalAs(UnmanagedType.U4)]
        public uint State;
        /// <summary>
        /// Fixed 16-byte inline blocks; DongleKey ends with the same two-array tail.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] MasterDigital;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] Salt;
    }

    /// <summary>
    /// Represent a structure of key which is stored on the Dongle.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DongleKey
    {
        [MarshalAs(UnmanagedType.U4)]
        public uint structSize;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public string Description;
        [MarshalAs(UnmanagedType.U8)]
        public Int64 Time;
        [MarshalAs(UnmanagedType.U4)]
        public uint State;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] Key;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] Salt;
    }
}
