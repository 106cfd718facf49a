/*
 * Treats a response as a redirect when its numeric status code lies between 300 and 399 inclusive.
 */
using System.Net.Http;

namespace Scan.ExtensionMethods
{
    public static class HttpResponseMessageExtensions
    {
        public static bool IsRedirectStatusCode(this HttpResponseMessage response)
        {
            var code = (int)response.StatusCode;
            return code >= 300 && code <= 399;
        }
    }
}
