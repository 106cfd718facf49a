/*
 * Stores network connection entries (path, user and password) in an XML file. The credentials are
 * kept only as machine-scoped DPAPI-protected bytes.
 */
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;

namespace TELSALIA.Logic.IO.FileSystem
{
	using CtxLog;

    public class ConnectionInfo
    {
		public string Path;

		/// <summary>
		/// XmlIgnore keeps the plain text out of the XML. Only the protected byte arrays are
		/// serialized.
		/// </summary>
		[XmlIgnore]
		public string DecryptedUser
		{
			get { return Decrypt(User); }
			set { User = Encrypt(value); }
		}
		public byte[] User;

		[XmlIgnore]
		public string DecryptedPassword
		{
			get { return Decrypt(Password); }
			set { Password = Encrypt(value); }
		}
		public byte[] Password;


		static byte[] Encrypt(string value)
		{
			if (value == null)
				return null;

			UnicodeEncoding ByteConverter = new UnicodeEncoding();
			byte[] source = ByteConverter.GetBytes(value);
			// LocalMachine scope means any account on this computer can decrypt the data, but
			// another computer cannot. The bytes are UTF-16, matching Decrypt.
			return ProtectedData.Protect(source, null, DataProtectionScope.LocalMachine);
		}

		static string Decrypt(byte[] value)
		{
			if (value == null)
				return null;
			try
			{
				UnicodeEncoding ByteConverter = new UnicodeEncoding();
				byte[] source = ProtectedData.Unprotect(value, null, DataProtectionScope.LocalMachine);
				return ByteConverter.GetString(source);
			}
			catch (CryptographicException ex)
			{
				// Data copied from another machine fails to decrypt here and yields null instead
				// of an exception.
				Log.WriteLine(Log.Level.Error, ex.Message);
				return null;
			}
		}
	}

    public class StoredConnectionInfo
    {
        public StoredConnectionInfo()
        {
			Permanent = new List<ConnectionInfo>();
			Filename = null;
        }

        public List<ConnectionInfo> Permanent { get; set; }

		[XmlIgnore]
		public string Filename { get; set; }

        public static StoredConnectionInfo Create(string filename)
        {
			using (XmlReader reader = XmlReader.Create(filename))
			{
				XmlSerializer serializer = new XmlSerializer(typeof(StoredConnectionInfo));
				var si = serializer.Deserialize(reader) as StoredConnectionInfo;
				// Filename is not serialized, so it is set here. Save writes back to this same
				// file, and needs Filename to be set before it is called.
				si.Filename = filename;
				return si;
			}
		}

        public void Save()
        {
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;

			using (XmlWriter writer = XmlWriter.Create(Filename, settings))
			{
				XmlSerializer serializer = new XmlSerializer(typeof(StoredConnectionInfo));
				serializer.Serialize(writer, this);
			}
		}
    }
}
