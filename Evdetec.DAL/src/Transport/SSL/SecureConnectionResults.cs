/*
 * Carries the outcome of one secure connect attempt. Each constructor sets exactly one of the
 * stream or the exception and leaves the other null, so callers check AsyncException before using
 * SecureStream. Neither value can change after construction.
 */
using System;
using System.Net.Security;

namespace Evdetec.DAL.Transport.SSL
{
    public class SecureConnectionResults
    {
        private Exception    asyncException;
        private SslStream    secureStream;

        internal SecureConnectionResults(SslStream sslStream)
        {
            this.secureStream = sslStream;
        }

        internal SecureConnectionResults(Exception exception)
        {
            this.asyncException = exception;
        }

        public Exception AsyncException
        {
            get
            {
                return this.asyncException;
            }
        }

        /// <summary>
        /// ssl stream
        /// </summary>
        public SslStream SecureStream
        {
            get
            {
                return this.secureStream;
            }
        }
    }
}
