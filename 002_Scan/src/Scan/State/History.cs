/*
 * An undo/redo list of settings snapshots, each stored with an ID. Add drops any redo entries and
 * appends a clone of the current settings only when they differ from the current entry.
 * SelectIndex copies a stored snapshot back into the current settings. A new History starts at
 * index -1 with no entries, so Clear must run before the first Add, because Add reads
 * history[CurrentIndex].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CtxLog;
using Scan.DataTypes;
using Scan.DataTypes.CustomEventArgs;
using Scan.DataTypes.Enums;
using Scan.Settings;

namespace Scan.State;

public class History
{
    private readonly DataInfo data;
    private readonly AllSettings settings;
    /// <summary>
    /// Not readonly, because Add replaces the list with a truncated copy.
    /// </summary>
    private List<HistoryEntry> history;

    /// <summary>
    /// Entries whose ID starts with this prefix also restore the Preset settings when selected.
    /// </summary>
    private const string PresetEntry = "Preset";

    public History(DataInfo data, AllSettings settings)
    {
        this.data = data;
        this.settings = settings;
        history = [];
        CurrentIndex = -1;
    }

    private int CurrentIndex { get; set; }

    public int Count => history.Count;

    /// <summary>
    /// Index 0 is the base entry that Clear creates, so undo stops there.
    /// </summary>
    public bool HasUndo => CurrentIndex > 0;

    /// <summary>
    /// Example: with 3 entries, index 1 can redo and index 2, the newest entry, cannot.
    /// </summary>
    public bool HasRedo => CurrentIndex >= 0 && CurrentIndex < Count - 1;

    public static string GetUniquePresetEntry()
    {
        // The GUID suffix makes each preset ID distinct, so Add's same-ID step never merges two
        // preset entries.
        return $"{PresetEntry}_{Guid.NewGuid()}";
    }

    private static bool IsPresetEntry(string id)
    {
        // A case-insensitive prefix test.
        return id.StartsWith(PresetEntry, StringComparison.OrdinalIgnoreCase);
    }

    public void Clear()
    {
        history.Clear();
        AddCurrentSettingsToHistory(GetUniquePresetEntry());
        CurrentIndex = 0;
    }

    public void Add(string id)
    {
        // Repeating the current entry's ID steps back one, so the new snapshot replaces it.
        // Example: entries [P, A] at index 1; Add("A") moves to index 0, truncates to [P], then
        // appends a fresh A.
        if (history[CurrentIndex].ID == id)
            CurrentIndex--;

        // Drops every entry after the current one, which discards the redo tail.
        history = history.Take(CurrentIndex + 1).ToList();

        // An entry is appended only if the settings differ from the entry now current. If they
        // match after the step back, the replaced entry stays dropped and the index stays one
        // lower.
        if (!settings.Current.HistorySettingsEquals(history[CurrentIndex].Settings, data.Has16BitInput()))
        {
            AddCurrentSettingsToHistory(id);
            CurrentIndex++;
        }
    }

    private void AddCurrentSettingsToHistory(string id)
    {
        // Stores the result of Clone, not the live Current object.
        history.Add(new HistoryEntry { Settings = settings.Current.Clone(), ID = id });
    }

    public void Undo()
    {
        if (!HasUndo)
            return;

        SelectIndex(CurrentIndex - 1);
    }

    public void Redo()
    {
        if (!HasRedo)
            return;

        SelectIndex(CurrentIndex + 1);
    }

    public void SelectIndex(int index)
    {
        // An out-of-range index is silently ignored.
        if (index < 0 || index >= history.Count)
            return;

        CurrentIndex = index;
        HistorySettings selected = history[CurrentIndex].Settings;
        // Current receives a clone, so the stored entry object itself is not handed out.
        settings.Current = selected.Clone();

        // A preset entry also overwrites Preset, using a separate clone.
        if (IsPresetEntry(history[CurrentIndex].ID))
            settings.Preset = selected.Clone();
    }

    public void HandleHistoryEvent(HistoryEventArgs args)
    {
        switch (args.EventType)
        {
            case HistoryEventType.Undo:
                Undo();
                break;

            case HistoryEventType.Redo:
                Redo();
                break;

            case HistoryEventType.Index:
                SelectIndex(args.Index);
                break;

            default:
                Log.WriteLine(Log.Level.Warning, $"Unknown event type: {args.EventType}");
                break;
        }
    }
}
