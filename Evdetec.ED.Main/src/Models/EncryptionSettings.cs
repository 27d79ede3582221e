using System;
using System.Collections.Generic;

namespace Evdetec.ED.Main.Models
{
    /// <summary>
    /// What a finished encryption did, as the "encryption completed" window shows it.
    /// </summary>
    public class EncryptionSettings
    {
        /// <summary>
        /// Full path of the file that was encrypted.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Full path of the encrypted file.
        /// </summary>
        public string EncryptedFileName { get; set; }

        public KeyType KeyType { get; set; }

        /// <summary>
        /// Folder the encrypted file was saved to.
        /// </summary>
        public string SaveToFolder { get; set; }

        /// <summary>
        /// Users and groups the file was shared with; empty when it was not shared.
        /// </summary>
        public IList<string> Users { get; set; }

        public IList<string> Groups { get; set; }

        /// <summary>
        /// Last day the recipients may decrypt the file; null without a limit.
        /// </summary>
        public DateTime? ShareTimeLimit { get; set; }
    }
}
