namespace Shared.Common.Models
{
    /// <summary>Where and how a terminal prints a document type (see TerminalModel.GetDocumentPrintOptions).</summary>
    public class DocumentPrintOptions
    {
        public Guid? PrinterTerminalId { get; init; }

        public string? Printer { get; init; }

        public Guid? ReportFileId { get; init; }

        public int NumCopies { get; init; } = 1;

        /// <summary>A document can be printed once a printer (with its terminal) and a report are set.</summary>
        public bool IsValid()
        {
            return PrinterTerminalId is not null && !string.IsNullOrWhiteSpace(Printer) && ReportFileId is not null && NumCopies > 0;
        }
    }
}
