/*
 * Fills an APITorriroSystemDataModel with machine and install details: OS version and culture,
 * product, version with build, UI language, processor count, and CPU names and installed RAM. The
 * CPU and RAM values come from WMI queries run synchronously while Fill executes.
 */
using System.Management;
using TELSALIA.Logic.OS;
using Scan.DataTypes;
using Scan.Settings;

namespace Scan.ExtensionMethods;

public static class TorriroSystemDataModelExtensions
{
    public static void Fill(this APITorriroSystemDataModel data, SystemSettings system)
    {
        data.GUID = system.GUID;
        data.OS = Environment.OSVersion.ToString();
        data.OSLanguage = Culture.OSCulture.Name;
        data.Product = InstallSettings.Product;
        // Version and build are combined as "<version> (build <build>)".
        data.ProgramVersion = InstallSettings.Version + " (build " + InstallSettings.Build + ")";
        data.ProgramLanguage = Culture.UICulture.Name;
        data.CpuCount = Environment.ProcessorCount;
        data.CpuName = GetCpuName();
        data.RamGB = GetRamGB();
    }


    private static string GetCpuName()
    {
        var cpuNames = new List<string>();
        using var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Processor");
        using var results = searcher.Get();
        // Each processor entry adds its name, so a machine with two sockets yields two names
        // joined by ";".
        foreach (var mo in results.Cast<ManagementObject>())
        {
            using (mo)
                cpuNames.Add(mo["Name"].ToString() ?? "");
        }

        return string.Join(";", cpuNames);
    }

    private static string GetRamGB()
    {
        long totalCapacity = 0;
        using var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT Capacity FROM Win32_PhysicalMemory");
        using var results = searcher.Get();
        foreach (var mo in results.Cast<ManagementObject>())
        {
            using (mo)
                totalCapacity += Convert.ToInt64(mo.Properties["Capacity"].Value, Culture.UICulture); // Čita u bajtovima
        }

        // The summed module capacities are converted to GiB with one decimal. Two 8589934592-byte
        // modules give "16.0 GB".
        float totalGB = totalCapacity / (1024f * 1024 * 1024);
        return $"{totalGB:0.0} GB";
    }
}
