/*
 * Sends the current file by SMTP, or sends a test mail to the configured from address, reporting
 * problems in message boxes. Both paths build a Setup from the SMTP settings, add recipient,
 * subject and body, and require a non-blank host and from address before calling the async SMTP
 * send. Errors reach the user rather than the caller: the public Send returns OK whenever the
 * inner send finishes without throwing, even if validation stopped it or the server rejected the
 * mail.
 */
using Ctx.Errors;
using static TELSALIA.Logic.IO.Email.SMTP;
using TELSALIA.Logic.OS;
using Scan.ExtensionMethods;
using Scan.Properties;
using Scan.Settings;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Scan.Helpers;

public static class EmailHelper
{
    public static async Task<CtxResult> Send(SmtpSettings smtp, TemporarySettings temp, CancellationToken cancellationToken)
    {
        await Send(smtp, temp.Email, temp.CurrentFile.Path, cancellationToken).ConfigureAwait(true);

        return CtxResult.OK;
    }

    private static async Task Send(SmtpSettings smtp, EmailSettings email, string filePath, CancellationToken cancellationToken)
    {
        var setup = GetServerSetup(smtp);

        // There is exactly one recipient and one attachment, the current file's path.
        setup.To = new List<string> { email.ToAddress };
        setup.Subject = email.Subject;
        setup.Body = email.Message;
        setup.Attachments = new List<string> { filePath };

        if (!IsSetupValid(setup, false))
        {
            return;
        }

        // The cancellation token is passed through to the SMTP send; when the setup is invalid no
        // send is attempted and the reason has already been shown.
        var res = await TELSALIA.Logic.IO.Email.SMTP.SendAsync(setup, cancellationToken).ConfigureAwait(true);

        if (!res.Success)
        {
            _ = StyledMessageBox.Show(GetErrorMessage(Resources.EmailHelper_SendFailedText, res.Message), Resources.EmailHelper_SendFailedTitle);
        }
    }

    public static async Task SendTest(SmtpSettings smtp, CancellationToken cancellationToken)
    {
        var setup = GetServerSetup(smtp);

        // The test mail is addressed to the sender itself, so only the server and from settings
        // need to be filled in.
        setup.To = new List<string> { smtp.FromAddress };
        setup.Subject = string.Format(Culture.UICulture, CompositeFormatResources.EmailHelper_TestMailSubject, InstallSettings.Product);
        setup.Body = Resources.EmailHelper_TestMailBody;

        if (!IsSetupValid(setup, true))
        {
            return;
        }

        var res = await TELSALIA.Logic.IO.Email.SMTP.SendAsync(setup, cancellationToken).ConfigureAwait(true);

        if ( res.Success )
        {
            _ = StyledMessageBox.Show(string.Format(Culture.UICulture, CompositeFormatResources.EmailHelper_TestMailSuccessText, smtp.FromAddress), Resources.EmailHelper_TestMailSuccessTitle);
        }
        else
        {
            _ = StyledMessageBox.Show(GetErrorMessage(Resources.EmailHelper_TestMailFailedText, res.Message), Resources.EmailHelper_TestMailFailedTitle);
        }
    }

    /// <summary>
    /// Joins the email-failure error text, formatted with the given text, and the detail message,
    /// separated by a blank line.
    /// </summary>
    private static string GetErrorMessage(string text, string errorMessage)
    {
        return $"{CtxLogicErrors.CreateCtxResult(CtxLogicErrors.CtxLogicErrorValue.Email_FailedToSend).FormatText(text)}{System.Environment.NewLine}{System.Environment.NewLine}{errorMessage}";
    }

    private static Setup GetServerSetup(SmtpSettings smtp)
    {
        return new Setup
        {
            Host = smtp.Server,
            Port = smtp.Port,
            User = smtp.Username,
            Password = smtp.Password,
            SSL = smtp.UseSsl,
            FromAddress = smtp.FromAddress,
            FromName = smtp.FromName
        };
    }

    private static bool IsSetupValid(Setup setup, bool testEmail)
    {
        // The testEmail flag only chooses which title and text the validation messages use.
        var title = testEmail ? Resources.EmailHelper_TestMailFailedTitle : Resources.EmailHelper_SendFailedTitle;
        var text = testEmail ? Resources.EmailHelper_TestMailFailedText : Resources.EmailHelper_SendFailedText;

        // Only host and from address are checked, and whitespace counts as missing; port,
        // credentials and recipient are not validated.
        if (string.IsNullOrWhiteSpace(setup.Host))
        {
            _ = StyledMessageBox.Show(GetErrorMessage(text, Resources.EmailHelper_InvalidHost), title);

            return false;
        }

        if (string.IsNullOrWhiteSpace(setup.FromAddress))
        {
            _ = StyledMessageBox.Show(GetErrorMessage(text, Resources.EmailHelper_InvalidFromAddress),
                title);

            return false;
        }

        return true;
    }
}
