/*
 * Converts objects to and from XML with XmlSerializer, either as a string or through a file path.
 * Each public method runs its private counterpart inside Culture.AsNeutral, so the work happens
 * within that wrapper rather than directly under the caller's culture. Errors never propagate:
 * each private method catches any exception, logs it, and returns an empty string, stops writing,
 * or returns default(T).
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using CtxLog;
using TELSALIA.Logic.OS;
// ReSharper disable MemberCanBePrivate.Global

namespace Scan.Helpers
{
    public static class SerializationHelper
    {
        #region Serialize

        private static string SerializeWithCurrentCulture<T>(T val, StringWriter stringWriter)
        {
            try
            {
                // A new XmlSerializer is built per call for the type argument T, and string output
                // is written without indentation, unlike the file overload.
                var xmlSerializer = new XmlSerializer(typeof(T));
                using (var xmlWriter = XmlWriter.Create(stringWriter, new XmlWriterSettings { Indent = false }))
                {
                    xmlSerializer.Serialize(xmlWriter, val);
                    return stringWriter.ToString();
                }
            }
            catch (Exception e)
            {
                Log.WriteLine(Log.Level.Error, "Error writing");
                Log.LogException(e);
            }
            // Reached only after an exception has been logged, so callers get an empty string
            // instead of an exception.
            return "";
        }

        private static string SerializeWithCurrentCulture<T>(T val)
        {
            using (StringWriter stringWriter = new StringWriter())
            {
                return SerializeWithCurrentCulture(val, stringWriter);
            }
        }

        private static string SerializeToUtf8WithCurrentCulture<T>(T val)
        {
            using (Utf8StringWriter stringWriter = new Utf8StringWriter())
            {
                return SerializeWithCurrentCulture(val, stringWriter);
            }
        }

        public static string Serialize<T>(T val)
        {
            return Culture.AsNeutral(() => SerializeWithCurrentCulture(val));
        }

        public static string SerializeToUtf8<T>(T val)
        {
            return Culture.AsNeutral(() => SerializeToUtf8WithCurrentCulture(val));
        }

        private static void SerializeWithCurrentCulture<T>(T val, string path)
        {
            try
            {
                var xmlSerializer = new XmlSerializer(typeof(T));
                // StreamWriter creates the file or overwrites an existing one; both writers are
                // disposed before returning, which flushes the indented XML to disk.
                using (TextWriter textWriter = new StreamWriter(path))
                {
                    using (var xmlWriter = XmlWriter.Create(textWriter, new XmlWriterSettings { Indent = true }))
                    {
                        xmlSerializer.Serialize(xmlWriter, val);
                    }
                }
            }
            catch (Exception e)
            {
                Log.WriteLine(Log.Level.Error, "Error writing: " + path);
                Log.LogException(e);
            }
        }

        public static void Serialize<T>(T val, string path)
        {
            Culture.AsNeutral(() =>
            {
                SerializeWithCurrentCulture(val, path);
            });
        }

        #endregion

        #region Deserialize

        private static T DeserializeWithCurrentCulture<T>(string path)
        {
            try
            {
                var xmlSerializer = new XmlSerializer(typeof(T));
                // FileMode.Open with read access means a missing file throws and lands in the
                // catch below rather than creating anything.
                using (FileStream fStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    using (XmlReader xmlReader = XmlReader.Create(fStream))
                    {
                        return (T)xmlSerializer.Deserialize(xmlReader);
                    }
                }
            }
            catch (Exception e)
            {
                Log.WriteLine(Log.Level.Error, "Error reading: " + path);
                Log.LogException(e);
            }
            // Null for reference types and the zero value for value types, so callers must check
            // the result.
            return default(T);
        }

        public static T Deserialize<T>(string path)
        {
            return Culture.AsNeutral(() => DeserializeWithCurrentCulture<T>(path));
        }

        #endregion
    }
}
