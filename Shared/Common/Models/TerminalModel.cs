/*
 * Wraps a Terminal entity as a change-notifying model. The constructor copies every field; fields
 * with no setter are kept read-only, and the print settings and location become properties that
 * raise change events. GetEntity builds a new Terminal from the current state.
 * GetDocumentPrintOptions chooses among the wrapped template rules for one document type, falling
 * back across locations. Equality and hashing go by Id, and by reference identity while Id is
 * null.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;
using Shared.Common.Entities;

namespace Shared.Common.Models
{
    /// <summary>A terminal and its print settings. Two models of the same terminal are equal (Id), so it works as a dictionary key.</summary>
    public class TerminalModel : ObservableObject
    {
        /// <summary>
        /// Copied once from the entity and only read again by GetEntity; no property exposes them,
        /// so they are written back exactly as received.
        /// </summary>
        private readonly string? _name;
        private readonly bool _locked;
        private readonly bool _active;
        private readonly Guid? _terminalTypeId;
        private readonly TerminalType? _terminalType;
        private readonly Guid? _seriesId;
        private readonly string? _documentPrinter;
        private readonly string? _documentPrinterType;
        private Guid? _locationId;
        private Location? _location;
        private bool _isConnected;
        private Guid? _palletLabelPrinterTerminalId;
        private string? _palletLabelPrinter;
        private string? _palletLabelReport;
        private Guid? _expPalletLabelPrinterTerminalId;
        private string? _expPalletLabelPrinter;
        private string? _expPalletLabelReport;
        private Guid? _packagingLabelPrinterTerminalId;
        private string? _packagingLabelPrinter;
        private string? _packagingLabelReport;

        public TerminalModel(Terminal terminal)
        {
            Id = terminal.Id;
            Code = terminal.Code;
            Description = terminal.Description;
            UserName = terminal.UserName;
            Series = terminal.Series;
            _name = terminal.Name;
            _locked = terminal.Locked;
            _active = terminal.Active;
            _terminalTypeId = terminal.TerminalTypeId;
            _terminalType = terminal.TerminalType;
            // Falls back to the navigation's Id, so an entity that arrives with only Series loaded
            // still gives GetEntity a SeriesId.
            _seriesId = terminal.SeriesId ?? terminal.Series?.Id;
            _documentPrinter = terminal.DocumentPrinter;
            _documentPrinterType = terminal.DocumentPrinterType;
            // Same fallback as for the series: a loaded Location with Id X and a null LocationId
            // yields _locationId X.
            _locationId = terminal.LocationId ?? terminal.Location?.Id;
            _location = terminal.Location;
            _palletLabelPrinterTerminalId = terminal.PalletLabelPrinterTerminalId;
            _palletLabelPrinter = terminal.PalletLabelPrinter;
            _palletLabelReport = terminal.PalletLabelReport;
            _expPalletLabelPrinterTerminalId = terminal.ExpPalletLabelPrinterTerminalId;
            _expPalletLabelPrinter = terminal.ExpPalletLabelPrinter;
            _expPalletLabelReport = terminal.ExpPalletLabelReport;
            _packagingLabelPrinterTerminalId = terminal.PackagingLabelPrinterTerminalId;
            _packagingLabelPrinter = terminal.PackagingLabelPrinter;
            _packagingLabelReport = terminal.PackagingLabelReport;
            // ScaleModel gets its own copy of the printer name and type; GetEntity writes the
            // printer from _documentPrinter and _documentPrinterType, not from this object.
            ScaleModel = new ScaleModel
            {
                DocumentPrinter = terminal.DocumentPrinter,
                DocumentPrinterType = terminal.DocumentPrinterType,
            };
            // A null rule list becomes an empty collection, so TerminalDocumentTemplateRules is
            // never null and GetDocumentPrintOptions can always enumerate it.
            TerminalDocumentTemplateRules = new ObservableCollection<TerminalDocumentTemplateRuleModel>(
                (terminal.TerminalDocumentTemplateRules ?? []).Select(r => new TerminalDocumentTemplateRuleModel(r)));
        }

        public Guid? Id { get; }

        public string? Code { get; }

        public string? Description { get; }

        public string? UserName { get; }

        /// <summary>The series new documents of this terminal are numbered in.</summary>
        public Series? Series { get; }

        public Guid? LocationId
        {
            get => _locationId;
            set => SetProperty(ref _locationId, value);
        }

        public Location? Location
        {
            get => _location;
            set
            {
                // SetProperty returns true only when the value differs, and only then does
                // LocationId follow, becoming null when Location is cleared; setting LocationId
                // directly leaves Location unchanged.
                if (SetProperty(ref _location, value))
                {
                    LocationId = value?.Id;
                }
            }
        }

        /// <summary>Whether the terminal is connected to the hub now (filled in by the page, not stored).</summary>
        public bool IsConnected
        {
            get => _isConnected;
            set => SetProperty(ref _isConnected, value);
        }

        /// <summary>The terminal's own document printer.</summary>
        public ScaleModel? ScaleModel { get; }

        public TerminalActions TerminalActions { get; } = new();

        public ObservableCollection<TerminalDocumentTemplateRuleModel> TerminalDocumentTemplateRules { get; }

        public Guid? PalletLabelPrinterTerminalId
        {
            get => _palletLabelPrinterTerminalId;
            set => SetProperty(ref _palletLabelPrinterTerminalId, value);
        }

        public string? PalletLabelPrinter
        {
            get => _palletLabelPrinter;
            set => SetProperty(ref _palletLabelPrinter, value);
        }

        /// <summary>Name of the pallet label report (incoming documents).</summary>
        public string? PalletLabelReport
        {
            get => _palletLabelReport;
            set => SetProperty(ref _palletLabelReport, value);
        }

        public Guid? ExpPalletLabelPrinterTerminalId
        {
            get => _expPalletLabelPrinterTerminalId;
            set => SetProperty(ref _expPalletLabelPrinterTerminalId, value);
        }

        public string? ExpPalletLabelPrinter
        {
            get => _expPalletLabelPrinter;
            set => SetProperty(ref _expPalletLabelPrinter, value);
        }

        /// <summary>Name of the shipment (expedition) pallet label report.</summary>
        public string? ExpPalletLabelReport
        {
            get => _expPalletLabelReport;
            set => SetProperty(ref _expPalletLabelReport, value);
        }

        public Guid? PackagingLabelPrinterTerminalId
        {
            get => _packagingLabelPrinterTerminalId;
            set => SetProperty(ref _packagingLabelPrinterTerminalId, value);
        }

        public string? PackagingLabelPrinter
        {
            get => _packagingLabelPrinter;
            set => SetProperty(ref _packagingLabelPrinter, value);
        }

        public string? PackagingLabelReport
        {
            get => _packagingLabelReport;
            set => SetProperty(ref _packagingLabelReport, value);
        }

        /// <summary>
        /// The print settings of a document type: the rule of that type for the terminal's location,
        /// else the one for every location, else any rule of the type; empty (not valid) without one.
        /// </summary>
        public DocumentPrintOptions GetDocumentPrintOptions(Guid documentTypeId)
        {
            // A rule matches by the Id of its DocumentType navigation, or by DocumentTypeId when
            // that navigation is null.
            var rules = TerminalDocumentTemplateRules
                .Where(r => (r.DocumentType?.Id ?? r.DocumentTypeId) == documentTypeId)
                .ToList();
            // Example: with the terminal at L1 and rules for L2 and for no location, the first
            // test finds nothing and the rule with no location wins; with only the L2 rule, the
            // last fallback takes it. A terminal with a null LocationId never passes the first
            // test.
            var rule = rules.FirstOrDefault(r => r.LocationId is not null && r.LocationId == LocationId)
                ?? rules.FirstOrDefault(r => r.LocationId is null)
                ?? rules.FirstOrDefault();
            if (rule is null)
            {
                return new DocumentPrintOptions();
            }
            // NumCopies is raised to at least 1, so a rule with 0 or a negative count prints one
            // copy.
            return new DocumentPrintOptions
            {
                PrinterTerminalId = rule.PrinterTerminalId,
                Printer = rule.Printer,
                ReportFileId = rule.ReportFileId,
                NumCopies = Math.Max(rule.NumCopies, 1),
            };
        }

        public Terminal GetEntity()
        {
            // Each call builds a new entity; every rule entity gets this terminal's Id as its
            // TerminalId through WithTerminal.
            return new Terminal
            {
                Id = Id,
                Code = Code,
                Name = _name,
                Description = Description,
                UserName = UserName,
                Locked = _locked,
                Active = _active,
                TerminalTypeId = _terminalTypeId,
                TerminalType = _terminalType,
                LocationId = _locationId,
                Location = _location,
                SeriesId = _seriesId,
                Series = Series,
                PalletLabelPrinterTerminalId = _palletLabelPrinterTerminalId,
                PalletLabelPrinter = _palletLabelPrinter,
                PalletLabelReport = _palletLabelReport,
                ExpPalletLabelPrinterTerminalId = _expPalletLabelPrinterTerminalId,
                ExpPalletLabelPrinter = _expPalletLabelPrinter,
                ExpPalletLabelReport = _expPalletLabelReport,
                PackagingLabelPrinterTerminalId = _packagingLabelPrinterTerminalId,
                PackagingLabelPrinter = _packagingLabelPrinter,
                PackagingLabelReport = _packagingLabelReport,
                DocumentPrinter = _documentPrinter,
                DocumentPrinterType = _documentPrinterType,
                TerminalDocumentTemplateRules = [.. TerminalDocumentTemplateRules.Select(r => WithTerminal(r.GetEntity()))],
            };
        }

        public override bool Equals(object? obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // A model whose Id is null equals nothing but itself, even another model with a null
            // Id.
            return obj is TerminalModel other && Id is not null && other.Id == Id;
        }

        public override int GetHashCode()
        {
            // Falls back to the identity hash while Id is null, which keeps it consistent with
            // Equals; Id has no setter, so the hash cannot change while the model is a dictionary
            // key.
            return Id?.GetHashCode() ?? RuntimeHelpers.GetHashCode(this);
        }

        /// <summary>
        /// Mutates the rule it is given and returns the same instance.
        /// </summary>
        private TerminalDocumentTemplateRule WithTerminal(TerminalDocumentTemplateRule rule)
        {
            rule.TerminalId = Id;
            return rule;
        }
    }
}
