using System;
using System.Net.Mail;
using System.Threading.Tasks;

namespace IxteRel.Helper
{
    /// <summary>
    /// Mails error reports through the SMTP server named by SIMPLICITY_SMTP ("host:port"). It is
    /// the last resort in catch blocks, so it sends in the background and never throws.
    /// </summary>
    public static class ExceptionLogger
    {
        public static void SendMail(string from, string to, string subject, string body, bool isBodyHtml)
        {
            try
            {
                string smtp = Environment.GetEnvironmentVariable("SIMPLICITY_SMTP");
                if (string.IsNullOrWhiteSpace(smtp))
                {
                    return;
                }
                string host = smtp.Trim();
                int port = 25;
                int colon = host.LastIndexOf(':');
                if (colon > 0)
                {
                    port = Convert.ToInt32(host.Substring(colon + 1));
                    host = host.Substring(0, colon);
                }

                Task.Run(() =>
                {
                    try
                    {
                        using (SmtpClient client = new SmtpClient(host, port))
                        using (MailMessage message = new MailMessage(from, to, subject, body))
                        {
                            message.IsBodyHtml = isBodyHtml;
                            client.Timeout = 10000;
                            client.Send(message);
                        }
                    }
                    catch (Exception)
                    {
                        // Nothing else can report it.
                    }
                });
            }
            catch (Exception)
            {
                // A bad setting or address must not reach the caller.
            }
        }
    }
}
