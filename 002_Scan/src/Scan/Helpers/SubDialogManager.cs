/*
 * Hooks a window's message processing and runs an action on every WM_ENTERIDLE, passing the
 * message's lParam. CreateFileDialogManager uses this to move and size the dialog whose handle
 * arrives in lParam. The target rectangle is half the main window's size and centered on it. The
 * hook stays active until Dispose removes it.
 */
using System.Windows.Interop;
using System.Drawing;
using Scan.ExtensionMethods;
using Scan.PInvoke.User32;

namespace Scan.Helpers;

public class SubDialogManager : IDisposable
{
    /// <summary>
    /// Win32 WM_ENTERIDLE (0x0121), sent to an owner window when its modal dialog or menu goes
    /// idle. Its lParam holds the dialog or menu handle.
    /// </summary>
    private const int WM_ENTERIDLE = 289;

    /// <summary>
    /// EnsureHandle creates the HWND if it does not exist yet, so the hook can be attached before
    /// the window is shown.
    /// </summary>
    private SubDialogManager(Window window, Action<IntPtr> enterIdleAction)
        : this(new WindowInteropHelper(window).EnsureHandle(), enterIdleAction)
    {
    }

    private SubDialogManager(IntPtr hwnd, Action<IntPtr> enterIdleAction)
    {
        EnterIdleAction = enterIdleAction ?? throw new ArgumentNullException(nameof(enterIdleAction));

        Source = HwndSource.FromHwnd(hwnd);
        Source.AddHook(WindowMessageHandler);
    }

    public static SubDialogManager CreateFileDialogManager(Window parent)
    {
        Window mainWindow = Application.Current.MainWindow;
        // A 1600x900 main window gives an 800x450 rectangle, centered by Center. The bounds are
        // computed once, so later main window resizes are not reflected.
        int width = (int)mainWindow.ActualWidth / 2;
        int height = (int)mainWindow.ActualHeight / 2;

        Rectangle bounds = mainWindow.Center(new Rectangle(0, 0, width, height));

        return new SubDialogManager(parent, ptr =>
        {
            // With flags 0, both position and size are applied, and this repeats on every idle
            // message.
            NativeMethods.SetWindowPos(ptr, IntPtr.Zero, bounds.Left, bounds.Top
                , bounds.Width, bounds.Height, 0);
        });
    }

    protected HwndSource Source { get; private set; } = null!;
    protected Action<IntPtr> EnterIdleAction { get; private set; }

    public void Dispose()
    {
        if (Source != null)
        {
            Source.RemoveHook(WindowMessageHandler);

            Source = null!;
        }

        GC.SuppressFinalize(this);
    }

    protected virtual IntPtr WindowMessageHandler(IntPtr hwnd, int msg
        , IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        if (msg == WM_ENTERIDLE)
        {
            EnterIdleAction(lParam);
        }

        // Returns zero without setting handled, so the message is still processed normally.
        return IntPtr.Zero;
    }
}
