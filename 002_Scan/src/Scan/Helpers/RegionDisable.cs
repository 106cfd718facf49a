/*
 * The constructor saves the window's enabled state and then disables the window; Dispose restores
 * that state, so use it in a using block.
 */
using System.Windows;
using System.Windows.Input;

namespace Scan.Helpers;

/// <summary>Disables a window (optionally with a wait cursor) until disposed.</summary>
public sealed class RegionDisable : IDisposable
{
    private readonly Window window;
    private readonly bool wasEnabled;
    private readonly bool waitCursor;

    public RegionDisable(Window window, bool waitCursor)
    {
        this.window = window;
        this.waitCursor = waitCursor;
        // Restoring the saved state keeps a window that was already disabled disabled.
        wasEnabled = window.IsEnabled;
        window.IsEnabled = false;
        if (waitCursor)
        {
            Mouse.OverrideCursor = Cursors.Wait;
        }
    }

    public void Dispose()
    {
        window.IsEnabled = wasEnabled;
        if (waitCursor)
        {
            // Clears any cursor override rather than restoring an earlier one.
            Mouse.OverrideCursor = null;
        }
    }
}
