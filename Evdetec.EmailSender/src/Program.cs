namespace Evdetec.EmailSender
{
    using Evdetec.Utils.MAPI;
    using System;
    using System.IO;

    internal class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            string archiveFile = null;
            string recipients = null;
            bool deleteOriginal = false;
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                // Only the first -i and the first -u are taken; repeated ones and unknown
                // arguments are skipped. The value is the argument after the flag; a flag without
                // one is skipped too.
                if ((arg != null) && ((arg != "-i") ? ((arg != "-u") ? (arg == "--deleteOriginal") : (recipients == null)) : (archiveFile == null)))
                {
                    if (arg == "-i" && i + 1 < args.Length)
                    {
                        archiveFile = args[++i];
                    }
                    else if (arg == "-u" && i + 1 < args.Length)
                    {
                        recipients = args[++i];
                    }
                    else if (arg == "--deleteOriginal")
                    {
                        deleteOriginal = true;
                    }
                }
            }
            // Without an attachment nothing is opened and -1 is returned.
            if (string.IsNullOrEmpty(archiveFile))
            {
                return -1;
            }
            EmailWrapper wrapper = new EmailWrapper();
            if (!string.IsNullOrEmpty(recipients))
            {
                // Empty entries from a doubled or trailing ';' are passed on as they are.
                foreach (string recipient in recipients.Split(new char[] { ';' }))
                {
                    wrapper.AddRecipientTo(recipient);
                }
            }
            wrapper.AddAttachment(archiveFile);
            try
            {
                wrapper.SendMailPopup(string.Empty, string.Empty);
            }
            catch
            {
                return -1;
            }
            // Only a sent file is removed; when the popup fails the original stays.
            if (deleteOriginal && File.Exists(archiveFile))
            {
                File.Delete(archiveFile);
            }
            return 0;
        }
    }
}
