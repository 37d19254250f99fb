// Stand-in for the report renderer/printer library, written for this project (not the real library).
namespace Reporting
{
    /// <summary>Where a report is printed.</summary>
    public class PrinterConfiguration
    {
        /// <summary>The printer; outside the browser the stand-in appends the rendered text to the file at this path.</summary>
        public string? PrinterPath { get; set; }

        /// <summary>The printer's command language; the stand-in only writes it in the job header.</summary>
        public string? PrinterCommand { get; set; }
    }
}
