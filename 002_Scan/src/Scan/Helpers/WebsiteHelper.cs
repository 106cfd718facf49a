/*
 * Opens web pages in the default browser. Open first probes the URL and shows a QR code dialog
 * when it is unreachable; OpenLocal skips the check.
 */
using Scan.ExtensionMethods;
using Scan.Windows;

namespace Scan.Helpers;

public static class WebsiteHelper
{
    public static void OpenLocal(string url)
    {
        ProcessHelper.OpenWebsite(url);
    }

    public static async Task Open(Window owner, string url)
    {
        bool connected = await HasConnection(url).ConfigureAwait(true);

        if (connected)
        {
            ProcessHelper.OpenWebsite(url);
        }
        else
        {
            QrCodeDialog.Show(owner, url);
        }
    }

    private static async Task<bool> HasConnection(string url)
    {
        try
        {
            using HttpClient client = new HttpClient();
            // Performs a full GET of the page. A success or redirect status counts as connected.
            var result = await client.GetAsync(url).ConfigureAwait(true);

            CtxLog.Log.WriteLine(CtxLog.Log.Level.Info, $"IsSuccessStatusCode: {result.IsSuccessStatusCode}");

            if (result.IsSuccessStatusCode)
            {
                return true;
            }
            else if (result.IsRedirectStatusCode())
            {
                return true;
            }

            return false;
        }
        catch (Exception e)
        {
            CtxLog.Log.LogException(e);
            return false;
        }
    }
}
