using System;
using System.Collections.Generic;
using Evdetec.ED.Main.Models;

namespace Evdetec.ED.Main.Services.Contracts
{
    public interface ICryptographyService
    {
        /// <summary>
        /// Registers a new hardware key; UpdateHardwareKey changes one that is already known.
        /// </summary>
        void AddHardwareKey(Key key);

        /// <summary>
        /// Returns a pair of strings from the server. Sharing type "1" and a null time limit are
        /// the defaults when no limit is set.
        /// </summary>
        Tuple<string, string> AddKeyFile(string filePath, KeyType keyType,
            string fileSharingTypeId = "1", DateTime? shareLimitTime = null);

        /// <summary>
        /// Finds the key for an encrypted file using the file name and its initialization vector.
        /// </summary>
        Key GetFullKeyForFile(string fullFileName, string initVector);

        /// <summary>
        /// Enumerates all present hardware keys.
        /// </summary>
        /// <returns>Collection of present Software or Hardware (USB) keys.</returns>
        IEnumerable<Key> GetHardwareKeys();

        /// <summary>
        /// Retrieves a key with the type specified.
        /// Doesn't perform autodiscovery, just runs the initialization process if the key is not specified yet.
        /// </summary>
        /// <param name="keyType">Type of the key required.</param>
        /// <returns><see cref="Key"/> instance, or the given type.</returns>
        /// <exception cref="ArgumentException">Thrown if an unsupported type passed into the method.</exception>
        Key GetKey(KeyType keyType);

        void UpdateHardwareKey(Key key);
    }
}
