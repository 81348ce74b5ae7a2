/*
 * Sends HTML email over SMTP from an EmailItem and reports the outcome in a ResultItem instead of
 * throwing. EmailItem carries the sender, recipients, body and server settings, with defaults of
 * port 587, SSL on and open authentication mode. SendEmail wraps the message in a fixed greeting
 * and signature and sends from FromUser. SendEmail2 sends the message as given and chooses the
 * sender and credentials by authentication mode. Both split recipient lists on semicolons, and on
 * any exception both return IsOk false with the exception message and the item in Data.
 */
using System.Net;
using System.Net.Mail;
using ZALMEZO.Common.Enums;
using ZALMEZO.Common.ZALMEZOExtensions;
using ZALMEZO.Common.Generics;
using ZALMEZO.Common.Items;

namespace ZALMEZO.Data.Helpers
{
    public class EmailItem
    {
        public string FromUser { get; set; }

        public string AuthUserEmail { get; set; }

        public string Password { get; set; }

        public string ToUser { get; set; }

        public string CCUser { get; set; }

        public string Subject { get; set; }

        public string Message { get; set; }

        public string Host { get; set; }

        public int Port { get; set; }

        public bool EnableSSL { get; set; }

        public EmailSettingsAuthenticationTypeEnum EmailAuthenticationType { get; set; }

        /// <summary>
        /// These defaults hold only until the caller overwrites them; SmtpClient with EnableSsl
        /// uses STARTTLS, which matches port 587.
        /// </summary>
        public EmailItem()
        {
            Host = "smtp.office365.com";
            Port = 587;
            EnableSSL = true;
            EmailAuthenticationType = EmailSettingsAuthenticationTypeEnum.OpenAuthenticationMode;
        }
    }

    public class EmailHelper : Singleton<EmailHelper>
    {
        public ResultItem SendEmail(EmailItem item)
        {
            ResultItem resultItem = new ResultItem(true, null, "", HttpStatusCode.OK, "");
            
            try
            {
                using MailMessage mailMessage = new MailMessage();
                using SmtpClient smtpClient = new SmtpClient();

                mailMessage.From = new MailAddress(item.FromUser);

                // Addresses are split on ';' with empty entries dropped and then passed through
                // TrimArray, so "a@x; b@x;" yields two recipients. One malformed address makes the
                // MailAddress constructor throw, and the whole send fails.
                var toUserList = item.ToUser.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).TrimArray();
                for (int i = 0; i < toUserList.Length; i++)
                {
                    mailMessage.To.Add(new MailAddress(toUserList[i]));
                }

                // CC is optional; a null or empty CCUser adds no copy recipients.
                if (!string.IsNullOrEmpty(item.CCUser))
                {
                    var ccUserList = item.CCUser.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).TrimArray();
                    for (int i = 0; i < ccUserList.Length; i++)
                    {
                        mailMessage.CC.Add(new MailAddress(ccUserList[i]));
                    }
                }

                mailMessage.Subject = item.Subject;
                mailMessage.IsBodyHtml = true;

                // item.Message goes into the HTML as is, inside a fixed greeting and signature.
                string htmlString = "<html><body> <p>Dear Customer, </p> <p> " + item.Message + "</p> <p>Best Regards,<br>https://www.vendor.example</br> </p> </body> </html> ";
                mailMessage.Body = htmlString;
                smtpClient.Port = item.Port;
                smtpClient.Host = item.Host;
                smtpClient.EnableSsl = item.EnableSSL;
                smtpClient.UseDefaultCredentials = false;

                // Only open authentication mode logs in, with FromUser as the user name. In any
                // other mode no credentials are set and the delivery method stays at its default.
                if (item.EmailAuthenticationType == EmailSettingsAuthenticationTypeEnum.OpenAuthenticationMode) 
                {
                    smtpClient.Credentials = new NetworkCredential(item.FromUser, item.Password);
                    smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
                }

                // Send blocks until the server accepts or rejects the message; the using
                // declarations dispose the client and the message when the try block exits.
                smtpClient.Send(mailMessage);

                resultItem.Message = "E-Mail has been sent successfully";
                return resultItem;

            }
            catch (System.Exception ex)
            {
                resultItem.IsOk = false;
                resultItem.Message = ex.Message ?? "";
                resultItem.Data = item;
                return resultItem;
            }
        }

        public ResultItem SendEmail2(EmailItem item)
        {
            ResultItem result = new ResultItem(true, null, "", HttpStatusCode.OK, "");

            try
            {
                using MailMessage mailMessage = new MailMessage();
                using SmtpClient smtpClient = new SmtpClient();

                // In anonymous mode the sender is FromUser; in every other mode it is
                // AuthUserEmail, the same account used to log in below.
                if (item.EmailAuthenticationType == EmailSettingsAuthenticationTypeEnum.AnonymousAuthenticationMode)
                    mailMessage.From = new MailAddress(item.FromUser);
                else
                    mailMessage.From = new MailAddress(item.AuthUserEmail);

                var toUserList = item.ToUser.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).TrimArray();
                for (int i = 0; i < toUserList.Length; i++)
                {
                    mailMessage.To.Add(new MailAddress(toUserList[i]));
                }

                if (!string.IsNullOrEmpty(item.CCUser))
                {
                    var ccUserList = item.CCUser.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).TrimArray();
                    for (int i = 0; i < ccUserList.Length; i++)
                    {
                        mailMessage.CC.Add(new MailAddress(ccUserList[i]));
                    }
                }

                mailMessage.Subject = item.Subject;
                mailMessage.IsBodyHtml = true;
                // Unlike SendEmail, the body is the caller's HTML with no template around it.
                mailMessage.Body = item.Message;
                smtpClient.Port = item.Port;
                smtpClient.Host = item.Host;
                smtpClient.EnableSsl = item.EnableSSL;
                smtpClient.UseDefaultCredentials = false;
                // Open mode logs in as AuthUserEmail, anonymous mode sets an empty
                // NetworkCredential, and any other mode leaves Credentials unset. Delivery is set
                // to Network in every case.
                if (item.EmailAuthenticationType == EmailSettingsAuthenticationTypeEnum.OpenAuthenticationMode)
                {
                    smtpClient.Credentials = new NetworkCredential(item.AuthUserEmail, item.Password);
                }
                else if (item.EmailAuthenticationType == EmailSettingsAuthenticationTypeEnum.AnonymousAuthenticationMode)
                {
                    smtpClient.Credentials = new NetworkCredential();
                }

                smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;

                smtpClient.Send(mailMessage);
                result.Message = "Email has been sent successfully";

                return result;
            }
            catch (System.Exception ex)
            {
                result.IsOk = false;
                // ex.Message is used here without the empty-string fallback that SendEmail
                // applies.
                result.Message = ex.Message;
                result.Data = item;
                return result;
            }
        }
    }
}
