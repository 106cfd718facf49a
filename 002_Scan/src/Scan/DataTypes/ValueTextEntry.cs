/*
 * Pairs a value with the text shown for it.
 */
namespace Scan.DataTypes;

public class ValueTextEntry<T>
{
    public T Value { get; set; }

    public string Text { get; set; } = "";
}
