using System;
using System.Net;

namespace com.priroza.udpconfigc.Services
{
    /// <summary>
    /// Resolves host names with a time limit, so that a slow name server cannot hold up the caller.
    /// </summary>
    public static class AsyncDnsResolver
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(3);

        /// <summary>
        /// Throws when the name does not resolve within the time limit.
        /// </summary>
        public static IPHostEntry GetHostEntry(string host)
        {
            IAsyncResult asyncResult = Dns.BeginGetHostEntry(host, null, null);
            if (!asyncResult.AsyncWaitHandle.WaitOne(Timeout))
            {
                throw new TimeoutException(String.Format("could not resolve {0} in time", host));
            }
            return Dns.EndGetHostEntry(asyncResult);
        }
    }
}
