/*
 * Makes one-off HTTP requests, each with a fresh HttpClient. Download fetches a URI and writes the
 * body to a target through the content's Save extension, reporting success as a bool. PostPip
 * sends an XML body and acts on the outcome only by logging. Neither method throws: exceptions,
 * cancellation included, are caught and logged.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CtxLog;
using Scan.ExtensionMethods;

namespace Scan.Helpers; 

public static class HttpClientHelper
{
    public static async Task<bool> Download(string uri, string target, CancellationToken cancellationToken)
    {
        try
        {
            using HttpClient httpClient = new HttpClient();
            using HttpResponseMessage response = await httpClient.GetAsync(new Uri(uri), cancellationToken).ConfigureAwait(true);

            if (!response.IsSuccessStatusCode)
            {
                Log.WriteLine(Log.Level.Error, $"StatusCode: {response.StatusCode}, Content: {response.Content}");
                return false;
            }

            return await response.Content.Save(target, cancellationToken).ConfigureAwait(true);
        }
        catch (Exception ex)
        {
            Log.LogException(ex);
            return false;
        }
    }

    public static async Task PostPip(string uri, string xml, CancellationToken cancellationToken)
    {
        Log.WriteLine(Log.Level.Always, $"uri: {uri}, xml: {xml}");

        // An empty or null URI makes the call a no-op, but only after the request has already been
        // logged.
        if (string.IsNullOrEmpty(uri))
            return;

        try
        {
            using HttpClient httpClient = new HttpClient();
            using StringContent content = new StringContent(xml, Encoding.UTF8, "application/xml");
            using HttpResponseMessage response = await httpClient.PostAsync(new Uri(uri), content, cancellationToken).ConfigureAwait(true);

            if (!response.IsSuccessStatusCode)
            {
                Log.WriteLine(Log.Level.Notice, $"StatusCode: {response.StatusCode}, Content: {response.Content}");
            }
        }
        catch (Exception ex)
        {
            // Failures are swallowed here and logged only when Notice-level logging is enabled.
            if (Log.IsLogLevelEnabled(Log.Level.Notice))
                Log.LogException(ex);
        }
    }
}
