/*
 * Base for connection transports. Subclasses connect, expose a stream, disconnect and set Server
 * and Port, while Dispose just calls Disconnect.
 */
using System;
using System.IO;

namespace Evdetec.DAL.Transport
{
    public abstract class Transport : ITransport, IDisposable
    {
        public abstract bool Connect();

        public abstract void Disconnect();

        public void Dispose()
        {
            Disconnect();
        }

        public abstract Stream GetStream();

        protected int Port { get; set; }

        protected string Server { get; set; }
    }
}
