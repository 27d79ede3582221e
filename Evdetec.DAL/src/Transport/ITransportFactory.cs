namespace Evdetec.DAL.Transport
{
    /// <summary>
    /// Makes a fresh transport for every request.
    /// </summary>
    public interface ITransportFactory
    {
        ITransport CreateTransport();
    }
}
