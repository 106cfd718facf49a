/*
 * Streams HTTP content into a new file. FileMode.CreateNew throws if the target already exists, so
 * an existing file is never overwritten, and failures surface as exceptions rather than a false
 * result.
 */
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Scan.ExtensionMethods
{
    public static class HttpContentExtensions
    {
        public static async Task<bool> Save(this HttpContent content, string target, CancellationToken cancellationToken)
        {
            using var fs = new FileStream(target, FileMode.CreateNew);
            // ConfigureAwait(true) resumes on the captured context, for example the UI thread,
            // after the copy completes.
            await content.CopyToAsync(fs, cancellationToken).ConfigureAwait(true);
            return true;
        }
    }
}
