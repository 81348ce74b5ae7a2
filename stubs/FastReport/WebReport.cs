// Stand-in for FastReport.Web (see Report.cs): the report shown on a page, with its toolbar
// settings.
using System.Drawing;
using Microsoft.AspNetCore.Html;

namespace FastReport.Web
{
    public enum ContentPositions { Left, Center, Right }
    public enum IconColors { Black, White }
    public enum Positions { Top, Bottom }

    [Flags]
    public enum Exports { None = 0, Pdf = 1, Excel2007 = 2, Word2007 = 4 }

    public class ExportMenuSettings
    {
        public Exports ExportTypes { get; set; }
        public bool EnableSettings { get; set; }
    }

    public class ToolbarSettings
    {
        public Color Color { get; set; }
        public bool Show { get; set; } = true;
        public bool ShowOnDialogPage { get; set; }
        public bool ShowBottomToolbar { get; set; }
        public bool ShowZoomButton { get; set; }
        public bool PrintInPdf { get; set; }
        public bool PrintInHtml { get; set; }
        public ContentPositions ContentPosition { get; set; }
        public IconColors IconColor { get; set; }
        public Positions Position { get; set; }
        public ExportMenuSettings Exports { get; set; } = new ExportMenuSettings();
    }

    public class WebReport
    {
        public Report Report { get; } = new Report();
        public ToolbarSettings Toolbar { get; set; } = new ToolbarSettings();

        /// <summary>
        /// The prepared report as HTML, under a toolbar bar in the toolbar's colour when shown.
        /// </summary>
        public Task<HtmlString> Render()
        {
            // Render uses only Show and Color of the toolbar settings, and the bar shows just the
            // file name; Position, Exports and the other settings change nothing here, unlike
            // FastReport.Web, whose toolbar honours them.
            var toolbar = Toolbar.Show
                ? $"<div class=\"frtoolbar\" style=\"background:#{Toolbar.Color.R:X2}{Toolbar.Color.G:X2}{Toolbar.Color.B:X2};color:#fff;padding:4px;\">{System.Net.WebUtility.HtmlEncode(Report.FileName)}</div>"
                : string.Empty;
            return Task.FromResult(new HtmlString($"<div class=\"frreport\">{toolbar}{Report.ToHtml()}</div>"));
        }
    }
}
