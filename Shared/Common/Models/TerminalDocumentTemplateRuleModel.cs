/*
 * Wraps a TerminalDocumentTemplateRule for a settings dialog. The entity constructor copies the
 * rule and fills DocumentTypeId and LocationId from their navigation objects when the ids are
 * absent. Setting DocumentType moves DocumentTypeId through its own property, so both raise change
 * notifications. The chosen TerminalPrinter is held only for the dialog: GetEntity writes
 * PrinterTerminalId and Printer instead.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Shared.Common.Entities;

namespace Shared.Common.Models
{
    /// <summary>Which printer and report a terminal uses for one document type.</summary>
    public class TerminalDocumentTemplateRuleModel : ObservableObject
    {
        /// <summary>
        /// Set only from the entity and written back unchanged; null for a rule made with the
        /// parameterless constructor.
        /// </summary>
        private readonly Guid? _id;
        private readonly Guid? _terminalId;
        private DocumentType? _documentType;
        private Guid? _documentTypeId;
        /// <summary>
        /// Location is set only by the constructor. LocationId has its own setter and is written
        /// back as is, whatever Location holds.
        /// </summary>
        private Location? _location;
        private Guid? _locationId;
        private Guid? _printerTerminalId;
        private string? _printer;
        /// <summary>
        /// Never filled by the constructor and never read by GetEntity.
        /// </summary>
        private TerminalPrinter? _terminalPrinter;
        private Guid? _reportFileId;
        /// <summary>
        /// New rules default to one copy; the entity constructor replaces this with the rule's own
        /// count.
        /// </summary>
        private int _numCopies = 1;

        public TerminalDocumentTemplateRuleModel()
        {
        }

        public TerminalDocumentTemplateRuleModel(TerminalDocumentTemplateRule rule)
        {
            _id = rule.Id;
            _terminalId = rule.TerminalId;
            _documentType = rule.DocumentType;
            _documentTypeId = rule.DocumentTypeId ?? rule.DocumentType?.Id;
            _location = rule.Location;
            _locationId = rule.LocationId ?? rule.Location?.Id;
            _printerTerminalId = rule.PrinterTerminalId;
            _printer = rule.Printer;
            _reportFileId = rule.ReportFileId;
            _numCopies = rule.NumCopies;
        }

        public DocumentType? DocumentType
        {
            get => _documentType;
            set
            {
                if (SetProperty(ref _documentType, value))
                {
                    // Going through the property raises DocumentTypeId's notification as well. Its
                    // setter is private, so the id only follows DocumentType.
                    DocumentTypeId = value?.Id;
                }
            }
        }

        public Guid? DocumentTypeId
        {
            get => _documentTypeId;
            private set => SetProperty(ref _documentTypeId, value);
        }

        public Guid? LocationId
        {
            get => _locationId;
            set => SetProperty(ref _locationId, value);
        }

        /// <summary>The terminal the printer is attached to (the print server runs there).</summary>
        public Guid? PrinterTerminalId
        {
            get => _printerTerminalId;
            set => SetProperty(ref _printerTerminalId, value);
        }

        /// <summary>The printer's name on its terminal.</summary>
        public string? Printer
        {
            get => _printer;
            set => SetProperty(ref _printer, value);
        }

        /// <summary>The printer picked in the settings dialog; not stored (PrinterTerminalId and Printer are).</summary>
        public TerminalPrinter? TerminalPrinter
        {
            get => _terminalPrinter;
            set => SetProperty(ref _terminalPrinter, value);
        }

        public Guid? ReportFileId
        {
            get => _reportFileId;
            set => SetProperty(ref _reportFileId, value);
        }

        public int NumCopies
        {
            get => _numCopies;
            set => SetProperty(ref _numCopies, value);
        }

        /// <summary>
        /// The DocumentType and Location objects held by the model are placed into the entity
        /// directly. TerminalPrinter is left out.
        /// </summary>
        public TerminalDocumentTemplateRule GetEntity()
        {
            return new TerminalDocumentTemplateRule
            {
                Id = _id,
                TerminalId = _terminalId,
                DocumentTypeId = _documentTypeId,
                DocumentType = _documentType,
                LocationId = _locationId,
                Location = _location,
                PrinterTerminalId = _printerTerminalId,
                Printer = _printer,
                ReportFileId = _reportFileId,
                NumCopies = _numCopies,
            };
        }
    }
}
