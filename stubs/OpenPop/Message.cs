// Stands in for OpenPop.NET's OpenPop.Mime.Message: a received message (MimeKit) and its ToMailMessage conversion.
using System.Net.Mail;
using MimeKit;

namespace OpenPop.Mime
{
    public class Message
    {
        private readonly MimeMessage _message;

        internal Message(MimeMessage message) => _message = message;

        /// <summary>
        /// The plain text body is preferred, else the HTML one; attachments are copied with their
        /// names and content ids; addresses with their display names.
        /// </summary>
        public MailMessage ToMailMessage()
        {
            var mail = new MailMessage { Subject = _message.Subject ?? string.Empty };
            if (_message.TextBody != null)
            {
                mail.Body = _message.TextBody;
            }
            else if (_message.HtmlBody != null)
            {
                mail.Body = _message.HtmlBody;
                mail.IsBodyHtml = true;
            }

            foreach (var part in _message.Attachments.OfType<MimePart>())
            {
                var content = new MemoryStream();
                part.Content.DecodeTo(content);
                content.Position = 0;
                mail.Attachments.Add(new Attachment(content, part.FileName, part.ContentType.MimeType) { ContentId = part.ContentId });
            }

            var from = _message.From.Mailboxes.FirstOrDefault();
            if (from != null)
            {
                mail.From = ToAddress(from);
            }

            if (_message.Sender != null)
            {
                mail.Sender = ToAddress(_message.Sender);
            }

            Copy(_message.ReplyTo, mail.ReplyToList);
            Copy(_message.To, mail.To);
            Copy(_message.Cc, mail.CC);
            Copy(_message.Bcc, mail.Bcc);
            return mail;
        }

        private static MailAddress ToAddress(MailboxAddress address) => new(address.Address, address.Name);

        private static void Copy(InternetAddressList from, MailAddressCollection to)
        {
            foreach (var address in from.Mailboxes)
            {
                to.Add(ToAddress(address));
            }
        }
    }
}
