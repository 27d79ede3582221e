using System;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;
using Evdetec.DAL.Transport.SSL;

namespace Evdetec.Communication.Util
{
    /// <summary>
    /// Called once per StartConnecting with either the authenticated stream or the failure.
    /// </summary>
    public delegate void SecureConnectionResultsCallback(object sender, SecureConnectionResults args);

    /// <summary>
    /// Opens a TCP connection and authenticates it as a TLS client in the background.
    /// </summary>
    public class SecureTcpClient
    {
        private readonly SecureConnectionResultsCallback _connectionCallback;
        private readonly RemoteCertificateValidationCallback _validationCallback;
        private readonly object _sync = new object();
        private TcpClient _client;

        public SecureTcpClient(SecureConnectionResultsCallback connectionCallback, RemoteCertificateValidationCallback validationCallback)
        {
            _connectionCallback = connectionCallback;
            _validationCallback = validationCallback;
        }

        #region Methods

        /// <summary>
        /// Returns at once; a new TcpClient is used for each call.
        /// </summary>
        public void StartConnecting(string remoteHostName, IPEndPoint remoteEndPoint)
        {
            var client = new TcpClient(remoteEndPoint.AddressFamily);
            lock (_sync)
            {
                _client = client;
            }
            // A thread of its own: callers often wait for the result on a pool thread, and a
            // pool task queued behind them could miss SSLTransport's 10 s wait.
            new Thread(() => Connect(client, remoteHostName, remoteEndPoint)) { IsBackground = true }.Start();
        }

        public void Close()
        {
            lock (_sync)
            {
                if (_client != null)
                {
                    _client.Close();
                    _client = null;
                }
            }
        }

        private void Connect(TcpClient client, string remoteHostName, IPEndPoint remoteEndPoint)
        {
            SecureConnectionResults result;
            try
            {
                client.Connect(remoteEndPoint);
                var sslStream = new SslStream(client.GetStream(), false, _validationCallback);
                try
                {
                    sslStream.AuthenticateAsClient(remoteHostName);
                }
                catch
                {
                    sslStream.Close();
                    throw;
                }
                result = new SecureConnectionResults(sslStream);
            }
            catch (Exception exception)
            {
                client.Close();
                result = new SecureConnectionResults(exception);
            }
            _connectionCallback(this, result);
        }

        #endregion
    }
}
