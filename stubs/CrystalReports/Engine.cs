// Stand-in for Crystal Reports' CrystalDecisions.CrystalReports.Engine.ReportDocument. No layout is
// rendered: the document keeps its data source and writes the data set's tables and rows as plain
// text, both on Export and in CrystalReportViewer.
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class ReportDocument : Component
    {
        private string layoutFile;
        private DataSet dataSource;

        /// <summary>
        /// Name of a built-in report; report classes bound to a data set override it.
        /// </summary>
        public virtual string ResourceName { get; set; }

        public void Load(string filename)
        {
            Load(filename, OpenReportMethod.OpenReportByDefault);
        }

        /// <summary>
        /// Only checks that the layout file exists and remembers its path; the layout is not read.
        /// </summary>
        public void Load(string filename, OpenReportMethod openMethod)
        {
            if (!File.Exists(filename))
            {
                throw new FileNotFoundException("Report file not found.", filename);
            }
            layoutFile = filename;
        }

        public void SetDataSource(DataSet dataSet)
        {
            dataSource = dataSet;
        }

        /// <summary>
        /// Writes the report data as UTF-8 text to the disk file named in the options, whatever the
        /// requested format (a "PDF" export is therefore a text file); UTF-8 without BOM.
        /// </summary>
        public void Export(ExportOptions options)
        {
            var disk = options.ExportDestinationOptions as DiskFileDestinationOptions;
            if (options.ExportDestinationType != ExportDestinationType.DiskFile || disk == null || string.IsNullOrEmpty(disk.DiskFileName))
            {
                throw new NotSupportedException("Only export to a disk file is supported.");
            }
            File.WriteAllText(disk.DiskFileName, ToText("Format: " + options.ExportFormatType));
        }

        public void Close()
        {
            dataSource = null;
            layoutFile = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// One "[Table] n row(s)" header per table, then one line per row with "Column: value"
        /// pairs; line breaks inside values are written as \r and \n, binary values as their size.
        /// </summary>
        internal string ToText(string header = null)
        {
            var nl = Environment.NewLine;
            var text = new StringBuilder();
            text.Append("Report: ").Append(layoutFile ?? ResourceName ?? GetType().Name).Append(nl);
            if (header != null)
            {
                text.Append(header).Append(nl);
            }
            if (dataSource == null)
            {
                return text.Append("(no data source)").Append(nl).ToString();
            }
            foreach (DataTable table in dataSource.Tables)
            {
                text.Append(nl).AppendFormat("[{0}] {1} row(s)", table.TableName, table.Rows.Count).Append(nl);
                foreach (DataRow row in table.Rows)
                {
                    var values = table.Columns.Cast<DataColumn>().Select(c => c.ColumnName + ": " + FormatValue(row[c]));
                    text.Append("  ").Append(string.Join(" | ", values)).Append(nl);
                }
            }
            return text.ToString();
        }

        private static string FormatValue(object value)
        {
            var bytes = value as byte[];
            if (bytes != null)
            {
                return string.Format("<{0} bytes>", bytes.Length);
            }
            return Convert.ToString(value).Replace("\r", "\\r").Replace("\n", "\\n");
        }
    }
}
