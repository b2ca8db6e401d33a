// Stand-in for Crystal Reports' CrystalDecisions.Windows.Forms viewer controls. The viewer shows the
// report's data set tables and rows as text in a read-only box; its designer options are plain
// properties that change nothing.
using System;
using System.Drawing;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;

namespace CrystalDecisions.Windows.Forms
{
    public class CrystalReportViewer : Control
    {
        private readonly TextBox texto = new TextBox
        {
            Dock = DockStyle.Fill,
            Multiline = true,
            ReadOnly = true,
            WordWrap = false,
            ScrollBars = ScrollBars.Both,
            Font = new Font(FontFamily.GenericMonospace, 9f)
        };
        private object reportSource;

        public CrystalReportViewer()
        {
            Controls.Add(texto);
        }

        public int ActiveViewIndex { get; set; }
        public bool ShowGroupTreeButton { get; set; }
        public bool ShowParameterPanelButton { get; set; }
        public ToolPanelViewType ToolPanelView { get; set; }

        public BorderStyle BorderStyle
        {
            get { return texto.BorderStyle; }
            set { texto.BorderStyle = value; }
        }

        /// <summary>
        /// A ReportDocument is shown as its data as of this assignment; setting it again refreshes.
        /// </summary>
        public object ReportSource
        {
            get { return reportSource; }
            set
            {
                reportSource = value;
                var report = value as ReportDocument;
                texto.Text = report != null ? report.ToText() : Convert.ToString(value);
            }
        }
    }

    public class ParameterInfoControl : Control
    {
    }

    public enum ToolPanelViewType
    {
        None,
        GroupTree,
        ParameterPanel
    }
}
