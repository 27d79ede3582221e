/*
 * Turns key and key-file calls into server requests sent through Link subclasses under the current
 * session id, and turns the replies into return values. AddKeyFile reads the encrypted file's
 * first 16 bytes as its IV and derives the original name by cutting the "_gocrypt" suffix. It then
 * sends one file entry and returns the first file that comes back. GetKeys passes its filters
 * through unchanged. Server errors are thrown by Execute, so the null and empty results here only
 * cover replies that fail IsSuccessfull or carry no data.
 */
using System;
using System.IO;
using System.Linq;
using Evdetec.DAL.Links;
using Evdetec.DAL.Param;
using Evdetec.DAL.Requests.Params;
using JetBrains.Annotations;

namespace Evdetec.DAL
{
    /// <summary>
    /// Key and key file calls for the current session.
    /// </summary>
    public class CryptographyModel : ModelBase
    {
        #region Methods

        /// <summary>
        /// Registers an already encrypted file (its IV is the first 16 bytes) and returns the
        /// stored file name and the data key; null when the server gives no file back.
        /// </summary>
        [CanBeNull]
        public Tuple<string, string> AddKeyFile(string filePath, string keyTypeId, string fileSharingTypeId, string limitTime)
        {
            // Only the bare name goes to the server, but the full path is still needed so
            // GetInitVector can open the file.
            string fileName = Path.GetFileName(filePath);
            // DAL is read again on each call through ModelBase, so a DataAccessManager set up
            // after this model was built is still used.
            var link = new AddKeyFileLink(DAL);
            var param = new AddKeyFileRequestParam
                            {
                                Files = new[]
                                            {
                                                new FileCredentialsParam
                                                    {
                                                        // Example: "report_gocrypt.docx" is sent as the
                                                        // encrypted name and "report.docx" as the original
                                                        // name.
                                                        EncryptedFileName = fileName,
                                                        OriginalFileName = GetOriginalFileName(fileName),
                                                        InitVector = GetInitVector(filePath),
                                                        ShareLimitTime = limitTime
                                                    }
                                            },
                                KeyTypeId = keyTypeId,
                                FilesharingTypeId = fileSharingTypeId
                            };
            // Execute throws ErrorRequestException on err_msg and IOException when there is no
            // connection or no reply; neither is caught here.
            link.Execute(SessionManager.SessionId, param);

            // ResponseParam is never null after Execute, so only Files needs a null check; only
            // the first entry is read, matching the single file sent.
            if (link.Response.IsSuccessfull() && link.ResponseParam.Files != null && link.ResponseParam.Files.Length > 0)
            {
                FileParam file = link.ResponseParam.Files[0];
                // Item1 is the server's new file name and Item2 the data key.
                return Tuple.Create(file.NewFileName, file.DataKey);
            }

            return null;
        }

        /// <summary>
        /// NotNull holds because every path that does not throw returns an array, and the failure
        /// path returns an empty one.
        /// </summary>
        [NotNull]
        public DongleParam[] GetKeys(string keyId, string keyTypeId, string memoryValue, string limit, string offset)
        {
            var link = new GetKeyLink(DAL);
            var param = new GetKeyRequestParam
                            {
                                Id = keyId,
                                TypeId = keyTypeId,
                                MemoryValue = memoryValue,
                                Limit = limit,
                                Offset = offset
                            };
            link.Execute(SessionManager.SessionId, param);

            if (link.Response.IsSuccessfull() && link.ResponseParam.Keys != null)
            {
                // ToArray gives the caller a new array rather than the reply's own collection.
                return link.ResponseParam.Keys.ToArray();
            }

            return new DongleParam[0];
        }

        /// <summary>
        /// The IV as lower-case hex without dashes, as the decryption side reads it.
        /// </summary>
        private static string GetInitVector(string filePath)
        {
            var initVector = new byte[16];
            using (FileStream stream = File.OpenRead(filePath))
            {
                // The count returned by Read is not checked, so a file shorter than 16 bytes
                // leaves the remaining IV bytes zero.
                stream.Read(initVector, 0, initVector.Length);
            }
            // Example: bytes 0A FF ... become "0A-FF-...", then "0AFF...", then "0aff...", 32
            // characters for 16 bytes.
            return BitConverter.ToString(initVector).Replace("-", string.Empty).ToLower();
        }

        /// <summary>
        /// The name cut at the last "_gocrypt", extension kept.
        /// </summary>
        private static string GetOriginalFileName(string fileName)
        {
            string name = Path.GetFileNameWithoutExtension(fileName);
            // Lower-casing is used only for the search, so the kept part keeps its case;
            // "Doc_GoCrypt2" cuts at index 3 and gives "Doc", dropping everything after the
            // suffix.
            int suffixIndex = name.ToLower().LastIndexOf("_gocrypt");
            // With no suffix the name is kept whole; with "a_gocrypt_gocrypt" only the last match
            // is cut, giving "a_gocrypt".
            return (suffixIndex >= 0 ? name.Remove(suffixIndex) : name) + Path.GetExtension(fileName);
        }

        #endregion
    }
}
