using System.IO;
using System.Text;
using Evdetec.DAL.Transport;

namespace Evdetec.DAL
{
    /// <summary>
    /// Sends one request line and reads one reply line over a connection of its own, so calls
    /// from several threads do not share any state.
    /// </summary>
    public class DataAccess
    {
        private static readonly Encoding _encoding = new UTF8Encoding(false);

        private readonly ITransportFactory _factory;

        public DataAccess(ITransportFactory factory)
        {
            _factory = factory;
        }

        #region Methods

        /// <summary>
        /// Throws IOException when the server cannot be reached or gives no reply.
        /// </summary>
        public string SendReceive(string request)
        {
            ITransport transport = _factory.CreateTransport();
            try
            {
                Stream stream = transport.Connect() ? transport.GetStream() : null;
                if (stream == null)
                {
                    throw new IOException("Can't connect to the server.");
                }

                byte[] data = _encoding.GetBytes(request + "\n");
                stream.Write(data, 0, data.Length);
                stream.Flush();

                string reply = new StreamReader(stream, _encoding).ReadLine();
                if (reply == null)
                {
                    throw new IOException("The server closed the connection without a reply.");
                }
                return reply;
            }
            finally
            {
                transport.Disconnect();
            }
        }

        #endregion
    }
}
