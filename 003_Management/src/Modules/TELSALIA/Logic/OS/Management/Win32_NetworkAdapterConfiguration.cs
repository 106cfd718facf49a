/*
 * Reads network adapter settings through WMI (Windows Management Instrumentation) and writes them
 * out as tab-separated rows. It can also switch an interface between DHCP and static addressing by
 * running netsh commands. `GetList` methods enumerate the WMI classes whose names are built from
 * the struct names, and each instance is copied into a struct through `Load`.
 * `NetworkAdapterSetting` follows the `Element` and `Setting` paths of each association instance
 * and loads both objects at the same time. Each `GetHeader` and its `ToString` must list the same
 * columns in the same order so that a header row lines up with its data rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CtxLog;

namespace TELSALIA.Logic.OS.Management
{
    struct NetworkAdapterConfiguration
    {
        /*
        AlternateTCPKeepAliveInterval
        AlternateTCPKeepAliveTime
        AlternateTCPKeepAlivesEnabled
        ArpAlwaysSourceRoute^
        ArpUseEtherSNAP^
        Caption
        DatabasePath^
        DeadGWDetectEnabled^
        DefaultIPGateway^
        DefaultTOS^
        DefaultTTL^
        Description
        DHCPEnabled
        DHCPLeaseExpires
        DHCPLeaseObtained
        DHCPServer
        DNSDomain
        DNSDomainSuffixSearchOrder^
        DNSEnabledForWINSResolution
        DNSHostName
        DNSServerSearchOrder^
        DomainDNSRegistrationEnabled^
        ForwardBufferMemory^
        FullDNSRegistrationEnabled
        GatewayCostMetric^
        IGMPLevel^
        Index
        InterfaceIndex *
        IPAddress^
        IPConnectionMetric^
        IPEnabled
        IPFilterSecurityEnabled^
        IPPortSecurityEnabled^
        IPSecPermitIPProtocols^
        IPSecPermitTCPPorts^
        IPSecPermitUDPPorts^
        IPSubnet^
        IPUseZeroBroadcast^
        IPXAddress^
        IPXEnabled
        IPXFrameType^
        IPXMediaType^
        IPXNetworkNumber^
        IPXVirtualNetNumber
        KeepAliveInterval
        KeepAliveTime
        MACAddress *
        MTU^
        NumForwardPackets^
        PMTUBHDetectEnabled^
        PMTUDiscoveryEnabled^
        ServiceName
        SettingID
        TcpipNetbiosOptions
        TcpMaxConnectRetransmissions^
        TcpMaxDataRetransmissions^
        TcpNumConnections^
        TcpUseRFC1122UrgentPointer^
        TcpWindowSize^
        WINSEnableLMHostsLookup
        WINSHostLookupFile
        WINSPrimaryServer
        WINSScopeID
        WINSSecondaryServer
        */
        public bool? ArpAlwaysSourceRoute { get; private set; }
        /// <summary>
        /// Each nullable or array property stays null when the WMI property comes back null. So a
        /// missing value stays distinguishable from false or zero.
        /// </summary>
        public bool? ArpUseEtherSNAP { get; private set; }
        public string Caption { get; private set; }
        public string DatabasePath { get; private set; }
        public bool? DeadGWDetectEnabled { get; private set; }
        public string[] DefaultIPGateway { get; private set; }
        public Byte? DefaultTOS { get; private set; }
        public Byte? DefaultTTL { get; private set; }
        public string Description { get; private set; }
        public bool? DHCPEnabled { get; private set; }
        public string DHCPLeaseExpires { get; private set; }
        public string DHCPLeaseObtained { get; private set; }
        public string DHCPServer { get; private set; }
        public string DNSDomain { get; private set; }
        public string[] DNSDomainSuffixSearchOrder { get; private set; }
        public bool? DNSEnabledForWINSResolution { get; private set; }
        public string DNSHostName { get; private set; }
        public string[] DNSServerSearchOrder { get; private set; }
        public bool? DomainDNSRegistrationEnabled { get; private set; }
        public UInt32? ForwardBufferMemory { get; private set; }
        public bool? FullDNSRegistrationEnabled { get; private set; }
        public UInt16[] GatewayCostMetric { get; private set; }
        public Byte? IGMPLevel { get; private set; }
        public UInt32? Index { get; private set; }
        public UInt32? InterfaceIndex { get; private set; }
        public string[] IPAddress { get; private set; }
        public UInt32? IPConnectionMetric { get; private set; }
        public bool? IPEnabled { get; private set; }
        public bool? IPFilterSecurityEnabled { get; private set; }
        public bool? IPPortSecurityEnabled { get; private set; }
        public string[] IPSecPermitIPProtocols { get; private set; }
        public string[] IPSecPermitTCPPorts { get; private set; }
        public string[] IPSecPermitUDPPorts { get; private set; }
        public string[] IPSubnet { get; private set; }
        public bool? IPUseZeroBroadcast { get; private set; }
        public string IPXAddress { get; private set; }
        public bool? IPXEnabled { get; private set; }
        public UInt32[] IPXFrameType { get; private set; }
        public UInt32? IPXMediaType { get; private set; }
        public string[] IPXNetworkNumber { get; private set; }
        public string IPXVirtualNetNumber { get; private set; }
        public UInt32? KeepAliveInterval { get; private set; }
        public UInt32? KeepAliveTime { get; private set; }
        public string MACAddress { get; private set; }
        public UInt32? MTU { get; private set; }
        public UInt32? NumForwardPackets { get; private set; }
        public bool? PMTUBHDetectEnabled { get; private set; }
        public bool? PMTUDiscoveryEnabled { get; private set; }
        public string ServiceName { get; private set; }
        public string SettingID { get; private set; }
        public UInt32? TcpipNetbiosOptions { get; private set; }
        public UInt32? TcpMaxConnectRetransmissions { get; private set; }
        public UInt32? TcpMaxDataRetransmissions { get; private set; }
        public UInt32? TcpNumConnections { get; private set; }
        public bool? TcpUseRFC1122UrgentPointer { get; private set; }
        public UInt16? TcpWindowSize { get; private set; }
        public bool? WINSEnableLMHostsLookup { get; private set; }
        public string WINSHostLookupFile { get; private set; }
        public string WINSPrimaryServer { get; private set; }
        public string WINSScopeID { get; private set; }
        public string WINSSecondaryServer { get; private set; }

        /// <summary>
        /// Chaining to `this()` zero-initialises every auto-property backing field first. Without
        /// it, the struct constructor could not call the instance method `Load` before all fields
        /// are assigned.
        /// </summary>
        public NetworkAdapterConfiguration(ManagementObject mo) : this()
        {
            Load(mo);
        }

        /// <summary>
        /// Copies every property straight from the management object by its WMI name. The indexer
        /// returns a boxed value, so each cast must match the boxed type exactly. A property whose
        /// boxed type differs from the cast (for example a `UInt16` read as `UInt32?`) throws
        /// `InvalidCastException` when it is unboxed, while null becomes a null nullable or a null
        /// array. Calling `Load` again overwrites every property, so nothing from an earlier load
        /// survives.
        /// </summary>
        public void Load(ManagementObject mo)
        {
            ArpAlwaysSourceRoute = (bool?)mo["ArpAlwaysSourceRoute"];
            ArpUseEtherSNAP = (bool?)mo["ArpUseEtherSNAP"];
            Caption = (string)mo["Caption"];
            DatabasePath = (string)mo["DatabasePath"];
            DeadGWDetectEnabled = (bool?)mo["DeadGWDetectEnabled"];
            // Array-valued WMI properties are cast to typed arrays, and a null value gives a null
            // array rather than an empty one. `ToString` relies on this by checking these arrays
            // for null before joining them.
            DefaultIPGateway = (string[])mo["DefaultIPGateway"];
            DefaultTOS = (Byte?)mo["DefaultTOS"];
            DefaultTTL = (Byte?)mo["DefaultTTL"];
            Description = (string)mo["Description"];
            DHCPEnabled = (bool?)mo["DHCPEnabled"];
            DHCPLeaseExpires = (string)mo["DHCPLeaseExpires"];
            DHCPLeaseObtained = (string)mo["DHCPLeaseObtained"];
            DHCPServer = (string)mo["DHCPServer"];
            DNSDomain = (string)mo["DNSDomain"];
            DNSDomainSuffixSearchOrder = (string[])mo["DNSDomainSuffixSearchOrder"];
            DNSEnabledForWINSResolution = (bool?)mo["DNSEnabledForWINSResolution"];
            DNSHostName = (string)mo["DNSHostName"];
            DNSServerSearchOrder = (string[])mo["DNSServerSearchOrder"];
            DomainDNSRegistrationEnabled = (bool?)mo["DomainDNSRegistrationEnabled"];
            ForwardBufferMemory = (UInt32?)mo["ForwardBufferMemory"];
            FullDNSRegistrationEnabled = (bool?)mo["FullDNSRegistrationEnabled"];
            GatewayCostMetric = (UInt16[])mo["GatewayCostMetric"];
            IGMPLevel = (Byte?)mo["IGMPLevel"];
            Index = (UInt32?)mo["Index"];
            InterfaceIndex = (UInt32?)mo["InterfaceIndex"];
            IPAddress = (string[])mo["IPAddress"];
            IPConnectionMetric = (UInt32?)mo["IPConnectionMetric"];
            IPEnabled = (bool?)mo["IPEnabled"];
            IPFilterSecurityEnabled = (bool?)mo["IPFilterSecurityEnabled"];
            IPPortSecurityEnabled = (bool?)mo["IPPortSecurityEnabled"];
            IPSecPermitIPProtocols = (string[])mo["IPSecPermitIPProtocols"];
            IPSecPermitTCPPorts = (string[])mo["IPSecPermitTCPPorts"];
            IPSecPermitUDPPorts = (string[])mo["IPSecPermitUDPPorts"];
            IPSubnet = (string[])mo["IPSubnet"];
            IPUseZeroBroadcast = (bool?)mo["IPUseZeroBroadcast"];
            IPXAddress = (string)mo["IPXAddress"];
            IPXEnabled = (bool?)mo["IPXEnabled"];
            IPXFrameType = (UInt32[])mo["IPXFrameType"];
            IPXMediaType = (UInt32?)mo["IPXMediaType"];
            IPXNetworkNumber = (string[])mo["IPXNetworkNumber"];
            IPXVirtualNetNumber = (string)mo["IPXVirtualNetNumber"];
            KeepAliveInterval = (UInt32?)mo["KeepAliveInterval"];
            KeepAliveTime = (UInt32?)mo["KeepAliveTime"];
            MACAddress = (string)mo["MACAddress"];
            MTU = (UInt32?)mo["MTU"];
            NumForwardPackets = (UInt32?)mo["NumForwardPackets"];
            PMTUBHDetectEnabled = (bool?)mo["PMTUBHDetectEnabled"];
            PMTUDiscoveryEnabled = (bool?)mo["PMTUDiscoveryEnabled"];
            ServiceName = (string)mo["ServiceName"];
            SettingID = (string)mo["SettingID"];
            TcpipNetbiosOptions = (UInt32?)mo["TcpipNetbiosOptions"];
            TcpMaxConnectRetransmissions = (UInt32?)mo["TcpMaxConnectRetransmissions"];
            TcpMaxDataRetransmissions = (UInt32?)mo["TcpMaxDataRetransmissions"];
            TcpNumConnections = (UInt32?)mo["TcpNumConnections"];
            TcpUseRFC1122UrgentPointer = (bool?)mo["TcpUseRFC1122UrgentPointer"];
            TcpWindowSize = (UInt16?)mo["TcpWindowSize"];
            WINSEnableLMHostsLookup = (bool?)mo["WINSEnableLMHostsLookup"];
            WINSHostLookupFile = (string)mo["WINSHostLookupFile"];
            WINSPrimaryServer = (string)mo["WINSPrimaryServer"];
            WINSScopeID = (string)mo["WINSScopeID"];
            WINSSecondaryServer = (string)mo["WINSSecondaryServer"];
        }

        /// <summary>
        /// Builds the column-name row for the tab-separated output, one name per property and each
        /// followed by a tab, so the row ends with a trailing tab. The names and their order must
        /// match `ToString` exactly. Adding, removing or reordering a property means changing both
        /// methods, or every later column shifts under the wrong heading.
        /// </summary>
        public static string GetHeader()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("ArpAlwaysSourceRoute\t");
            sb.Append("ArpUseEtherSNAP\t");
            sb.Append("Caption\t");
            sb.Append("DatabasePath\t");
            sb.Append("DeadGWDetectEnabled\t");
            sb.Append("DefaultIPGateway\t");
            sb.Append("DefaultTOS\t");
            sb.Append("DefaultTTL\t");
            sb.Append("Description\t");
            sb.Append("DHCPEnabled\t");
            sb.Append("DHCPLeaseExpires\t");
            sb.Append("DHCPLeaseObtained\t");
            sb.Append("DHCPServer\t");
            sb.Append("DNSDomain\t");
            sb.Append("DNSDomainSuffixSearchOrder\t");
            sb.Append("DNSEnabledForWINSResolution\t");
            sb.Append("DNSHostName\t");
            sb.Append("DNSServerSearchOrder\t");
            sb.Append("DomainDNSRegistrationEnabled\t");
            sb.Append("ForwardBufferMemory\t");
            sb.Append("FullDNSRegistrationEnabled\t");
            sb.Append("GatewayCostMetric\t");
            sb.Append("IGMPLevel\t");
            sb.Append("Index\t");
            sb.Append("InterfaceIndex\t");
            sb.Append("IPAddress\t");
            sb.Append("IPConnectionMetric\t");
            sb.Append("IPEnabled\t");
            sb.Append("IPFilterSecurityEnabled\t");
            sb.Append("IPPortSecurityEnabled\t");
            sb.Append("IPSecPermitIPProtocols\t");
            sb.Append("IPSecPermitTCPPorts\t");
            sb.Append("IPSecPermitUDPPorts\t");
            sb.Append("IPSubnet\t");
            sb.Append("IPUseZeroBroadcast\t");
            sb.Append("IPXAddress\t");
            sb.Append("IPXEnabled\t");
            sb.Append("IPXFrameType\t");
            sb.Append("IPXMediaType\t");
            sb.Append("IPXNetworkNumber\t");
            sb.Append("IPXVirtualNetNumber\t");
            sb.Append("KeepAliveInterval\t");
            sb.Append("KeepAliveTime\t");
            sb.Append("MACAddress\t");
            sb.Append("MTU\t");
            sb.Append("NumForwardPackets\t");
            sb.Append("PMTUBHDetectEnabled\t");
            sb.Append("PMTUDiscoveryEnabled\t");
            sb.Append("ServiceName\t");
            sb.Append("SettingID\t");
            sb.Append("TcpipNetbiosOptions\t");
            sb.Append("TcpMaxConnectRetransmissions\t");
            sb.Append("TcpMaxDataRetransmissions\t");
            sb.Append("TcpNumConnections\t");
            sb.Append("TcpUseRFC1122UrgentPointer\t");
            sb.Append("TcpWindowSize\t");
            sb.Append("WINSEnableLMHostsLookup\t");
            sb.Append("WINSHostLookupFile\t");
            sb.Append("WINSPrimaryServer\t");
            sb.Append("WINSScopeID\t");
            sb.Append("WINSSecondaryServer\t");

            return sb.ToString();
        }

        /// <summary>
        /// Writes one data row in the same column order as `GetHeader`. Nullable values are
        /// concatenated with a string, so a null prints as an empty cell and a bool prints as
        /// "True" or "False".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(ArpAlwaysSourceRoute + "\t");
            sb.Append(ArpUseEtherSNAP + "\t");
            sb.Append(Caption + "\t");
            sb.Append(DatabasePath + "\t");
            sb.Append(DeadGWDetectEnabled + "\t");
            sb.Append(((DefaultIPGateway == null) ? "" : string.Join(";", DefaultIPGateway)) + "\t");
            sb.Append(DefaultTOS + "\t");
            sb.Append(DefaultTTL + "\t");
            sb.Append(Description + "\t");
            sb.Append(DHCPEnabled + "\t");
            sb.Append(DHCPLeaseExpires + "\t");
            sb.Append(DHCPLeaseObtained + "\t");
            sb.Append(DHCPServer + "\t");
            sb.Append(DNSDomain + "\t");
            sb.Append(((DNSDomainSuffixSearchOrder == null) ? "" : string.Join(";", DNSDomainSuffixSearchOrder)) + "\t");
            sb.Append(DNSEnabledForWINSResolution + "\t");
            sb.Append(DNSHostName + "\t");
            sb.Append(((DNSServerSearchOrder == null) ? "" : string.Join(";", DNSServerSearchOrder)) + "\t");
            sb.Append(DomainDNSRegistrationEnabled + "\t");
            sb.Append(ForwardBufferMemory + "\t");
            sb.Append(FullDNSRegistrationEnabled + "\t");
            sb.Append(((GatewayCostMetric == null) ? "" : string.Join(";", GatewayCostMetric)) + "\t");
            sb.Append(IGMPLevel + "\t");
            sb.Append(Index + "\t");
            sb.Append(InterfaceIndex + "\t");
            sb.Append(((IPAddress == null) ? "" : string.Join(";", IPAddress)) + "\t");
            sb.Append(IPConnectionMetric + "\t");
            sb.Append(IPEnabled + "\t");
            sb.Append(IPFilterSecurityEnabled + "\t");
            sb.Append(IPPortSecurityEnabled + "\t");
            sb.Append(((IPSecPermitIPProtocols == null) ? "" : string.Join(";", IPSecPermitIPProtocols)) + "\t");
            sb.Append(((IPSecPermitTCPPorts == null) ? "" : string.Join(";", IPSecPermitTCPPorts)) + "\t");
            sb.Append(((IPSecPermitUDPPorts == null) ? "" : string.Join(";", IPSecPermitUDPPorts)) + "\t");
            sb.Append(((IPSubnet == null) ? "" : string.Join(";", IPSubnet)) + "\t");
            sb.Append(IPUseZeroBroadcast + "\t");
            sb.Append(IPXAddress + "\t");
            sb.Append(IPXEnabled + "\t");
            sb.Append(((IPXFrameType == null) ? "" : string.Join(";", IPXFrameType)) + "\t");
            sb.Append(IPXMediaType + "\t");
            sb.Append(((IPXNetworkNumber == null) ? "" : string.Join(";", IPXNetworkNumber)) + "\t");
            sb.Append(IPXVirtualNetNumber + "\t");
            sb.Append(KeepAliveInterval + "\t");
            sb.Append(KeepAliveTime + "\t");
            sb.Append(MACAddress + "\t");
            sb.Append(MTU + "\t");
            sb.Append(NumForwardPackets + "\t");
            sb.Append(PMTUBHDetectEnabled + "\t");
            sb.Append(PMTUDiscoveryEnabled + "\t");
            sb.Append(ServiceName + "\t");
            sb.Append(SettingID + "\t");
            sb.Append(TcpipNetbiosOptions + "\t");
            sb.Append(TcpMaxConnectRetransmissions + "\t");
            sb.Append(TcpMaxDataRetransmissions + "\t");
            sb.Append(TcpNumConnections + "\t");
            sb.Append(TcpUseRFC1122UrgentPointer + "\t");
            sb.Append(TcpWindowSize + "\t");
            sb.Append(WINSEnableLMHostsLookup + "\t");
            sb.Append(WINSHostLookupFile + "\t");
            sb.Append(WINSPrimaryServer + "\t");
            sb.Append(WINSScopeID + "\t");
            sb.Append(WINSSecondaryServer + "\t");

            return sb.ToString();
        }
    }

    /// <summary>
    /// Holds the static entry points that list adapter configurations and apply new address
    /// settings to one interface.
    /// </summary>
    class Win32_NetworkAdapterConfiguration
    {
        /// <summary>
        /// The WMI class name comes from `nameof` on the struct, so renaming
        /// `NetworkAdapterConfiguration` changes which WMI class is queried. `ToList` runs inside
        /// the `using` scope, so every instance is loaded before the collection and class are
        /// disposed. `AsParallel` without `AsOrdered` gives no guarantee that the list keeps WMI's
        /// enumeration order.
        /// </summary>
        public static List<NetworkAdapterConfiguration> GetList()
        {
            using ManagementClass managementClass = new ManagementClass($"Win32_{nameof(NetworkAdapterConfiguration)}");
            using ManagementObjectCollection instances = managementClass.GetInstances();

            return instances
                .AsParallel()
                .Cast<ManagementObject>()
                .Select(x => { return new NetworkAdapterConfiguration(x); })
                .ToList();
        }

        /// <summary>
        /// The public entry point forwards all arguments unchanged to the netsh-based
        /// implementation.
        /// </summary>
        public static void Set(uint interfaceIndex, bool dhcp, string ipAddress, string subnetMask, string gateway, string dns)
        {
            ShellSet(interfaceIndex, dhcp, ipAddress, subnetMask, gateway, dns);
        }

        private static bool IsSafeArgument(string value)
        {
            return value == null || Regex.IsMatch(value, @"^[0-9A-Za-z.:,%]*$");
        }

        // https://social.technet.microsoft.com/Forums/windows/en-US/acf2f856-1a01-44ec-987d-57fde7ccf407/program-to-change-ipsubnet-and-default-gateway-on-laptop?forum=w7itprogeneral
        // https://ss64.com/nt/netsh-interface-ip.html
        private static void ShellSet(uint interfaceIndex, bool dhcp, string ipAddress, string subnetMask, string gateway, string dns)
        {
            // The numeric interface index is passed as the netsh `name` value. Each prefix is
            // shared by the DHCP and static branches below.
            string setAddressCommand = $"netsh interface ip set address name={interfaceIndex}";
            string setDnsCommand = $"netsh interface ip set dns name={interfaceIndex}";

            // Holds whatever `CommandLine.Run` returns for each command. The value is only logged
            // and never checked, so a failing first command does not stop the second one from
            // running.
            int res;

            // In DHCP mode, the address and the DNS are both switched to DHCP, one command after
            // the other. The other string arguments are ignored and not validated.
            if (dhcp)
            {
                res = CommandLine.Run($@"{setAddressCommand} dhcp");
                Log.WriteLine(Log.Level.Info, $"Return: {res}");

                res = CommandLine.Run($@"{setDnsCommand} dhcp");
                Log.WriteLine(Log.Level.Info, $"Return: {res}");
            }
            else
            {
                // Any argument that fails the character check aborts the whole static change
                // before either command runs, so the address and the DNS are never left
                // half-applied by this method. A null argument passes the check and is
                // interpolated as empty text into the command line.
                if (!IsSafeArgument(ipAddress) || !IsSafeArgument(subnetMask) || !IsSafeArgument(gateway) || !IsSafeArgument(dns))
                {
                    Log.WriteLine(Log.Level.Info, "Invalid network argument");
                    return;
                }

                // The values are placed into the command in the positional order address, mask,
                // gateway, followed by a literal 1. Swapping `ipAddress` and `subnetMask` at the
                // call site would therefore swap them on the adapter.
                res = CommandLine.Run($@"{setAddressCommand} static {ipAddress} {subnetMask} {gateway} 1");
                Log.WriteLine(Log.Level.Info, $"Return: {res}");

                // This is used to set the DNS server after adapter set to static "address".
                res = CommandLine.Run($@"{setDnsCommand} static {dns}");
                Log.WriteLine(Log.Level.Info, $"Return: {res}");
            }
        }
    }

    /// <summary>
    /// Pairs an adapter with its configuration by resolving the two object paths that a WMI
    /// association instance carries.
    /// </summary>
    struct NetworkAdapterSetting
    {
        /// <summary>
        /// `Element` holds the adapter loaded from the association's `Element` path, and `Setting`
        /// holds its configuration loaded from the `Setting` path.
        /// </summary>
        public NetworkAdapter Element { get; private set; }
        public NetworkAdapterConfiguration Setting { get; private set; }

        /// <summary>
        /// Both local structs are captured by the lambdas as variables rather than copies. So the
        /// `Load` calls inside `Parallel.Invoke` mutate these locals, and the results are visible
        /// once `Invoke` returns.
        /// </summary>
        public NetworkAdapterSetting(ManagementObject mo) : this()
        {
            NetworkAdapter element = new NetworkAdapter();
            NetworkAdapterConfiguration setting = new NetworkAdapterConfiguration();

            // The two path lookups run in parallel, and `Parallel.Invoke` blocks until both
            // finish. An exception in either one surfaces here as an `AggregateException`, and the
            // constructor then does not complete.
            Parallel.Invoke(() =>
            {
                using ManagementObject elementObject = new ManagementObject((string)mo["Element"]);
                element.Load(elementObject);

            }, () =>
            {
                using ManagementObject settingObject = new ManagementObject((string)mo["Setting"]);
                setting.Load(settingObject);
            });

            // The properties are assigned only after both loads finish. Assigning them inside the
            // lambdas is not possible, because a struct constructor's lambdas cannot capture
            // `this`.
            Element = element;
            Setting = setting;
        }

        /// <summary>
        /// The adapter columns come first, then a `*****` separator column, then the configuration
        /// columns. `ToString` emits the same layout, so each part keeps its own trailing tab.
        /// </summary>
        public static string GetHeader()
        {
            return NetworkAdapter.GetHeader() + "*****\t" + NetworkAdapterConfiguration.GetHeader();
        }

        public override string ToString()
        {
            return Element.ToString() + "*****\t" + Setting.ToString();
        }
    }

    /// <summary>
    /// Lists the associations between adapters and their configurations as combined rows.
    /// </summary>
    class Win32_NetworkAdapterSetting
    {
        /// <summary>
        /// Each association instance triggers two more WMI lookups in its constructor, so the cost
        /// grows with the number of instances. As with the configuration list, disposal happens
        /// only after `ToList` has loaded everything, and the result order is not guaranteed.
        /// </summary>
        public static List<NetworkAdapterSetting> GetList()
        {
            using ManagementClass managementClass = new ManagementClass($"Win32_{nameof(NetworkAdapterSetting)}");
            using ManagementObjectCollection instances = managementClass.GetInstances();

            return instances
                .AsParallel()
                .Cast<ManagementObject>()
                .Select(x => { return new NetworkAdapterSetting(x); })
                .ToList();
        }
    }
}
