/*
 * Part of the plain Android stand-in (see README): host name lookup, handed on to .NET's DNS
 * resolver. A name that does not resolve throws UnknownHostException, as Java does.
 */
using System.Net;
using System.Net.Sockets;

namespace Java.Net
{
    public class InetAddress : Java.Lang.Object
    {
        private readonly IPAddress _address;

        private InetAddress(IPAddress address)
        {
            _address = address;
        }

        public static InetAddress GetByName(string host)
        {
            try
            {
                var addresses = Dns.GetHostAddresses(host ?? "localhost");
                if (addresses.Length == 0)
                {
                    throw new UnknownHostException(host);
                }
                return new InetAddress(addresses[0]);
            }
            catch (SocketException)
            {
                throw new UnknownHostException(host);
            }
        }

        public override string ToString() => "/" + _address;
    }

    public class UnknownHostException : Java.IO.IOException
    {
        public UnknownHostException(string host) : base(host)
        {
        }
    }
}
