// Stand-in for FastReport's PDF and e-mail exports (see Report.cs).
using System.Net;
using System.Net.Mail;
using System.Text;

namespace FastReport.Export
{
    public abstract class ExportBase
    {
        public abstract string FileExtension { get; }

        public abstract string ContentType { get; }

        public abstract void Export(Report report, Stream stream);
    }
}

namespace FastReport.Export.Pdf
{
    /// <summary>
    /// Writes each prepared page as a PDF page with its texts (Latin-1; other characters become
    /// '?') in Helvetica, the watermark across the middle.
    /// </summary>
    public class PDFExport : FastReport.Export.ExportBase
    {
        public override string FileExtension => ".pdf";

        public override string ContentType => "application/pdf";

        public override void Export(Report report, Stream stream)
        {
            var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>" };
            var kids = new List<int>();
            foreach (var (page, texts) in report.PreparedPages)
            {
                var content = new StringBuilder();
                if (page.Watermark.Enabled)
                    content.Append($"BT /F1 36 Tf 120 420 Td ({Escape(page.Watermark.Text)}) Tj ET\n");
                foreach (var (obj, text) in texts)
                    content.Append(FormattableString.Invariant($"BT /F1 10 Tf {36 + obj.Left * 0.75f:0.##} {806 - obj.Top * 0.75f:0.##} Td ({Escape(text)}) Tj ET\n"));
                objects.Add($"<< /Length {Encoding.Latin1.GetByteCount(content.ToString())} >>\nstream\n{content}endstream");
                // Every page gets an A4 portrait MediaBox whatever the report page's size, whereas
                // FastReport sizes each PDF page from its report page.
                objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {objects.Count} 0 R >>");
                kids.Add(objects.Count);
            }
            objects[1] = $"<< /Type /Pages /Kids [{string.Join(" ", kids.Select(k => $"{k} 0 R"))}] /Count {kids.Count} >>";

            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Count; i++)
            {
                offsets.Add(Encoding.Latin1.GetByteCount(pdf.ToString()));
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = Encoding.Latin1.GetByteCount(pdf.ToString());
            pdf.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
            foreach (var offset in offsets)
                pdf.Append($"{offset:D10} 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            var bytes = Encoding.Latin1.GetBytes(pdf.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        static string Escape(string text) =>
            new string((text ?? string.Empty).Select(c => c > 255 ? '?' : c).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
    }
}

namespace FastReport.Export.Email
{
    public class EmailSettings
    {
        public string Host { get; set; }
        public int Port { get; set; } = 25;
        public bool EnableSSL { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// The sender's address.
        /// </summary>
        public string Address { get; set; }
    }

    /// <summary>
    /// Mails the prepared report, exported by Export, to Address as an attachment named
    /// NameAttachmentFile.
    /// </summary>
    public class EmailExport
    {
        public EmailSettings Account { get; } = new EmailSettings();
        public string Address { get; set; }
        public string Subject { get; set; }
        public string MessageBody { get; set; }
        public string NameAttachmentFile { get; set; }
        public FastReport.Export.ExportBase Export { get; set; }

        public void SendEmail(Report report)
        {
            using var attachment = new MemoryStream();
            Export.Export(report, attachment);
            attachment.Position = 0;

            using var message = new MailMessage(Account.Address, Address, Subject, MessageBody);
            message.Attachments.Add(new Attachment(attachment, NameAttachmentFile + Export.FileExtension, Export.ContentType));
            using var client = new SmtpClient(Account.Host, Account.Port) { EnableSsl = Account.EnableSSL };
            if (!string.IsNullOrEmpty(Account.UserName))
                client.Credentials = new NetworkCredential(Account.UserName, Account.Password);
            client.Send(message);
        }
    }
}
