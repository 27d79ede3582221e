using System.IO;

namespace Evdetec.DAL.Transport
{
    /// <summary>
    /// One connection to the server: open it, read and write its stream, close it.
    /// </summary>
    public interface ITransport
    {
        bool Connect();

        void Disconnect();

        Stream GetStream();
    }
}
