using System.Net.Mail;

namespace Ixnerix.reView
{
    /// <summary>
    /// Sends the program's report mails through the SMTP server set in App.config
    /// (system.net/mailSettings).
    /// </summary>
    internal class MailDaemon
    {
        private static readonly MailDaemon daemon = new MailDaemon();

        public string DestinationAddess { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        private MailDaemon()
        {
        }

        public static MailDaemon GetDaemon()
        {
            return daemon;
        }

        public void Send()
        {
            using (SmtpClient client = new SmtpClient())
            using (MailMessage mail = new MailMessage())
            {
                // The sender is the "from" of the configured mail settings.
                mail.To.Add(DestinationAddess);
                mail.Subject = Subject;
                mail.Body = Body;
                client.Send(mail);
            }
        }
    }
}
