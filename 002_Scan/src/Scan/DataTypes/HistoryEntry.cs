/*
 * Pairs saved history settings with the identifier of that entry.
 */
using Scan.Settings;

namespace Scan.DataTypes;

public class HistoryEntry
{
    public required HistorySettings Settings { get; init; }

    public required string ID { get; init; }
}
