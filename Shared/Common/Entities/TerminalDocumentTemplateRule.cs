/*
 * Ties a terminal, document type and location to a printer, report file and copy count; a new rule
 * prints one copy.
 */
namespace Shared.Common.Entities
{
    public class TerminalDocumentTemplateRule
    {
        public Guid? Id { get; set; }
        public Guid? TerminalId { get; set; }
        public Guid? DocumentTypeId { get; set; }
        public DocumentType? DocumentType { get; set; }
        public Guid? LocationId { get; set; }
        public Location? Location { get; set; }
        public Guid? PrinterTerminalId { get; set; }
        public string? Printer { get; set; }
        public Guid? ReportFileId { get; set; }
        public int NumCopies { get; set; } = 1;
    }
}
