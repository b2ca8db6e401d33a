// Stand-in for Crystal Reports' CrystalDecisions.Shared: export options and the enums the UI sets.
namespace CrystalDecisions.Shared
{
    public class ExportOptions
    {
        public ExportFormatType ExportFormatType { get; set; }
        public ExportDestinationType ExportDestinationType { get; set; }
        public object ExportDestinationOptions { get; set; }

        public static DiskFileDestinationOptions CreateDiskFileDestinationOptions()
        {
            return new DiskFileDestinationOptions();
        }
    }

    public class DiskFileDestinationOptions
    {
        public string DiskFileName { get; set; }
    }

    public enum ExportDestinationType
    {
        NoDestination,
        DiskFile
    }

    public enum ExportFormatType
    {
        NoFormat,
        PortableDocFormat
    }

    public enum OpenReportMethod
    {
        OpenReportByDefault
    }

    /// <summary>
    /// Request passed to cached reports; carries nothing here.
    /// </summary>
    public class RequestContext
    {
    }
}
