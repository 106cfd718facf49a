namespace Scan.PropertyInterface;

/// <summary>Common ground of the property types; named by the settings.</summary>
public abstract class PropertyBase
{
}
