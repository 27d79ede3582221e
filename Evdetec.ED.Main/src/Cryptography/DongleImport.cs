/*
 * Declares cdecl bindings to native functions in efcrypt.dll, and most of them take a
 * DongleContext by reference. The private raw enumdongle hands back a pointer to an array that the
 * native side allocated. The public enumdongle overload turns that pointer into a managed
 * DongleContext array and then releases the native memory with free_enum. Callers therefore
 * receive plain structs whose lifetime does not depend on native memory. The public overload
 * treats a return value of zero as success.
 */
using System;
using System.Runtime.InteropServices;

namespace Evdetec.ED.Main.Cryptography
{
    public static class DongleImport
    {
        #region Import DLL

        /// <summary>
        /// Releases an array that the native enumeration allocated; the managed enumdongle wrapper
        /// calls it after copying the entries.
        /// </summary>
        [DllImport("efcrypt.dll", CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
        public static extern int free_enum(IntPtr pDongle);

        [DllImport("efcrypt.dll", CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
        public static extern int generatekey(ref DongleContext pDongle,
            ref DongleKey pKey, byte[] secret);

        [DllImport("efcrypt.dll", CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
        public static extern int getdongledesc(ref DongleContext pDongle,
            ref DongleDescription pDongleDescription);

        [DllImport("efcrypt.dll", CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
        public static extern int getint(ref DongleContext pDongle,
            uint offset, ref int value);

        [DllImport("efcrypt.dll", CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
        public static extern int getkey(ref DongleContext pDongle,
            ref DongleKey pKey);


        [DllImport("efcrypt.dll", CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
        public static extern int keyfromdongle(ref DongleContext pDongle, ref DongleKey Key);

        [DllImport("efcrypt.dll", CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
        public static extern int togglekeyenc(ref DongleContext pDongle, ref DongleKey Key);

        [DllImport("efcrypt.dll", CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
        public static extern int plugeddongle(ref int pCount);

        [DllImport("efcrypt.dll", CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
        public static extern int setdongledesc(ref DongleContext pDongle,
            ref DongleDescription pDongleDescription);

        [DllImport("efcrypt.dll", CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
        public static extern int setkey(ref DongleContext pDongle,
            ref DongleKey pKey);

        #endregion

        #region Original DLL methods


        /// <summary>
        /// This raw import differs from the public wrapper only in its first parameter type, so C#
        /// keeps them apart as overloads.
        /// </summary>
        [DllImport("efcrypt.dll", CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Unicode)]
        private static extern int enumdongle(ref IntPtr pDongle, ref int nCount);


        #endregion

        #region Abstract methods

        /// <summary>
        /// Calls the raw import to get a native array pointer and a count, then copies each entry
        /// into a managed struct before releasing the native block. On failure it returns an empty
        /// array alongside the native error code.
        /// </summary>
        public static int enumdongle(out DongleContext[] pDongle, ref int nCount)
        {
            // The native call sets pStruct to its own array pointer.
            IntPtr pStruct = IntPtr.Zero;

            // A failed enumeration reads no entries; its code is handed back to the caller.
            int result = enumdongle(ref pStruct, ref nCount);
            if (result != 0)
            {
                // Because nCount is passed by ref, the caller also reads back 0 on failure, which
                // matches the empty array.
                nCount = 0;
            }

            pDongle = new DongleContext[nCount];

            // This is the size of the marshalled form, the stride the native array uses; it is not
            // the size of the managed struct.
            int nStructSize = Marshal.SizeOf(typeof(DongleContext));

            for (int i = 0; i < nCount; i++)
            {
                // Entry i starts i strides past the base pointer, so with a 40-byte struct entry 2
                // is read at pStruct + 80; the arithmetic uses Int64 so it stays correct in 64-bit
                // processes.
                pDongle[i] = (DongleContext)Marshal.PtrToStructure(
                        new IntPtr(pStruct.ToInt64() + i * nStructSize), typeof(DongleContext));
            }

            // Runs only after every entry has been copied, so the returned array no longer refers
            // to native memory.
            free_enum(pStruct);

            return result;
        }

        #endregion
    }
}
