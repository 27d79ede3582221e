/*
 * Supplies an SSL stream over TCP to the data layer. Connect starts an asynchronous connect on
 * SecureTcpClient and blocks on a reset event until OnClientConnectionAvailable stores the
 * SecureConnectionResults and signals. GetStream then hands out that result's stream, and
 * Disconnect closes it and drops the result. Server certificates pass only when the platform
 * reports no policy errors.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Evdetec.Communication.Util;

namespace Evdetec.DAL.Transport.SSL
{
    public class SSLTransport : Transport
    {
        /// <summary>
        /// A manual reset event keeps the signal set for the waiting Connect. Connect resets it
        /// before each attempt so that an earlier signal is not mistaken for the current one.
        /// </summary>
        private readonly ManualResetEvent _eventConnected = new ManualResetEvent(false);

        private SecureConnectionResults _connectionResult;
        private SecureTcpClient _secureTcpClient;

        public SSLTransport(string server, int port)
        {
            Server = server;
            Port = port;
            _secureTcpClient = new SecureTcpClient(OnClientConnectionAvailable,
                ValidateServerCertificate);
        }

        public override bool Connect()
        {
            try
            {
                _eventConnected.Reset();
                // IPAddress.Parse accepts only a literal address, so a host name throws here and
                // Connect returns false.
                _secureTcpClient.StartConnecting(Server, new IPEndPoint(IPAddress.Parse(Server), Port));

                // Waits up to 10 seconds; a result that holds an exception has no stream.
                return _eventConnected.WaitOne(10000) && _connectionResult.AsyncException == null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override void Disconnect()
        {
            if (_connectionResult != null)
            {
                if (_connectionResult.SecureStream != null)
                {
                    _connectionResult.SecureStream.Close();
                }
                _connectionResult = null;
            }
            _secureTcpClient.Close();
        }

        public override Stream GetStream()
        {
            if (_connectionResult == null)
            {
                return null;
            }
            return _connectionResult.SecureStream;
        }


        private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if ((sslPolicyErrors != SslPolicyErrors.None) && ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) != 0))
            {
                foreach (X509ChainStatus chainStatus in chain.ChainStatus)
                {
                    Debug.WriteLine(String.Format("Chain Status Information: {0}", chainStatus.StatusInformation));
                }
            }

            // Any policy error, including a name mismatch or a chain failure, rejects the
            // certificate; chain details are only written to debug output.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        private void OnClientConnectionAvailable(object sender, SecureConnectionResults args)
        {
            _connectionResult = args;
            _eventConnected.Set();
        }


    }
}
