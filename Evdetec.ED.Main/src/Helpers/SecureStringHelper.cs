/*
 * Extension methods for SecureString. ConvertToString copies the secret into an ordinary managed
 * string through an unmanaged buffer. IsEqual compares two secrets character by character in
 * unmanaged BSTR copies. Every unmanaged copy is zeroed and freed in a finally block, whether the
 * method returns normally or throws. The string that ConvertToString returns is ordinary managed
 * memory and is neither zeroed nor freed by this code.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace Evdetec.ED.Main.Helpers
{
    internal static class SecureStringHelper
    {
        public static string ConvertToString(this SecureString value)
        {
            IntPtr valuePtr = IntPtr.Zero;
            try
            {
                valuePtr = Marshal.SecureStringToGlobalAllocUnicode(value);
                return Marshal.PtrToStringUni(valuePtr);
            }
            finally
            {
                // Zeroes and frees the buffer even when PtrToStringUni throws.
                Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }

        /// <summary>
        /// Сравнить два SecureString на равенство без преобразования в string
        /// </summary>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        /// <returns></returns>
        public static bool IsEqual(this SecureString s1, SecureString s2)
        {
            if (s1 == null)
            {
                throw new ArgumentNullException("s1");
            }

            if (s2 == null)
            {
                throw new ArgumentNullException("s2");
            }

            // Checking length first means the loop only runs on strings of equal length, and two
            // empty strings reach return true without comparing anything.
            if (s1.Length != s2.Length)
            {
                return false;
            }

            IntPtr bstr1 = IntPtr.Zero;
            IntPtr bstr2 = IntPtr.Zero;
            // Prepares the following try block as a constrained execution region so that the
            // zeroing frees in finally run even under out-of-memory or thread abort.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                bstr1 = Marshal.SecureStringToBSTR(s1);
                bstr2 = Marshal.SecureStringToBSTR(s2);
                unsafe
                {
                    // For example "abc" and "abd" have equal length; the loop reaches the third
                    // character, finds 'c' against 'd' and returns false.
                    for (char* bstr1Addr = (char*)bstr1.ToPointer(), bstr2Addr = (char*)bstr2.ToPointer(); *bstr1Addr != 0 && *bstr2Addr != 0; bstr1Addr++, bstr2Addr++)
                    {
                        if (*bstr1Addr != *bstr2Addr)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            finally
            {
                // Each copy is freed only if it was made, so when the second conversion throws,
                // only the first copy is zeroed.
                if (bstr1 != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(bstr1);
                }
                if (bstr2 != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(bstr2);
                }
            }
        }
    }
}
