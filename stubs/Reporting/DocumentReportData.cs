// Stand-in for the report renderer/printer library, written for this project (not the real library).
using Shared.Common.Entities;

namespace Reporting
{
    /// <summary>One document to print, with the terminal and user that print it.</summary>
    public class DocumentReportData
    {
        public Terminal? Terminal { get; set; }

        public string? User { get; set; }

        public Document? Document { get; set; }

        public List<DocumentLine> DocumentLines { get; set; } = [];
    }
}
