/*
 * Checks that a link aimed at a port with no listener fails with IOException.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using Evdetec.DAL;
using Evdetec.DAL.Links;
using Evdetec.DAL.Transport.SSL;
using Xunit;

namespace Evdetec.Tests.DAL
{
    public class TransportErrorTests
    {
        [Fact]
        public void DeadServer_ThrowsIOException()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Port 0 lets the system choose a free port. Stopping the listener at once leaves
            // nothing listening there, so the connection is refused.
            listener.Stop();
            var link = new GetRegionLink(new DataAccess(new SSLTransportFactory { Server = "127.0.0.1", Port = port }));

            Assert.Throws<IOException>(() => link.Execute(null, null));
        }
    }
}
