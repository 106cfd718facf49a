/*
 * Holds a one-slot semaphore so that the code passed to Run runs one call at a time.
 */
namespace Scan.Helpers;

/// <summary>Runs one piece of code at a time.</summary>
public sealed class SemaphoreHelper : IDisposable
{
    private readonly SemaphoreSlim semaphore = new(1, 1);

    public async Task Run(Action action)
    {
        await Run(() => { action(); return true; }).ConfigureAwait(true);
    }

    public async Task<T> Run<T>(Func<T> func)
    {
        await semaphore.WaitAsync().ConfigureAwait(true);
        try
        {
            // func runs while the slot is held, so calling Run again from inside it waits forever;
            // the finally releases the slot even when func throws.
            return func();
        }
        finally
        {
            semaphore.Release();
        }
    }

    public void Dispose() => semaphore.Dispose();
}
