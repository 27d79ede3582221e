/*
 * Wraps key operations against a remote data-access layer. Hardware keys are added, listed and
 * updated through link objects that run on the shared DataAccess instance with the current session
 * id. Key-file requests go through a CryptographyModel that is created once per service.
 * Hardware-key add and update requests always send the type id of KeyType.Both. Failures surface
 * in different ways: GetFullKeyForFile turns a request error or an unusable response into null,
 * and AddKeyFile returns null before any request when the model reports no login.
 */
namespace Evdetec.ED.Main.Services.Impemantation
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using Evdetec.DAL;
    using Evdetec.DAL.Exceptions;
    using Evdetec.DAL.Links;
    using Evdetec.DAL.Param;
    using Evdetec.DAL.Requests.Params;
    using Evdetec.ED.Main.Models;
    using Evdetec.ED.Main.Services.Contracts;

    internal class CryptographyService : ICryptographyService
    {
        /// <summary>
        /// Created in the constructor and used by AddKeyFile, GetHardwareKeys and GetKey; the
        /// link-based methods do not use it.
        /// </summary>
        private readonly CryptographyModel _model;

        public CryptographyService()
        {
            _model = new CryptographyModel();
        }

        public void AddHardwareKey(Key key)
        {
            var link = new AddKeyLink(DataAccessManager.Instance.DataAccess);
            // Developer and product ids are formatted with the invariant culture so the request
            // text does not depend on the machine's locale, while MemoryValue uses its default
            // ToString.
            link.Execute(
                SessionManager.Instance.SessionId,
                new AddKeyRequestParam
                {
                    TypeId = KeyTypeHelper.GetKeyTypeId(KeyType.Both),
                    DeveloperId = key.DeveloperId.ToString(CultureInfo.InvariantCulture),
                    ProductId = key.ProductId.ToString(CultureInfo.InvariantCulture),
                    Serial = key.Serial,
                    MemoryValue = key.MemoryValue.ToString(),
                    DataKey = key.HexKey
                });
        }

        public Tuple<string, string> AddKeyFile(string filePath, KeyType keyType, string fileSharingTypeId = "1", DateTime? shareLimitTime = null)
        {
            if (!_model.IsLoggedIn())
            {
                return null;
            }

            // The sharing type defaults to "1" and is passed on unchanged with the key type id and
            // the limit text.
            string keyTypeId = KeyTypeHelper.GetKeyTypeId(keyType);
            string limitTime = string.Empty;
            // Only the date part of the limit is sent, and the time of day is dropped; with no
            // limit an empty string is sent instead.
            if (shareLimitTime.HasValue)
            {
                limitTime = shareLimitTime.Value.ToString("yyyy-MM-dd");
            }

            return _model.AddKeyFile(filePath, keyTypeId, fileSharingTypeId, limitTime);
        }

        public Key GetFullKeyForFile(string fullFileName, string initVector)
        {
            try
            {
                // Only the file name, without its directory, is sent with the init vector, so
                // files of the same name in different folders produce identical requests.
                string fileName = Path.GetFileName(fullFileName);
                var link = new GetKeyFileLink(DataAccessManager.Instance.DataAccess);
                link.Execute(
                    SessionManager.Instance.SessionId,
                    new GetKeyFileRequestParam
                    {
                        Files = new[]
                        {
                            new FileCredentialsParam { EncryptedFileName = fileName, InitVector = initVector }
                        }
                    });

                // Only the first returned file is read, and only when the response is successful
                // and carries at least one file; any other outcome yields null.
                if (link.Response.IsSuccessfull() && link.ResponseParam != null && link.ResponseParam.Files != null && link.ResponseParam.Files.Length > 0)
                {
                    FileParam file = link.ResponseParam.Files[0];
                    // An item result of "0" yields null rather than a key built from the file's
                    // data.
                    if (file.ItemResult == "0")
                    {
                        return null;
                    }

                    return new Key(file.DataKey, file.KeyTypeId);
                }

                return null;
            }
            catch (ErrorRequestException)
            {
                return null;
            }
        }

        public IEnumerable<Key> GetHardwareKeys()
        {
            string keyTypeId = KeyTypeHelper.GetKeyTypeId(KeyType.Both);
            DongleParam[] dongles = _model.GetKeys("", keyTypeId, "", "20", "");
            // Select is deferred, so each DongleParam becomes a Key only when the caller
            // enumerates the result.
            return dongles.Select(dongle => new Key(dongle));
        }

        public Key GetKey(KeyType keyType)
        {
            string keyTypeId = KeyTypeHelper.GetKeyTypeId(keyType);
            DongleParam[] dongles = _model.GetKeys("", keyTypeId, "", "1", "");
            // Returns a key for the first dongle in the response, or null when the model returns
            // null or an empty array.
            if (dongles != null && dongles.Length > 0)
            {
                return new Key(dongles[0]);
            }

            return null;
        }

        public void UpdateHardwareKey(Key key)
        {
            var link = new UpdateKeyLink(DataAccessManager.Instance.DataAccess);
            // Sends the same fields as AddHardwareKey, with the same formatting, wrapped as the
            // single element of the Keys array.
            link.Execute(
                SessionManager.Instance.SessionId,
                new UpdateKeyRequestParam
                {
                    Keys = new[]
                    {
                        new DongleParam
                        {
                            KeyTypeId = KeyTypeHelper.GetKeyTypeId(KeyType.Both),
                            DeveloperId = key.DeveloperId.ToString(CultureInfo.InvariantCulture),
                            ProductId = key.ProductId.ToString(CultureInfo.InvariantCulture),
                            Serial = key.Serial,
                            MemoryValue = key.MemoryValue.ToString(),
                            DataKey = key.HexKey
                        }
                    }
                });
        }
    }
}
