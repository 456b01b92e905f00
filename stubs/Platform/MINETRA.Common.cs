// Stand-in for the platform's LORVAVEX.MINETRA.Common library: the amount in words of the Mexican
// invoice form (through Humanizer's Spanish numbers) and the sending of e-mail through System.Net.Mail.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Mail;
using Humanizer;

namespace LORVAVEX.MINETRA.Common
{
    public static class Functions
    {
        #region Métodos

        /// <summary>Amount in words, e.g. 1234.5 -> "MIL DOSCIENTOS TREINTA Y CUATRO PESOS 50/100 M.N.".</summary>
        public static string NumeroALetra(double amount)
        {
            try
            {
                decimal monto = Math.Round((decimal)amount, 2);
                long entero = (long)decimal.Truncate(monto);
                int centavos = (int)((monto - entero) * 100);

                string letra = entero.ToWords(new CultureInfo("es"));
                // "uno" se apocopa delante de "pesos" (veintiún pesos, treinta y un pesos).
                if (letra.EndsWith("veintiuno"))
                    letra = letra.Substring(0, letra.Length - 3) + "ún";
                else if (letra.EndsWith("uno"))
                    letra = letra.Substring(0, letra.Length - 1);
                if (letra.EndsWith("millón") || letra.EndsWith("millones"))
                    letra += " de";

                return string.Format("{0} {1} {2:00}/100 M.N.", letra.ToUpper(new CultureInfo("es")), entero == 1 ? "PESO" : "PESOS", centavos);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("NumeroALetra: {0}", ex.Message));
            }
        }

        #endregion
    }

    public static class CLS_Email
    {
        #region Métodos

        /// <summary>Sends a message through the SMTP server; throws when it can't be sent.
        /// attachments: null or a list of file paths.</summary>
        public static void SendEmailMessage(string smtpServer, int smtpPort, string smtpLogin, string smtpPass, string from, string displayName,
            List<string> to, string subject, string body, bool highPriority, bool isBodyHtml, object attachments, bool enableSsl)
        {
            try
            {
                using (MailMessage message = new MailMessage())
                using (SmtpClient client = new SmtpClient(smtpServer, smtpPort))
                {
                    message.From = new MailAddress(from, displayName);
                    foreach (string address in to)
                        if (!string.IsNullOrWhiteSpace(address))
                            message.To.Add(address.Trim());
                    message.Subject = subject;
                    message.Body = body;
                    message.IsBodyHtml = isBodyHtml;
                    message.Priority = highPriority ? MailPriority.High : MailPriority.Normal;
                    if (attachments is IEnumerable<string> files)
                        foreach (string file in files)
                            message.Attachments.Add(new Attachment(file));

                    client.EnableSsl = enableSsl;
                    if (!string.IsNullOrEmpty(smtpLogin) && !string.IsNullOrEmpty(smtpPass))
                        client.Credentials = new NetworkCredential(smtpLogin, smtpPass);
                    client.Send(message);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("SendEmailMessage: {0}", ex.Message));
            }
        }

        #endregion
    }
}
