namespace Scan.PropertyInterface.ResultTypes;

/// <summary>Printer property helpers.</summary>
public static class PrinterPropertyUtility
{
}

/// <summary>Mode of an available-mode key.</summary>
public enum Mode
{
}
