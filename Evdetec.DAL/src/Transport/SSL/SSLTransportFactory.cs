namespace Evdetec.DAL.Transport.SSL
{
    /// <summary>
    /// Makes SSL transports to Server:Port; Server must be an IP literal.
    /// </summary>
    public class SSLTransportFactory : ITransportFactory
    {
        public string Server { get; set; }

        public int Port { get; set; }

        public ITransport CreateTransport()
        {
            return new SSLTransport(Server, Port);
        }
    }
}
