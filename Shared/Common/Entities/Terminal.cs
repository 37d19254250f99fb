/*
 * Describes a terminal: identity, user name, lock and active flags, type, location and series,
 * then printer settings for pallet, ExpPallet and packaging labels and for documents, plus
 * per-type document template rules.
 */
namespace Shared.Common.Entities
{
    public class Terminal
    {
        public Guid? Id { get; set; }
        public string? Code { get; set; }
        public string? Name { get; set; }
        public string? Description { get; set; }
        public string? UserName { get; set; }
        public bool Locked { get; set; }
        /// <summary>
        /// A new terminal starts active and unlocked.
        /// </summary>
        public bool Active { get; set; } = true;
        public Guid? TerminalTypeId { get; set; }
        public TerminalType? TerminalType { get; set; }
        public Guid? LocationId { get; set; }
        public Location? Location { get; set; }
        public Guid? SeriesId { get; set; }
        public Series? Series { get; set; }
        /// <summary>
        /// Each label kind carries three settings side by side: the terminal whose printer is used,
        /// the printer name and the report to print.
        /// </summary>
        public Guid? PalletLabelPrinterTerminalId { get; set; }
        public string? PalletLabelPrinter { get; set; }
        public string? PalletLabelReport { get; set; }
        public Guid? ExpPalletLabelPrinterTerminalId { get; set; }
        public string? ExpPalletLabelPrinter { get; set; }
        public string? ExpPalletLabelReport { get; set; }
        public Guid? PackagingLabelPrinterTerminalId { get; set; }
        public string? PackagingLabelPrinter { get; set; }
        public string? PackagingLabelReport { get; set; }
        /// <summary>Local printer the terminal prints document headers on (path) and its command language.</summary>
        public string? DocumentPrinter { get; set; }
        public string? DocumentPrinterType { get; set; }
        public List<TerminalDocumentTemplateRule> TerminalDocumentTemplateRules { get; set; } = [];
    }
}
