namespace Scan.PropertyInterface.ResultTypes;

/// <summary>Printer property helpers; named by the settings.</summary>
public static class PrinterPropertyUtility
{
}

/// <summary>Mode of an available-mode key; named by the settings.</summary>
public enum Mode
{
}
