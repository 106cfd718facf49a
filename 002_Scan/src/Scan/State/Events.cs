/*
 * A shared hub where controls raise named events and other parts of the program subscribe to them.
 * Most Send methods use Post to queue the invocation on the GUI SynchronizationContext. The caller
 * returns at once and the handlers run later on that context. The error, history, alignment, zoom
 * and crop events instead call their handlers synchronously on the caller's thread. With no
 * subscribers, every raise does nothing.
 */
using System;
using System.Threading;
using Ctx.Errors;
using Scan.DataTypes;
using Scan.DataTypes.CustomEventArgs;
using Scan.DataTypes.Enums;

namespace Scan.State;

public class Events
{
    /// <summary>
    /// Captured at construction and used for every posted event. Posting queues the callback to run
    /// on the thread that owns this context.
    /// </summary>
    private readonly SynchronizationContext guiContext;

    public Events(SynchronizationContext guiContext)
    {
        this.guiContext = guiContext;
    }

    public event EventHandler? OpenFilePressed;

    public void SendOpenFilePressed(object sender)
    {
        // The event field is read when the queued callback runs, not when Post is called. Handlers
        // attached or removed in between therefore change who is called. An exception from a
        // handler appears on the GUI context, not in the caller.
        guiContext.Post(_ => OpenFilePressed?.Invoke(sender, EventArgs.Empty), null);
    }

    public event EventHandler? CloseImagePressed;

    public void SendCloseImagePressed(object sender)
    {
        guiContext.Post(_ => CloseImagePressed?.Invoke(sender, EventArgs.Empty), null);
    }

    public event EventHandler? DeleteFilePressed;

    public void SendDeleteFilePressed(object sender)
    {
        guiContext.Post(_ => DeleteFilePressed?.Invoke(sender, EventArgs.Empty), null);
    }

    public event EventHandler<CtxResultEventArgs>? ErrorOccurred;

    public void SendErrorOccurred(object sender, CtxResult ctxResult)
    {
        // Synchronous: handlers finish on the caller's thread before this returns. Any thread
        // requirement of a handler therefore falls on the caller.
        ErrorOccurred?.Invoke(sender, new CtxResultEventArgs { CtxResult = ctxResult });
    }

    public event EventHandler<HistoryEventArgs>? HistoryEvent;

    public void SendHistoryEvent(object sender, HistoryEventType eventType, int index = 0)
    {
        // index defaults to 0. History reads it only for the Index event type; Undo and Redo
        // ignore it.
        HistoryEvent?.Invoke(sender, new HistoryEventArgs { EventType = eventType, Index = index });
    }

    public event EventHandler? PrintPressed;

    public void SendPrintPressed(object sender)
    {
        guiContext.Post(_ => PrintPressed?.Invoke(sender, EventArgs.Empty), null);
    }

    public event EventHandler? EmailPressed;

    public void SendEmailPressed(object sender)
    {
        guiContext.Post(_ => EmailPressed?.Invoke(sender, EventArgs.Empty), null);
    }

    public event EventHandler? SavePressed;

    public void SendSavePressed(object sender)
    {
        guiContext.Post(_ => SavePressed?.Invoke(sender, EventArgs.Empty), null);
    }

    public event EventHandler? ScanPressed;

    public void SendScanPressed(object sender)
    {
        guiContext.Post(_ => ScanPressed?.Invoke(sender, EventArgs.Empty), null);
    }

    public event EventHandler? StopScanPressed;

    public void SendStopScanPressed(object sender)
    {
        guiContext.Post(_ => StopScanPressed?.Invoke(sender, EventArgs.Empty), null);
    }

    public event EventHandler? StartOscilloscope;

    public void SendStartOscilloscope(object sender)
    {
        guiContext.Post(_ => StartOscilloscope?.Invoke(sender, EventArgs.Empty), null);
    }

    public event EventHandler? CloseProgramPressed;

    public void SendCloseProgramPressed(object sender)
    {
        guiContext.Post(_ => CloseProgramPressed?.Invoke(sender, EventArgs.Empty), null);
    }

    public event EventHandler? SleepPressed;

    public void SendSleepPressed(object sender)
    {
        guiContext.Post(_ => SleepPressed?.Invoke(sender, EventArgs.Empty), null);
    }

    public event EventHandler? ShutDownPressed;

    public void SendShutDownPressed(object sender)
    {
        guiContext.Post(_ => ShutDownPressed?.Invoke(sender, EventArgs.Empty), null);
    }

    public event EventHandler? AlignmentChanged;

    public void SendAlignmentChanged(object sender)
    {
        // Raised synchronously, like the zoom and crop events below it.
        AlignmentChanged?.Invoke(sender, EventArgs.Empty);
    }

    public event EventHandler<ZoomChangedEventArgs>? ZoomChanged;

    public void SendZoomChanged(object sender, float zoom)
    {
        // zoom is a factor, so 1 means 100%, as ViewerActionPanel sends it.
        ZoomChanged?.Invoke(sender, new ZoomChangedEventArgs { Zoom = zoom });
    }

    public event EventHandler<ZoomRequestedEventArgs>? ZoomRequested;

    public void SendZoomRequested(object sender, ZoomType zoom)
    {
        ZoomRequested?.Invoke(sender, new ZoomRequestedEventArgs { Zoom = zoom });
    }

    public event EventHandler? CropExtendRequested;

    public void SendCropExtendRequested(object sender)
    {
        CropExtendRequested?.Invoke(sender, EventArgs.Empty);
    }

    public event EventHandler? CropRetractRequested;

    public void SendCropRetractRequested(object sender)
    {
        CropRetractRequested?.Invoke(sender, EventArgs.Empty);
    }

    public event EventHandler<LampLeverPositionChangedEventArgs>? LampLeverPositionChanged;

    public void SendLampLeverPositionChanged(object sender, LampLeverPosition position)
    {
        // position is captured in the closure when posting. The event args object is built only
        // when the callback runs on the GUI context.
        guiContext.Post(_ => LampLeverPositionChanged?.Invoke(sender, new LampLeverPositionChangedEventArgs { Position = position }), null);
    }

}
