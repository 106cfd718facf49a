using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using CtxLog;

namespace TELSALIA.Logic.IO.XML
{
	/// <summary>
	/// A printer preset: the printer properties to set, read from an XML file of the form
	/// &lt;Printer&gt;&lt;Property Key="IMG_IO_P_DriverType"&gt;value&lt;/Property&gt;...&lt;/Printer&gt;.
	/// </summary>
	public class XmlProfilePrinter
	{
		public string FileName { get; private set; } = "";

		public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

		public IEnumerable<string> PropertyKeys => Properties.Keys;

		public bool Load(string fileName)
		{
			try
			{
				foreach (var property in XDocument.Load(fileName).Root!.Elements("Property"))
					Properties[(string)property.Attribute("Key")!] = property.Value;
				FileName = fileName;
				return true;
			}
			catch (Exception ex)
			{
				Log.WriteLine(Log.Level.Error, "Unable to load: " + fileName + ", Exception: " + ex.Message);
				return false;
			}
		}
	}
}
