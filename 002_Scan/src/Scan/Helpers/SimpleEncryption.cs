using System.Security.Cryptography;
using System.Text;

namespace Scan.Helpers;

/// <summary>Protects a text with the Windows data protection and keeps it as Base64.</summary>
public static class SimpleEncryption
{
    /// <summary>
    /// No entropy is passed, so anything running as the same user, or the same machine for
    /// LocalMachine scope, can unprotect the result.
    /// </summary>
    public static string EncryptText(string text, DataProtectionScope scope)
    {
        return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, scope));
    }

    /// <summary>
    /// Needs the scope used when protecting. Text that is not Base64 or was protected elsewhere
    /// throws rather than returning a value.
    /// </summary>
    public static string DecryptText(string text, DataProtectionScope scope)
    {
        return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(text), null, scope));
    }
}
