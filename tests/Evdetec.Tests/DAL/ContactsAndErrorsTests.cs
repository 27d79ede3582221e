using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Evdetec.DAL;
using Evdetec.DAL.Links;
using Evdetec.DAL.Transport.SSL;
using Xunit;

namespace Evdetec.Tests.DAL
{
    [Collection(ServerCollection.Name)]
    public class ContactsAndErrorsTests
    {
        private readonly ServerFixture _fixture;

        public ContactsAndErrorsTests(ServerFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void GetContacts_PagesThroughAllContacts()
        {
            string[] others = { _fixture.RegisterConfirmed(), _fixture.RegisterConfirmed(), _fixture.RegisterConfirmed() };
            _fixture.LoginNewUser();
            var model = new ShareModel();

            var all = new List<string>();
            int count;
            int offset = 0;
            do
            {
                IEnumerable<string> page = model.GetContacts(out count, offset, 2);
                Assert.True(count >= 3);
                all.AddRange(page);
                offset += 2;
            }
            while (offset < count);

            Assert.Equal(count, all.Count);
            Assert.Subset(new HashSet<string>(all), new HashSet<string>(others));
        }

        [Fact]
        public void DeadServer_ThrowsIOException()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var link = new GetRegionLink(new DataAccess(new SSLTransportFactory { Server = "127.0.0.1", Port = port }));

            Assert.Throws<IOException>(() => link.Execute(null, null));
        }
    }
}
