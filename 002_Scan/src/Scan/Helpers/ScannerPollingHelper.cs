/*
 * A loop started by the constructor reads the lamp lever position every second and reports only
 * changes. It skips a read while IsEnabled is off or the shared state isn't idle.
 * RegionDisableScannerPolling turns IsEnabled off for a scope, and Dispose cancels the loop.
 */
using Scan.DataTypes.Enums;
using Scan.State;

namespace Scan.Helpers;

/// <summary>
/// Polls the scanner's status while the program is idle and sends
/// <see cref="Events.LampLeverPositionChanged"/> when the lamp levers are moved.
/// </summary>
public sealed class ScannerPollingHelper : IDisposable
{
    private static readonly TimeSpan Interval = TimeSpan.FromSeconds(1);

    private readonly SharedState state;
    private readonly CancellationTokenSource cancellation = new();
    private LampLeverPosition? position;

    public ScannerPollingHelper(SharedState state)
    {
        this.state = state;
        // The loop is started without being awaited and runs until Dispose cancels it.
        _ = Poll();
    }

    public bool IsEnabled { get; set; } = true;

    private async Task Poll()
    {
        while (!cancellation.IsCancellationRequested)
        {
            try
            {
                // ConfigureAwait(false) lets the loop continue on a thread-pool thread, so the
                // change event is raised there too.
                await Task.Delay(Interval, cancellation.Token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Cancelling the delay is the normal way out of the loop.
                return;
            }

            if (!IsEnabled || state.ActionState != ActionState.Idle)
                continue;

            var current = await state.Scanner.GetLampLeverPosition().ConfigureAwait(false);
            // position starts as null, so the first reading that isn't null is sent as a change.
            if (current != position)
            {
                position = current;
                state.Events.SendLampLeverPositionChanged(this, current);
            }
        }
    }

    public void Dispose()
    {
        cancellation.Cancel();
        cancellation.Dispose();
    }
}

/// <summary>Stops the scanner polling while it lives, e.g. while a dialog talks to the scanner.</summary>
public sealed class RegionDisableScannerPolling : IDisposable
{
    private readonly ScannerPollingHelper polling;
    private readonly bool wasEnabled;

    public RegionDisableScannerPolling(ScannerPollingHelper polling)
    {
        this.polling = polling;
        // Saves the previous state so that nested pauses restore it correctly.
        wasEnabled = polling.IsEnabled;
        polling.IsEnabled = false;
    }

    public void Dispose() => polling.IsEnabled = wasEnabled;
}
