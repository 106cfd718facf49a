/*
 * History event kinds: Undo (0), Redo (1) and Index (2).
 */
namespace Scan.DataTypes.Enums
{
    public enum HistoryEventType
    {
        Undo,
        Redo,
        Index
    }
}
