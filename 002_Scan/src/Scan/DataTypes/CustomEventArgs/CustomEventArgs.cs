/*
 * Event argument types that each carry init-only values from the sender: a result, a history
 * change with its index, a lamp lever position, a panel position, a zoom factor or a requested
 * zoom.
 */
using Ctx.Errors;
using Scan.DataTypes.Enums;

namespace Scan.DataTypes.CustomEventArgs;

public class CtxResultEventArgs : EventArgs
{
    public CtxResult CtxResult { get; init; }
}

public class HistoryEventArgs : EventArgs
{
    public HistoryEventType EventType { get; init; }

    public int Index { get; init; }
}

public class LampLeverPositionChangedEventArgs : EventArgs
{
    public LampLeverPosition Position { get; init; }
}

public class SettingPanelSizeChangeEventArgs : EventArgs
{
    public SettingPanelPositionType Position { get; init; }
}

public class ZoomChangedEventArgs : EventArgs
{
    public float Zoom { get; init; }
}

public class ZoomRequestedEventArgs : EventArgs
{
    public ZoomType Zoom { get; init; }
}
