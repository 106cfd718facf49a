/*
 * Mail server connection and sender details, stored in the SMTP settings file. The password is
 * held only as EncryptedPassword; the Password property encrypts on set and decrypts on get
 * through SimpleEncryption with machine scope, and is marked XmlIgnore so only the encrypted text
 * is written to XML. Deserialize falls back to Default when the file is missing or the helper
 * returns null.
 */
using Scan.Helpers;
using TELSALIA.Logic.OS;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace Scan.Settings
{
    public class SmtpSettings
    {
        public string Server { get; set; } = "";
        public int Port { get; set; } = SettingsHelper.SmtpPortDefault;
        public bool UseSsl { get; set; } = SettingsHelper.SmtpUseSslDefault;
        public string Username { get; set; } = "";
        public string EncryptedPassword { get; set; } = "";
        /// <summary>
        /// Reading with an empty EncryptedPassword returns an empty string without calling
        /// DecryptText; setting always goes through EncryptText, even for an empty value.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                if (!string.IsNullOrEmpty(EncryptedPassword))
                {
                    return SimpleEncryption.DecryptText(EncryptedPassword, DataProtectionScope.LocalMachine);
                }
                else
                {
                    return "";
                }
            }
            set => EncryptedPassword = SimpleEncryption.EncryptText(value, DataProtectionScope.LocalMachine);
        }
        public string FromName { get; set; } = "";
        public string FromAddress { get; set; } = "";

        public static SmtpSettings Default => new()
        {
            Server = "",
            Port = SettingsHelper.SmtpPortDefault,
            UseSsl = SettingsHelper.SmtpUseSslDefault,
            Username = "",
            EncryptedPassword = "",
            FromName = "",
            FromAddress = ""
        };

        /// <summary>
        /// Copies the encrypted text directly, so cloning does no decryption.
        /// </summary>
        public SmtpSettings Clone() => new()
        {
            Server = Server,
            Port = Port,
            UseSsl = UseSsl,
            Username = Username,
            EncryptedPassword = EncryptedPassword,
            FromName = FromName,
            FromAddress = FromAddress
        };

        public void Serialize() => SerializationHelper.Serialize(this, PathHelper.SmtpSettingsFile());

        public static SmtpSettings Deserialize()
        {
            string path = PathHelper.SmtpSettingsFile();

            if (!File.Exists(path))
            {
                return Default;
            }

            return SerializationHelper.Deserialize<SmtpSettings>(path) ?? Default;
        }
    }
}
