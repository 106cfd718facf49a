/*
 * Reads the legacy Scan/MultiExposure element and returns false when it is missing or its text is
 * not accepted by bool.Parse, which takes "true" or "false" in any case, with surrounding
 * whitespace allowed.
 */
using System.Xml.Linq;

namespace Scan.ExtensionMethods;
public static class XDocumentExtensions
{
  public static bool GetObsoleteMultiExposureSetting(this XDocument doc)
  {
    string? enabledString = doc.Root?.Element("Scan")?.Element("MultiExposure")?.Value;
    if (enabledString == null)
    {
      return false;
    }

    try
    {
      return bool.Parse(enabledString);
    }
    catch
    {
      return false;
    }
  }
}
