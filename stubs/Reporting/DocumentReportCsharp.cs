// Stand-in for the report renderer/printer library, written for this project (not the real library).
namespace Reporting
{
    /// <summary>The document report: one section per document, printed as copy <c>Copy.Number</c> of <c>Copy.Total</c>.</summary>
    public class DocumentReportCsharp
    {
        public DocumentReportCsharp(IEnumerable<DocumentReportData> data, (int Number, int Total) copy)
        {
            Data = data.ToList();
            Copy = copy;
        }

        public IReadOnlyList<DocumentReportData> Data { get; }

        public (int Number, int Total) Copy { get; }
    }
}
