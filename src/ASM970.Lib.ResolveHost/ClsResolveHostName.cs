using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace ASM970.Lib.ResolveHost
{
    /// <summary>
    /// Resolves a host name to an IPv4 address.
    /// </summary>
    public class ClsResolveHostName
    {
        /// <summary>
        /// Resolves a host name.
        /// </summary>
        /// <param name="host">Host name or IP address</param>
        /// <param name="timeoutMs">Time-out of the look-up (ms)</param>
        /// <param name="ip">IP address (an IP address as it is, else the first IPv4 address of the host)</param>
        /// <returns>
        /// true: resolved
        /// false: empty name, failed look-up or time-out
        /// </returns>
        public bool ResolveHostName(string host, int timeoutMs, ref string ip)
        {
            if (string.IsNullOrEmpty(host))
            {
                return false;
            }

            IPAddress address;
            if (IPAddress.TryParse(host, out address))
            {
                ip = host;
                return true;
            }

            try
            {
                Task<IPAddress[]> lookup = Dns.GetHostAddressesAsync(host);
                if (!lookup.Wait(timeoutMs))
                {
                    return false;
                }
                foreach (IPAddress hostAddress in lookup.Result)
                {
                    if (hostAddress.AddressFamily == AddressFamily.InterNetwork)
                    {
                        ip = hostAddress.ToString();
                        return true;
                    }
                }
            }
            catch (AggregateException)
            {
                // failed look-up
            }
            catch (SocketException)
            {
                // failed look-up
            }
            catch (ArgumentException)
            {
                // invalid host name
            }
            return false;
        }
    }
}
