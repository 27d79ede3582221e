/*
 * Declares the Simple MAPI send call and the three structures it reads, laid out in native field
 * order so they marshal as ANSI C structs. EmailWrapper fills these classes and copies the
 * recipients and files into unmanaged arrays. The message, being a class, is passed to
 * MAPISendMail as a pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Evdetec.Utils.MAPI
{
    /// <summary>
    /// Simple MAPI declarations (mapi32.dll). ULONG and FLAGS are 32-bit, handles pointer-sized.
    /// </summary>
    internal static class MapiNative
    {
        public const uint SuccessSuccess = 0;
        /// <summary>
        /// MapiLogonUI lets MAPI ask for a logon; MapiDialog shows the compose window instead of
        /// sending at once.
        /// </summary>
        public const uint MapiLogonUI = 0x00000001;
        public const uint MapiDialog = 0x00000008;
        public const uint MapiTo = 1;

        [DllImport("mapi32.dll", CharSet = CharSet.Ansi)]
        public static extern uint MAPISendMail(IntPtr session, IntPtr uiParam, [In] MapiMessage message, uint flags, uint reserved);
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal class MapiMessage
    {
        public uint Reserved;
        public string Subject;
        public string NoteText;
        public string MessageType;
        public string DateReceived;
        public string ConversationID;
        public uint Flags;
        public IntPtr Originator;
        /// <summary>
        /// RecipCount and FileCount must equal the number of elements at Recips and Files.
        /// </summary>
        public uint RecipCount;
        public IntPtr Recips;
        public uint FileCount;
        public IntPtr Files;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal class MapiRecipDesc
    {
        public uint Reserved;
        public uint RecipClass;
        public string Name;
        public string Address;
        public uint EIDSize;
        public IntPtr EntryID;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal class MapiFileDesc
    {
        public uint Reserved;
        public uint Flags;
        /// <summary>
        /// EmailWrapper sets uint.MaxValue, which tells MAPI not to place the attachment inside the
        /// note text.
        /// </summary>
        public uint Position;
        public string PathName;
        public string FileName;
        public IntPtr FileType;
    }
}
