/*
 * Finds scanners on the local network by UDP broadcast and keeps chosen ones in a shared INI
 * settings file. Detect retries DetectAttempt. DetectAttempt binds one socket, starts listening,
 * broadcasts a request from each local IPv4 address, then parses the semicolon-separated replies
 * and keeps the models that IsSupportedScanner accepts. Add and Clear edit numbered Scanner
 * sections together with the RemoteScanners/Use list of section numbers, which GetUseList and
 * SetUseList read and write so the list and the sections stay in step.
 */
using AMS.Profile;
using Scan.DataTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Scan.Helpers
{
    public static class NetworkScannerHelper
    {
        private const int broadcastPort = 58169;
        private const int receiveTimeoutMilliseconds = 1000;

        #region DETECTION

        /// <summary>
        /// Returns the result of the first attempt that completes without throwing, even if it
        /// found nothing. A failed attempt is logged and followed by a 3 second pause.
        /// Cancellation, running out of attempts, or a maxAttempts of zero or less all yield an
        /// empty list.
        /// </summary>
        public static async Task<List<NetworkScannerInfo>> Detect(int maxAttempts, CancellationToken cancellationToken)
        {
            for (int attempt = 0; attempt < maxAttempts && !cancellationToken.IsCancellationRequested; attempt++)
            {
                try
                {
                    return await DetectAttempt(cancellationToken).ConfigureAwait(true);
                }
                catch (Exception ex)
                {
                    CtxLog.Log.LogException(ex);
                    // Wrapping the delay in WhenAny keeps a cancelled delay from throwing; the
                    // loop condition then sees the cancellation and stops.
                    await Task.WhenAny(Task.Delay(3000, cancellationToken)).ConfigureAwait(true);
                }
            }

            return new List<NetworkScannerInfo>();
        }

        private static async Task<List<NetworkScannerInfo>> DetectAttempt(CancellationToken cancellationToken)
        {
            using UdpClient udpClient = new UdpClient();

            // Binding to the broadcast port lets replies sent to that port reach this socket; if
            // the port is already in use the bind throws and Detect retries.
            udpClient.Client.Bind(new IPEndPoint(IPAddress.Any, broadcastPort));

            List<string> localAddresses = GetLocalIPAddresses();

            // The receiver starts before any request goes out so that early replies are not
            // missed; it stops after one second without a datagram.
            Task<List<string>> receiveTask = Task.Run(async () =>
                await ReceiveResponses(udpClient, receiveTimeoutMilliseconds, cancellationToken).ConfigureAwait(true));

            foreach (string localAddress in localAddresses)
            {
                // Each request names the local address it was sent for and starts with 0, while
                // ParseResponses keeps only lines starting with 1, so any request echoed back on
                // this port is discarded.
                string message = "0;" + localAddress + ";List Shared scanners;";
                await SendBroadcast(udpClient, message, broadcastPort, cancellationToken).ConfigureAwait(true);
            }

            return ParseResponses(await receiveTask.ConfigureAwait(true)).Where(x => IsSupportedScanner(x)).ToList();
        }
        #endregion

        #region ADD

        /// <summary>
        /// Reuses the first section from Scanner1 to Scanner99 that is empty or already holds the
        /// same serial, so adding a scanner twice overwrites its entry instead of duplicating it.
        /// If all 99 sections hold other serials, nothing is written.
        /// </summary>
        public static void Add(NetworkScannerInfo info)
        {
            Ini prof = OpenSettings();

            for (int i = 1; i < 100; i++)
            {
                string section = $"Scanner{i}";
                string serial = prof.GetValue(section, "Serial", "");

                if (string.IsNullOrEmpty(serial) || serial == info.Serial)
                {
                    Add(info, prof, section, i);
                    return;
                }
            }
        }
        private static void Add(NetworkScannerInfo info, Ini prof, string section, int index)
        {
            prof.SetValue(section, "IP", info.IPAddress);
            prof.SetValue(section, "Port", info.Port);
            prof.SetValue(section, "HostName", info.IPAddress);
            prof.SetValue(section, "Model", info.Model);
            prof.SetValue(section, "Serial", info.Serial);
            prof.SetValue(section, "Name", info.Name);

            // The section number is appended to the use list; SetUseList sorts it and drops
            // duplicates, so re-adding a known scanner leaves the list unchanged.
            List<int> useList = GetUseList(prof);
            useList.Add(index);
            SetUseList(prof, useList);
        }

        #endregion

        #region CLEAR

        /// <summary>
        /// Only sections named in the use list are removed; the list is then stored empty, which
        /// SetUseList writes as a lone comma.
        /// </summary>
        public static void Clear()
        {
            Ini prof = OpenSettings();

            List<int> useList = GetUseList(prof);

            foreach (int index in useList)
            {
                string section = $"Scanner{index}";
                prof.RemoveSection(section);
            }

            useList.Clear();

            SetUseList(prof, useList);
        }

        #endregion

        #region USE LIST

        /// <summary>
        /// Parses the comma-separated section numbers and skips empty entries, so "3,1,3," yields
        /// [3, 1]. A non-numeric entry makes int.Parse throw.
        /// </summary>
        public static List<int> GetUseList(IProfile prof)
        {
            return prof
                .GetValue("RemoteScanners", "Use", "")
                .Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)
                .Select(x => int.Parse(x, TELSALIA.Logic.OS.Culture.NeutralCulture))
                .Distinct()
                .ToList();
        }

        private static void SetUseList(Ini prof, List<int> list)
        {
            // Sorting before Distinct gives a stable order: [3, 1] is stored as "1,3,", and
            // GetUseList's empty-entry removal ignores the trailing comma.
            IEnumerable<int> use = list.OrderBy(x => x).Distinct();
            string text = string.Join(",", use) + ",";
            prof.SetValue("RemoteScanners", "Use", text);
        }
        #endregion

        #region INI FILE

        private static Ini OpenSettings()
        {
            return new Ini(PathHelper.NetworkScannerIniFile());
        }
        #endregion

        #region UDP

        private static List<string> GetLocalIPAddresses()
        {
            return Dns.GetHostEntry(Dns.GetHostName())
                .AddressList
                .Where(x => x.AddressFamily == AddressFamily.InterNetwork) // Only IPv4
                .Select(x => x.ToString())
                .ToList();
        }

        private static async Task<int> SendBroadcast(UdpClient udpClient, string message, int broadcastPort, CancellationToken cancellationToken)
        {
            ReadOnlyMemory<byte> data = new ReadOnlyMemory<byte>(Encoding.UTF8.GetBytes(message));
            return await udpClient.SendAsync(data, "255.255.255.255", broadcastPort, cancellationToken).ConfigureAwait(true);
        }

        private static async Task<List<string>> ReceiveResponses(UdpClient udpClient, int timeoutMilliseconds, CancellationToken cancellationToken)
        {
            List<string> results = new List<string>();

            while (true)
            {
                Task<UdpReceiveResult> receiveTask = udpClient.ReceiveAsync(cancellationToken).AsTask();
                // Waits for a datagram or the timeout, whichever comes first; cancellation also
                // ends the delay, so the loop then exits with the replies it has.
                await Task.WhenAny(receiveTask, Task.Delay(timeoutMilliseconds, cancellationToken)).ConfigureAwait(true);

                if (!receiveTask.IsCompleted)
                {
                    break; // Return results when no response
                }

                UdpReceiveResult response = await receiveTask.ConfigureAwait(true);
                string responseText = Encoding.UTF8.GetString(response.Buffer);
                results.Add(responseText);
            }

            return results;
        }

        private static List<NetworkScannerInfo> ParseResponses(List<string> responses)
        {
            // A reply needs at least seven fields and a leading "1"; in
            // "1;ip;model;port;type;name;serial", ParseResponse maps the fields by position.
            // Identical replies, such as one received for each broadcast, are reduced to one.
            return responses
                .Distinct()
                .Select(x => x.Split(";".ToCharArray()))
                .Where(x => x.Length > 6 && x[0] == "1")
                .Select(x => ParseResponse(x))
                .ToList();
        }

        private static NetworkScannerInfo ParseResponse(string[] response)
        {
            return new NetworkScannerInfo()
            {
                IPAddress = response[1],
                Model = response[2],
                Port = response[3],
                ConnectionType = response[4],
                Name = response[5],
                Serial = response[6],
            };
        }

        /// <summary>
        /// Models reporting an unknown or not-activated state pass, so the user still sees them.
        /// Any other model must equal a listed name, compared case-insensitively by upper-casing
        /// both sides.
        /// </summary>
        private static bool IsSupportedScanner(NetworkScannerInfo info)
        {
            if (info.Model.Contains("UNKNOWN", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (info.Model.Contains("Scanner Not Activated", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            List<string> supportedModels =
            [
                "HD Torriro/42".ToUpperInvariant(),
                "HD Torriro/42 BB".ToUpperInvariant(),
                "SmartLF ivo 6000".ToUpperInvariant(),
            ];

            return supportedModels.Contains(info.Model.ToUpperInvariant());
        }
        #endregion
    }
}
