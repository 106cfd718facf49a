/*
 * Sends usage data, serialized as UTF-8, by HTTP POST to an endpoint configured in the application
 * INI. Every send first checks that the user allowed it. Scan data goes out on each call, system
 * data at most once a week. Failures of the post are logged and not thrown to the caller.
 */
using TELSALIA.Logic.OS;
using TELSALIA.Logic.TaskWrapper.TaskEngine;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Settings;
using System;
using System.Threading.Tasks;

namespace Scan.Helpers
{
    public static class PipHelper
    {
        /// <summary>
        /// Falls back to a built-in address when the configured value is blank or whitespace, and
        /// logs the chosen address on every read.
        /// </summary>
        public static string CobraUri
        {
            get
            {
                string uri = ApplicationIni.CobraUri;
                uri = string.IsNullOrWhiteSpace(uri) ? "http://activation.example/" : uri;
                CtxLog.Log.WriteLine(CtxLog.Log.Level.Info, "uri: " + uri);
                return uri;
            }
        }
        private static string AddPipScanDataUri { get { return CobraUri + @"/API/AddPipScanData"; } }
        private static string AddPipSystemDataUri { get { return CobraUri + @"/API/AddPipSystemData"; } }

        /// <summary>
        /// The two overloads differ only in whether the target is a TransferTargetType or free
        /// text; either is passed on to the model's Fill.
        /// </summary>
        public static async Task SendScanData(AllSettings settings, TransferSourceType source, TransferTargetType target)
        {
            // Any value other than Yes means nothing is sent.
            if (settings.System.AllowPip != AllowPipType.Yes)
            {
                return;
            }

            try
            {
                var model = new APITorriroScanDataModel();
                model.Fill(settings, source, target);

                var cts = new System.Threading.CancellationTokenSource();
                await HttpClientHelper.PostPip(AddPipScanDataUri, SerializationHelper.SerializeToUtf8(model), cts.Token).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                CtxLog.Log.LogException(ex);
            }
        }

        public static async Task SendScanData(AllSettings settings, TransferSourceType source, string target)
        {
            if (settings.System.AllowPip != AllowPipType.Yes)
            {
                return;
            }

            try
            {
                var model = new APITorriroScanDataModel();
                model.Fill(settings, source, target);

                var cts = new System.Threading.CancellationTokenSource();
                await HttpClientHelper.PostPip(AddPipScanDataUri, SerializationHelper.SerializeToUtf8(model), cts.Token).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                CtxLog.Log.LogException(ex);
            }
        }

        public static async Task SendSystemData(SystemSettings settings)
        {
            if (settings.AllowPip != AllowPipType.Yes)
            {
                return;
            }

            var utc = DateTime.UtcNow;
            // Skips the upload if the last one was seven days ago or less: 8.2 days since the last
            // upload sends, exactly 7 does not.
            if ((utc - settings.PipLastSystemUpload).TotalDays <= 7)
            {
                return;
            }

            // Remember we have sent a report
            settings.PipLastSystemUpload = utc;
            // The timestamp is saved before the post, so a failed upload also waits another week;
            // an exception from Serialize is outside the try and reaches the caller.
            settings.Serialize();

            try
            {
                var model = new APITorriroSystemDataModel();
                model.Fill(settings);

                var cts = new System.Threading.CancellationTokenSource();
                await HttpClientHelper.PostPip(AddPipSystemDataUri, SerializationHelper.SerializeToUtf8(model), cts.Token).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                CtxLog.Log.LogException(ex);
            }
        }
    }
}
