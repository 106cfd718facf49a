/*
 * Extends the product descriptor with client, server and remote scan server names, read from the
 * same ProductInfo key in one pass along with the base values.
 */
using Microsoft.Win32;

namespace VelnoTia
{
    public class VelnoTiaProductWideSystem : VelnoTiaProduct
    {
        private string clientName;
        private string serverName;
        private string remoteScanServerName;

        internal VelnoTiaProductWideSystem(RegistryView registryView, string key, string product, string brand, string url)
            : base(registryView, key, product, brand, url)
        {
            // Defaults come from the constructor's product argument, not the registry name. A
            // product of "X" gives "X CLIENT".
            clientName = product + " CLIENT";
            serverName = product + " SERVER";
            remoteScanServerName = product + " REMOTE SERVER";
        }

        protected override void ReadProductInfo(RegistryKey regKey)
        {
            // Runs the base reads first so that every value comes from one opening of the key. The
            // three accessors below share the base class's read-once flag.
            base.ReadProductInfo(regKey);
            clientName = (string)regKey.GetValue("Client", clientName);
            serverName = (string)regKey.GetValue("Server", serverName);
            remoteScanServerName = (string)regKey.GetValue("RemoteScanServer", remoteScanServerName);
        }

        public string ClientName
        {
            get
            {
                ReadProductInfoIfNecessary();
                return clientName;
            }
        }
        public string ServerName
        {
            get
            {
                ReadProductInfoIfNecessary();
                return serverName;
            }
        }
        public string RemoteScanServerName
        {
            get
            {
                ReadProductInfoIfNecessary();
                return remoteScanServerName;
            }
        }
    }
}
