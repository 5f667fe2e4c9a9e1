// Stand-in for the Amazon SES client of the AWS SDK (package AWSSDK.SimpleEmail, not served here).
// It holds only the types and members that PMSBL's EmailManager calls. Its client hands each
// request to the SMTP server of the config file's system.net/mailSettings through System.Net.Mail
// and answers with a new message id; the access keys are not checked.
using System;
using System.Collections.Generic;
using System.Net.Mail;
using Amazon.SimpleEmail.Model;

namespace Amazon.SimpleEmail
{
    public class AmazonSimpleEmailServiceClient : IDisposable
    {
        public AmazonSimpleEmailServiceClient(string awsAccessKeyId, string awsSecretAccessKey)
        {
        }

        public SendEmailResponse SendEmail(SendEmailRequest request)
        {
            using (MailMessage mail = new MailMessage())
            using (SmtpClient smtp = new SmtpClient())
            {
                mail.From = new MailAddress(request.Source);
                foreach (string address in request.Destination.ToAddresses)
                {
                    mail.To.Add(address);
                }
                if (!string.IsNullOrEmpty(request.ReturnPath))
                {
                    mail.Headers.Add("Return-Path", request.ReturnPath);
                }
                mail.Subject = request.Message.Subject == null ? string.Empty : request.Message.Subject.Data;
                Body body = request.Message.Body;
                mail.IsBodyHtml = true;
                // Only the HTML part is sent and IsBodyHtml is always set; the SES Body class also
                // carries a Text part, which this stub leaves out.
                mail.Body = body == null || body.Html == null ? string.Empty : body.Html.Data;
                string messageId = Guid.NewGuid().ToString();
                mail.Headers.Add("X-SES-Message-ID", messageId);
                try
                {
                    smtp.Send(mail);
                }
                catch (SmtpFailedRecipientException ex)
                {
                    // Only a refused recipient becomes MessageRejectedException; any other SMTP
                    // failure leaves as SmtpException, an exception type the SES client does not
                    // throw.
                    throw new MessageRejectedException(ex.Message, ex);
                }
                return new SendEmailResponse { SendEmailResult = new SendEmailResult { MessageId = messageId } };
            }
        }

        public void Dispose()
        {
        }
    }
}

namespace Amazon.SimpleEmail.Model
{
    public class SendEmailRequest
    {
        public string Source { get; set; }
        public string ReturnPath { get; set; }
        public Destination Destination { get; set; }
        public Message Message { get; set; }

        public SendEmailRequest WithSource(string source) { Source = source; return this; }
        public SendEmailRequest WithReturnPath(string returnPath) { ReturnPath = returnPath; return this; }
        public SendEmailRequest WithDestination(Destination destination) { Destination = destination; return this; }
        public SendEmailRequest WithMessage(Message message) { Message = message; return this; }
    }

    public class Destination
    {
        List<string> toAddresses = new List<string>();

        /// <summary>
        /// Only To addresses exist here; the SES Destination also has Cc and Bcc lists.
        /// </summary>
        public List<string> ToAddresses { get { return toAddresses; } set { toAddresses = value; } }
    }

    public class Message
    {
        public Message()
        {
        }

        public Message(Content subject, Body body)
        {
            Subject = subject;
            Body = body;
        }

        public Content Subject { get; set; }
        public Body Body { get; set; }
    }

    public class Content
    {
        public Content()
        {
        }

        public Content(string data)
        {
            Data = data;
        }

        public string Data { get; set; }
    }

    public class Body
    {
        public Content Html { get; set; }

        public Body WithHtml(Content html) { Html = html; return this; }
    }

    public class SendEmailResponse
    {
        public SendEmailResult SendEmailResult { get; set; }
    }

    public class SendEmailResult
    {
        public string MessageId { get; set; }
    }

    public class MessageRejectedException : Exception
    {
        public MessageRejectedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
