/*
 * StringWriter that reports UTF-8 instead of its default UTF-16.
 */
using System.Text;

namespace Scan.Helpers;

public class Utf8StringWriter : StringWriter
{
    public override Encoding Encoding => Encoding.UTF8;
}
