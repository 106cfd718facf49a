/*
 * Builds a mail message from a Setup, sends it through the named SMTP host and reports the outcome
 * as a Result instead of throwing. Any exception raised while building or sending is turned into a
 * failed Result that carries the exception's message. Examples are a malformed address, a missing
 * attachment file or a cancelled token.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;

namespace TELSALIA.Logic.IO.Email
{
	/// <summary>Sends an e-mail through the SMTP server that the setup names.</summary>
	public static class SMTP
	{
		public class Setup
		{
			public string Host { get; set; } = "";
			public int Port { get; set; } = 25;
			public string User { get; set; } = "";
			public string Password { get; set; } = "";
			public bool SSL { get; set; }
			public string FromAddress { get; set; } = "";
			public string FromName { get; set; } = "";
			public List<string> To { get; set; } = new List<string>();
			public string Subject { get; set; } = "";
			public string Body { get; set; } = "";
			public List<string> Attachments { get; set; } = new List<string>();
		}

		public record Result(bool Success, string Message);

		public static async Task<Result> SendAsync(Setup setup, CancellationToken cancellationToken)
		{
			try
			{
				// Disposing the message at the end of the block also disposes its attachments,
				// which releases the attachment files.
				using (var message = new MailMessage { From = new MailAddress(setup.FromAddress, setup.FromName), Subject = setup.Subject, Body = setup.Body })
				using (var client = new SmtpClient(setup.Host, setup.Port) { EnableSsl = setup.SSL })
				{
					// Each string goes through MailAddressCollection.Add, so one entry may hold
					// several comma-separated addresses.
					setup.To.ForEach(message.To.Add);
					setup.Attachments.ForEach(x => message.Attachments.Add(new Attachment(x)));
					// Credentials are set only when a user name is given; otherwise the client
					// connects without any.
					if (!string.IsNullOrEmpty(setup.User))
						client.Credentials = new NetworkCredential(setup.User, setup.Password);
					await client.SendMailAsync(message, cancellationToken).ConfigureAwait(false);
					return new Result(true, "");
				}
			}
			catch (Exception ex)
			{
				// The message text is empty on success and holds the exception's text on failure.
				return new Result(false, ex.Message);
			}
		}
	}
}
