/*
 * Holds the properties of one WMI network adapter object and writes them out as a tab-separated
 * row whose columns match GetHeader. Load copies each property from a ManagementObject. The
 * nullable numeric and boolean fields stay null when WMI supplies no value.
 */
using System;
using System.Management;
using System.Text;

namespace TELSALIA.Logic.OS.Management
{
    /// <summary>
    /// Since this is a struct, Load must be called on a variable; calling it on a copy, such as a
    /// value read through a property or indexer, loses the loaded values.
    /// </summary>
    struct NetworkAdapter
    {
        public string AdapterType { get; private set; }
        public string Caption { get; private set; }
        public string Description { get; private set; }
        public string DeviceID { get; private set; }
        public UInt32? Index { get; private set; }
        public UInt32? InterfaceIndex { get; private set; }
        public string MACAddress { get; private set; }
        public string Manufacturer { get; private set; }
        public string Name { get; private set; }
        public string NetConnectionID { get; private set; }
        public UInt16? NetConnectionStatus { get; private set; }
        public bool? NetEnabled { get; private set; }
        public bool? PhysicalAdapter { get; private set; }
        public UInt64? Speed { get; private set; }

        /// <summary>
        /// Each cast unboxes, so the WMI value's runtime type must match exactly; for example,
        /// Speed must arrive as a boxed UInt64, or an InvalidCastException is thrown.
        /// </summary>
        public void Load(ManagementObject mo)
        {
            AdapterType = (string)mo["AdapterType"];
            Caption = (string)mo["Caption"];
            Description = (string)mo["Description"];
            DeviceID = (string)mo["DeviceID"];
            Index = (UInt32?)mo["Index"];
            InterfaceIndex = (UInt32?)mo["InterfaceIndex"];
            MACAddress = (string)mo["MACAddress"];
            Manufacturer = (string)mo["Manufacturer"];
            Name = (string)mo["Name"];
            NetConnectionID = (string)mo["NetConnectionID"];
            NetConnectionStatus = (UInt16?)mo["NetConnectionStatus"];
            NetEnabled = (bool?)mo["NetEnabled"];
            PhysicalAdapter = (bool?)mo["PhysicalAdapter"];
            Speed = (UInt64?)mo["Speed"];
        }

        /// <summary>
        /// The header and each ToString row list the same fourteen columns in the same order, each
        /// followed by a tab, so a change to one needs the same change to the other.
        /// </summary>
        public static string GetHeader()
        {
            return "AdapterType\tCaption\tDescription\tDeviceID\tIndex\tInterfaceIndex\tMACAddress\tManufacturer\tName\tNetConnectionID\tNetConnectionStatus\tNetEnabled\tPhysicalAdapter\tSpeed\t";
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // A null value appends as empty text, because string concatenation treats null as
            // empty, so a missing value still keeps its column.
            foreach (var value in new object[] { AdapterType, Caption, Description, DeviceID, Index, InterfaceIndex, MACAddress, Manufacturer, Name, NetConnectionID, NetConnectionStatus, NetEnabled, PhysicalAdapter, Speed })
                sb.Append(value + "\t");
            return sb.ToString();
        }
    }
}
