using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Scan.DataTypes;

namespace Scan.ExtensionMethods;

/// <summary>
/// Provides extension methods for <see cref="ObservableCollection{T}"/> of <see cref="ValueTextEntry{T}"/>.
/// </summary>
public static class ObservableCollectionExtensions
{
    /// <summary>
    /// Sets the range of items in the collection.
    /// </summary>
    /// <typeparam name="T">The type of the value stored in the collection.</typeparam>
    /// <param name="collection">The collection to set the range of items in.</param>
    /// <param name="items">The items to set in the collection.</param>
    public static void SetRange<T>(this ObservableCollection<ValueTextEntry<T>> collection, List<ValueTextEntry<T>> items)
        where T : IEquatable<T>
    {
        // When the content is equal, nothing changes, so bound views get no Reset or Add
        // notifications.
        if (EqualsRange(collection, items))
            return;
        
        // Clear raises one Reset, then each item raises its own Add. There is no single batch
        // notification.
        collection.Clear();
        collection.AddRange(items);
    }
    
    /// <summary>
    /// Sets the range of items in the collection.
    /// </summary>
    /// <typeparam name="T">The type of the value stored in the collection.</typeparam>
    /// <param name="collection">The collection to set the range of items in.</param>
    /// <param name="items">The items to set in the collection.</param>
    public static void SetNullableRange<T>(this ObservableCollection<ValueTextEntry<T>> collection, List<ValueTextEntry<T>> items)
        where T : IEquatable<T>
    {
        // Same as SetRange for a collection typed with nullable entries.
        if (EqualsNullableRange(collection, items))
            return;
        
        collection.Clear();
        collection.AddNullableRange(items);
    }

    /// <summary>
    /// Adds a range of items to the collection.
    /// </summary>
    /// <typeparam name="T">The type of the value stored in the collection.</typeparam>
    /// <param name="collection">The collection to add the items to.</param>
    /// <param name="items">The items to add to the collection.</param>
    private static void AddRange<T>(this ObservableCollection<ValueTextEntry<T>> collection, List<ValueTextEntry<T>> items)
    {
        items.ForEach(collection.Add);
    }

    /// <summary>
    /// Adds a range of items to the collection.
    /// </summary>
    /// <typeparam name="T">The type of the value stored in the collection.</typeparam>
    /// <param name="collection">The collection to add the items to.</param>
    /// <param name="items">The items to add to the collection.</param>
    private static void AddNullableRange<T>(this ObservableCollection<ValueTextEntry<T>?> collection, List<ValueTextEntry<T>> items)
    {
        items.ForEach(collection.Add);
    }
    
    /// <summary>
    /// Order matters. Equal means the same count, and each pair either both null or with
    /// ordinal-equal Text and Value equal by EqualityComparer&lt;T&gt;.Default. Entries compare by
    /// content, so a rebuilt list with the same content counts as equal.
    /// </summary>
    public static bool EqualsRange<T>(this ObservableCollection<ValueTextEntry<T>> collection, List<ValueTextEntry<T>> items) where T : IEquatable<T>
    {
        // Different lengths differ at once, without looking at entries.
        if (collection.Count != items.Count)
            return false;
        for (int i = 0; i < collection.Count; i++)
        {
            ValueTextEntry<T>? val1 = collection[i];
            ValueTextEntry<T>? val2 = items[i];
            
            //different objects
            if (val1 != null || val2 != null)
            {
                //one is null, the other isn't
                if (val1 == null || val2 == null)
                    return false;
                //various values
                if (!val1.Text.Equals(val2.Text, StringComparison.Ordinal) || !EqualityComparer<T>.Default.Equals(val1.Value, val2.Value))
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Checks if the given collection and items are equal within a specified range based on their nullable values and text comparison.
    /// </summary>
    /// <typeparam name="T">The type of the values within the collection and items.</typeparam>
    /// <param name="collection">The ObservableCollection to compare (nullable entries).</param>
    /// <param name="items">The list of items to compare.</param>
    /// <returns>True if the collection and items are equal within the specified range; otherwise, false.</returns>
    public static bool EqualsNullableRange<T>(this ObservableCollection<ValueTextEntry<T>?> collection, List<ValueTextEntry<T>> items) where T : IEquatable<T>
    {
        // Same rules as EqualsRange, for a collection typed with nullable entries.
        if (collection.Count != items.Count)
            return false;
        for (int i = 0; i < collection.Count; i++)
        {
            ValueTextEntry<T>? val1 = collection[i];
            ValueTextEntry<T>? val2 = items[i];
            
            //different objects
            if (val1 != null || val2 != null)
            {
                //one is null, the other isn't
                if (val1 == null || val2 == null)
                    return false;
                //various values
                if (!val1.Text.Equals(val2.Text, StringComparison.Ordinal) || !EqualityComparer<T>.Default.Equals(val1.Value, val2.Value))
                    return false;
            }
        }

        return true;
    }
}
