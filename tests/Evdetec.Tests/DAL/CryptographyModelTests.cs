/*
 * Checks the cryptography model against the shared test server. A key file is registered through
 * CryptographyModel.AddKeyFile, then looked up again with GetKeyFileLink by the returned name and
 * an IV. Each server test first logs in a fresh account through the fixture, so its records stay
 * apart from other tests' records. The null-list test only deserializes a reply and needs no
 * server.
 */
using System;
using System.IO;
using System.Linq;
using Evdetec.DAL;
using Evdetec.DAL.Links;
using Evdetec.DAL.Param;
using Evdetec.DAL.Requests.Params;
using Evdetec.DAL.Responses;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Evdetec.Tests.DAL
{
    [Collection(ServerCollection.Name)]
    public class CryptographyModelTests
    {
        /// <summary>
        /// Hex of the bytes 0x00 to 0x0f, the same 16 bytes that AddKeyFile writes at the start of
        /// its file.
        /// </summary>
        private const string InitVector = "000102030405060708090a0b0c0d0e0f";

        private readonly ServerFixture _fixture;

        public CryptographyModelTests(ServerFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Writes an "encrypted" file (IV 00..0f, then data) and registers it through the model.
        /// </summary>
        private static Tuple<string, string> AddKeyFile(string limitTime = "")
        {
            string path = Path.Combine(Path.GetTempPath(), "report_gocrypt_" + Guid.NewGuid().ToString("N") + ".txt");
            // 48 bytes with the values 0 to 47: the first 16 match InitVector, and the remaining
            // 32 are the data after it.
            File.WriteAllBytes(path, Enumerable.Range(0, 48).Select(i => (byte)i).ToArray());
            try
            {
                return new CryptographyModel().AddKeyFile(path, "2", "1", limitTime);
            }
            finally
            {
                // The temp file is removed whether or not AddKeyFile throws.
                File.Delete(path);
            }
        }

        [Fact]
        public void AddKeyFile_RegistersTheFileWithItsInitVector()
        {
            _fixture.LoginNewUser();

            Tuple<string, string> added = AddKeyFile(DateTime.UtcNow.AddDays(5).ToString("yyyy-MM-dd"));

            Assert.StartsWith("report_gocrypt_", added.Item1);
            Assert.False(string.IsNullOrEmpty(added.Item2));
            FileParam file = GetKeyFile(added.Item1, InitVector);
            Assert.Equal("1", file.ItemResult);
            Assert.Equal(added.Item2, file.DataKey);
            // The test expects the stored name without the "_gocrypt_" part and the generated
            // part, so report_gocrypt_<guid>.txt gives report.txt.
            Assert.Equal("report.txt", file.OriginalFileName);
            // Only the first IV byte changes, from 00 to ff, and the lookup must then fail. So a
            // match needs the IV as well as the name.
            Assert.NotEqual("1", GetKeyFile(added.Item1, "ff" + InitVector.Substring(2)).ItemResult);
        }

        [Fact]
        public void Reply_WithNullKeyAndUserLists_ReadsThemAsNull()
        {
            // Explicit JSON nulls must leave both lists null rather than empty.
            ResponseParam param = JObject.Parse("{\"key\":null,\"user_data\":null}").ToObject<ResponseParam>();

            Assert.Null(param.Keys);
            Assert.Null(param.Users);
        }

        private static FileParam GetKeyFile(string fileName, string initVector)
        {
            var link = new GetKeyFileLink(DataAccessManager.Instance.DataAccess);
            link.Execute(SessionManager.Instance.SessionId, new GetKeyFileRequestParam
            {
                Files = new[] { new FileCredentialsParam { EncryptedFileName = fileName, InitVector = initVector } }
            });
            return link.ResponseParam.Files[0];
        }
    }
}
