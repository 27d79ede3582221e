/*
 * Binds the managed side to a native AES library. Every entry point takes a CryptContext by
 * reference, so the struct is marshaled into native memory for the call and its fields are copied
 * back afterwards, which lets the library report flags and buffers through it. Key and IV can come
 * from a file path or a hex string, and the IV can also be generated. Each import returns an int
 * status whose meaning is defined by the native side.
 */
using System.Runtime.InteropServices;

namespace Evdetec.ED.Main.Cryptography
{
    /// <summary>
    /// Imports of the native AES encryption library.
    /// </summary>
    public static class AESImport
    {
        /// <summary>
        /// Cdecl means the caller pops the arguments, and CharSet.Unicode makes string arguments
        /// travel as UTF-16; the same attributes repeat on every import below.
        /// </summary>
        [DllImport("efcrypt.dll", EntryPoint = "alloc_crypt", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int alloc_crypt(ref CryptContext pCrypt);

        [DllImport("efcrypt.dll", EntryPoint = "decrypt", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int decrypt(ref CryptContext pCrypt);

        [DllImport("efcrypt.dll", EntryPoint = "encrypt", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int encrypt(ref CryptContext pCrypt);

        [DllImport("efcrypt.dll", EntryPoint = "free_crypt", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int free_crypt(ref CryptContext pCrypt);

        [DllImport("efcrypt.dll", EntryPoint = "init_crypt", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int init_crypt(ref CryptContext pCrypt);

        [DllImport("efcrypt.dll", EntryPoint = "ivfromfile", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ivfromfile(ref CryptContext pCrypt, string csFileName);

        [DllImport("efcrypt.dll", EntryPoint = "ivfromhex", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ivfromhex(ref CryptContext pCrypt, string csParam);

        [DllImport("efcrypt.dll", EntryPoint = "ivgenerate", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ivgenerate(ref CryptContext pCrypt);

        [DllImport("efcrypt.dll", EntryPoint = "keyfromfile", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int keyfromfile(ref CryptContext pCrypt, string csFileName);

        [DllImport("efcrypt.dll", EntryPoint = "keyfromhex", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int keyfromhex(ref CryptContext pCrypt, string csParam);
    }

    /// <summary>
    /// Represent a structure of context for the native AES encryption library.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CryptContext
    {
        /// <summary>
        /// Sequential layout means the field order here must match the native struct exactly; each
        /// flag is marshaled as a single byte rather than the default four-byte Windows BOOL.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public bool IsProceed;
        [MarshalAs(UnmanagedType.U1)]
        public bool IsKeySpecified;
        [MarshalAs(UnmanagedType.U1)]
        public bool IsIVSpecified;
        [MarshalAs(UnmanagedType.U1)]
        public bool IsEmembedIV;
        [MarshalAs(UnmanagedType.U1)]
        public bool IsEncrypt;
        [MarshalAs(UnmanagedType.U1)]
        public bool IsDecrypt;
        /// <summary>
        /// A four-byte signed integer; the three arrays that follow are embedded inline as fixed
        /// 16-byte blocks, the size of one 128-bit AES block.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int KeySize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] AesKey;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] AesIV;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] AesLastBlock;
        /// <summary>
        /// LPTStr under CharSet.Unicode passes each path as a pointer to a UTF-16 string, not as an
        /// inline buffer.
        /// </summary>
        [MarshalAs(UnmanagedType.LPTStr)]
        public string InputFile;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string OutputFile;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string KeyFile;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string IVFile;
    }
}
