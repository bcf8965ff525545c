/*
 * Tells whether the machine is online: at least one network interface is up.
 */
using System.Net.NetworkInformation;

namespace Ralbevel.InternetUtils
{
    public static class NetworkStatus
    {
        public static bool IsConnectedToInternet
        {
            get { return NetworkInterface.GetIsNetworkAvailable(); }
        }
    }
}
