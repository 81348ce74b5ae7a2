// Stand-in for the FastReport report engine, which no package here serves: a plain renderer with
// only the members ReportService and the report view call. Report.Load reads a .frx file's pages
// and their TextObjects; SetParameterValue and Prepare put parameter values into the texts
// ("[name]"); WebReport.Render shows the prepared pages as HTML, PDFExport writes them as a simple
// PDF, and EmailExport sends that PDF over SMTP. Data bands, tables and expressions are not run.
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using FastReport.Data;

namespace FastReport
{
    public class Watermark
    {
        public bool Enabled { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// One text of a page, at its place in pixels.
    /// </summary>
    public class TextObject
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public float Left { get; set; }
        public float Top { get; set; }
    }

    public class ReportPage
    {
        public string Name { get; set; }
        public Watermark Watermark { get; } = new Watermark();
        public List<TextObject> Objects { get; } = new List<TextObject>();
    }

    public class Dictionary
    {
        public List<DataConnectionBase> Connections { get; } = new List<DataConnectionBase>();
        public Dictionary<string, object> Parameters { get; } = new(StringComparer.OrdinalIgnoreCase);
    }

    public class Report
    {
        public List<ReportPage> Pages { get; } = new List<ReportPage>();
        public Dictionary Dictionary { get; } = new Dictionary();
        public string FileName { get; set; }

        /// <summary>
        /// The prepared pages: each page's texts with the parameter values put in.
        /// </summary>
        public List<(ReportPage Page, List<(TextObject Object, string Text)> Texts)> PreparedPages { get; } = new();

        /// <summary>
        /// Reads a .frx report: its ReportPage elements with the TextObjects anywhere below them,
        /// and the Parameter elements of its Dictionary. Anything else throws.
        /// </summary>
        public void Load(Stream stream)
        {
            var root = XDocument.Load(stream).Root;
            if (root == null || root.Name.LocalName != "Report")
                throw new FormatException("The file is not a report.");

            Pages.Clear();
            foreach (var page in root.Elements().Where(e => e.Name.LocalName == "ReportPage"))
            {
                var reportPage = new ReportPage { Name = (string)page.Attribute("Name") };
                reportPage.Objects.AddRange(page.Descendants().Where(e => e.Name.LocalName == "TextObject").Select(e => new TextObject
                {
                    Name = (string)e.Attribute("Name"),
                    Text = (string)e.Attribute("Text") ?? string.Empty,
                    Left = Number(e.Attribute("Left")),
                    Top = Number(e.Attribute("Top"))
                }));
                Pages.Add(reportPage);
            }
            foreach (var parameter in root.Descendants().Where(e => e.Name.LocalName == "Parameter"))
                Dictionary.Parameters[(string)parameter.Attribute("Name")] = (string)parameter.Attribute("Expression");
            if (Pages.Count == 0)
                throw new FormatException("The report has no page.");
        }

        static float Number(XAttribute attribute) =>
            float.TryParse((string)attribute, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;

        public void SetParameterValue(string complexName, object value)
        {
            Dictionary.Parameters[complexName] = value;
        }

        public bool Prepare()
        {
            PreparedPages.Clear();
            foreach (var page in Pages)
                PreparedPages.Add((page, page.Objects.Select(o => (o, Regex.Replace(o.Text, @"\[([^\[\]]+)\]", m =>
                    Dictionary.Parameters.TryGetValue(m.Groups[1].Value, out var value) ? (value is DBNull ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture)) : m.Value))).ToList()));
            return true;
        }

        /// <summary>
        /// The prepared report as HTML, one block for each page.
        /// </summary>
        public string ToHtml()
        {
            var html = new StringBuilder();
            foreach (var (page, texts) in PreparedPages)
            {
                html.Append("<div class=\"frpage\" style=\"position:relative;width:794px;min-height:1123px;border:1px solid #ccc;margin:8px auto;\">");
                if (page.Watermark.Enabled)
                    html.Append("<div class=\"frwatermark\" style=\"position:absolute;top:45%;width:100%;text-align:center;opacity:.2;font-size:48px;\">").Append(Encode(page.Watermark.Text)).Append("</div>");
                foreach (var (obj, text) in texts)
                    html.Append(FormattableString.Invariant($"<div class=\"frtext\" style=\"position:absolute;left:{obj.Left}px;top:{obj.Top}px;\">")).Append(Encode(text)).Append("</div>");
                html.Append("</div>");
            }
            return html.ToString();
        }

        static string Encode(string text) => System.Net.WebUtility.HtmlEncode(text ?? string.Empty);
    }
}

namespace FastReport.Data
{
    public class DataConnectionBase
    {
        public string ConnectionString { get; set; }

        /// <summary>
        /// Would read the database's tables into the dictionary; this renderer runs no data bands,
        /// so there is nothing to read.
        /// </summary>
        public void CreateAllTables()
        {
        }
    }

    public class MsSqlDataConnection : DataConnectionBase
    {
    }
}

namespace FastReport.Utils
{
    public static class RegisteredObjects
    {
        static readonly HashSet<Type> connections = new();

        public static void AddConnection(Type connectionType) => connections.Add(connectionType);
    }
}
