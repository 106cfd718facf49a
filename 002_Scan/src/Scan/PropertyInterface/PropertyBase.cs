namespace Scan.PropertyInterface;

/// <summary>Common ground of the property types.</summary>
public abstract class PropertyBase
{
}
