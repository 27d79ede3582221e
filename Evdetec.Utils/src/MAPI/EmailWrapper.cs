using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Evdetec.Utils.MAPI
{
    /// <summary>
    /// Builds a Simple MAPI message and hands it to the default mail client, which shows its
    /// compose window pre-filled for the user to finish and send.
    /// </summary>
    public class EmailWrapper
    {
        private readonly List<MapiRecipDesc> _recipients = new List<MapiRecipDesc>();
        private readonly List<MapiFileDesc> _attachments = new List<MapiFileDesc>();

        /// <summary>
        /// Adds a "To" recipient; the address is passed on as given.
        /// </summary>
        public void AddRecipientTo(string address)
        {
            _recipients.Add(new MapiRecipDesc { RecipClass = MapiNative.MapiTo, Name = address, Address = "SMTP:" + address });
        }

        /// <summary>
        /// Attaches a file under its own name.
        /// </summary>
        public void AddAttachment(string path)
        {
            _attachments.Add(new MapiFileDesc { Position = uint.MaxValue, PathName = Path.GetFullPath(path), FileName = Path.GetFileName(path) });
        }

        /// <summary>
        /// Opens the mail client's compose window; throws when MAPI reports a failure.
        /// </summary>
        public void SendMailPopup(string subject, string body)
        {
            var message = new MapiMessage { Subject = subject, NoteText = body };
            try
            {
                message.Recips = ToArray(_recipients, out message.RecipCount);
                message.Files = ToArray(_attachments, out message.FileCount);
                uint result = MapiNative.MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MapiNative.MapiLogonUI | MapiNative.MapiDialog, 0);
                if (result != MapiNative.SuccessSuccess)
                {
                    throw new InvalidOperationException("MAPISendMail failed with code " + result + ".");
                }
            }
            finally
            {
                Free<MapiRecipDesc>(message.Recips, _recipients.Count);
                Free<MapiFileDesc>(message.Files, _attachments.Count);
            }
        }

        /// <summary>
        /// Copies the descriptors into one unmanaged array (null when there are none).
        /// </summary>
        private static IntPtr ToArray<T>(List<T> items, out uint count)
        {
            count = (uint)items.Count;
            if (items.Count == 0)
            {
                return IntPtr.Zero;
            }
            int size = Marshal.SizeOf(typeof(T));
            IntPtr array = Marshal.AllocHGlobal(size * items.Count);
            for (int i = 0; i < items.Count; i++)
            {
                Marshal.StructureToPtr(items[i], array + i * size, false);
            }
            return array;
        }

        private static void Free<T>(IntPtr array, int count)
        {
            if (array == IntPtr.Zero)
            {
                return;
            }
            int size = Marshal.SizeOf(typeof(T));
            for (int i = 0; i < count; i++)
            {
                Marshal.DestroyStructure(array + i * size, typeof(T));
            }
            Marshal.FreeHGlobal(array);
        }
    }
}
