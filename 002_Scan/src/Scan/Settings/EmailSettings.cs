/*
 * Holds the recipient, subject and message text for an email, each starting as an empty string,
 * and Clone copies all three into a new instance.
 */
namespace Scan.Settings
{
    public class EmailSettings
    {
        public string ToAddress { get; set; } = "";
        public string Subject { get; set; } = "";
        public string Message { get; set; } = "";

        public EmailSettings Clone()
        {
            return new EmailSettings
            {
                ToAddress = ToAddress,
                Subject = Subject,
                Message = Message
            };
        }
    }
}
