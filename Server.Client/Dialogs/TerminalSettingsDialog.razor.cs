/*
 * Code-behind for a Blazor dialog that edits one terminal's settings: its location, its pallet,
 * export-pallet and packaging label printers, and one document template rule per document type. On
 * initialization it loads the lookup lists in parallel and registers handlers for terminal change,
 * connect and disconnect events. It then loads the terminal and matches its stored printer,
 * location and document type references against those lists. Submitting copies the chosen label
 * printers back onto the entity and saves it. Dispose detaches the event handlers.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Reporting.Entities;
using Reporting.Interfaces;
using Server.Client.Services;
using Shared.Client.Services;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Events.Interfaces;
using Shared.Events;
using Shared.Interfaces;
using Shared.Util;

namespace Server.Client.Dialogs
{
    public partial class TerminalSettingsDialog : IDisposable
    {
        /// <summary>
        /// Cascaded dialog instance; used to close with the saved entity on success, or with no
        /// result when the terminal is deleted elsewhere.
        /// </summary>
        [CascadingParameter]
        private IMudDialogInstance MudDialog
        {
            get;
            set;
        } = null!;

        /// <summary>
        /// Identifies the terminal loaded on initialization and reloaded when a change event lists
        /// this Id.
        /// </summary>
        [Parameter]
        public required Guid TerminalId
        {
            get; set;
        }
        private static readonly TerminalPrinter HeaderSentinel = new();
        private MudDataGrid<TerminalDocumentTemplateRuleModel> _documentTemplateRuleGrid = null!;
        public TerminalModel? TerminalModel
        {
            get; set;
        }
        /// <summary>
        /// Lookup lists filled by the Refresh methods; LoadTerminalAsync resolves the terminal's
        /// stored references against them, so they must be loaded before it runs.
        /// </summary>
        public List<Location> Locations = [];
        public List<DocumentType> DocumentTypes = [];
        public List<TerminalPrinter> TerminalPrinters = [];
        /// <summary>
        /// Rebuilt by RefreshTerminalPrinters: printers grouped per owning terminal, keyed by a
        /// fresh TerminalModel that carries that terminal's current connection state.
        /// </summary>
        private Dictionary<TerminalModel, List<TerminalPrinter>> PrintersByTerminal = [];
        private TerminalPrinter? SelectedDocumentTerminalPrinter;
        // Kept so that Dispose can detach the handlers when the dialog closes.
        private Action<EntitiesChangedEvent<Terminal, Guid>>? _terminalsChangedHandler;
        private Action<TerminalConnectedEvent>? _terminalConnectedHandler;
        private Action<TerminalDisconnectedEvent>? _terminalDisconnectedHandler;
        /// <summary>
        /// The label printer selections are resolved in LoadTerminalAsync from the stored terminal
        /// Id plus printer name, and copied back onto the entity in HandleSubmitAsync.
        /// </summary>
        public TerminalPrinter? SelectedPalletLabelTerminalPrinter;
        private TerminalPrinter? SelectedExpPalletLabelTerminalPrinter;
        public TerminalPrinter? SelectedPackagingLabelTerminalPrinter;
        /// <summary>
        /// Report lists per report type, each filled by its own Refresh method.
        /// </summary>
        public List<ReportFile>? DocumentReports;
        public List<ReportFile>? PalletLabelReports;
        public List<ReportFile>? PackagingLabelReports;
        [Inject]
        private ITerminalPrinterService TerminalPrinterService
        {
            get; set;
        } = null!;
        [Inject]
        private ITerminalService TerminalService
        {
            get; set;
        } = null!;
        [Inject]
        private ISnackbar Snackbar
        {
            get; set;
        } = null!;
        [Inject]
        private IReportFileService ReportFileService
        {
            get; set;
        } = null!;
        [Inject]
        private LayoutService LayoutService
        {
            get; set;
        } = null!;
        [Inject]
        private ILocationService LocationService
        {
            get; set;
        } = null!;
        [Inject]
        private IEntityEventStore EntityEventStore
        {
            get; set;
        } = null!;
        [Inject]
        private IDocumentTypeService DocumentTypeService
        {
            get; set;
        } = null!;
        [Inject]
        private ApiHubService ApiHubService
        {
            get; set;
        } = null!;

        protected override async Task OnInitializedAsync()
        {
            // The busy scope stays open until all lookups and the terminal itself have loaded.
            using (LayoutService.BeginBusy())
            {
                // Each refresh runs with forceRefresh false, so no intermediate renders happen
                // during initialization; all must finish before LoadTerminalAsync, which reads
                // DocumentTypes, TerminalPrinters and Locations.
                await Task.WhenAll(
                    RefreshLocations(false),
                    RefreshDocumentTypes(false),
                    RefreshTerminalPrinters(false),
                    RefreshDocumentReports(false),
                    RefreshPalletLabelReports(false),
                    RefreshPackagingLabelReports(false)
                );

                // The handler is stored in a field during registration so that Dispose can pass
                // the same delegate to UnregisterHandler.
                EntityEventStore.RegisterHandler<EntitiesChangedEvent<Terminal, Guid>>(_terminalsChangedHandler = async terminalsChanged =>
                {
                    // Events tagged with the same SyncId as this client's LayoutService are
                    // ignored; only changes carrying another SyncId reach the dialog.
                    if (terminalsChanged.SyncId == LayoutService.SyncId)
                    {
                        return;
                    }
                    // Change events for other terminals are ignored.
                    if (!terminalsChanged.Ids.Any(t => t == TerminalId))
                    {
                        return;
                    }
                    // Like the connection events below, the rest runs through InvokeAsync, on the
                    // renderer's dispatcher.
                    await InvokeAsync(async () =>
                    {
                        // A deletion closes the dialog without a result, so the caller receives
                        // nothing to save.
                        if (terminalsChanged.EventType == DbEventType.Deleted)
                        {
                            Snackbar.Add("Este terminal foi eliminado por outro utilizador e as suas alterações não serão gravadas!", Severity.Warning);
                            MudDialog.Close();
                            return;
                        }
                        // Reloading replaces TerminalModel and resets the label printer
                        // selections, so local unsaved edits are discarded; StateHasChanged is
                        // needed because the change did not come from a UI event.
                        await LoadTerminalAsync(TerminalId);
                        StateHasChanged();
                        Snackbar.Add("O terminal foi alterado por outro utilizador!", Severity.Warning);
                    });
                });

                // These handlers are registered before LoadTerminalAsync runs, so TerminalModel
                // can still be null here; the null-conditional comparison then simply skips the
                // update.
                EntityEventStore.RegisterHandler<TerminalConnectedEvent>(_terminalConnectedHandler = async arg =>
                {
                    if (arg.SyncId == LayoutService.SyncId)
                    {
                        return;
                    }
                    await InvokeAsync(() =>
                    {
                        if (TerminalModel?.Id == arg.TerminalId)
                        {
                            TerminalModel!.IsConnected = true;
                            StateHasChanged();
                        }
                    });
                });
                EntityEventStore.RegisterHandler<TerminalDisconnectedEvent>(_terminalDisconnectedHandler = async arg =>
                {
                    if (arg.SyncId == LayoutService.SyncId)
                    {
                        return;
                    }
                    await InvokeAsync(() =>
                    {
                        if (TerminalModel?.Id == arg.TerminalId)
                        {
                            TerminalModel!.IsConnected = false;
                            StateHasChanged();
                        }
                    });
                });

                // Loaded last, after every lookup list is in place.
                await LoadTerminalAsync(TerminalId);
            }
        }

        /// <summary>
        /// Builds the entity from the model, then overlays each label printer that has a selection;
        /// a null selection leaves whatever GetEntity produced. If TerminalModel is null, nothing
        /// happens.
        /// </summary>
        protected async Task HandleSubmitAsync()
        {
            var terminal = TerminalModel?.GetEntity();
            if (terminal is not null)
            {
                if (SelectedPalletLabelTerminalPrinter is not null)
                {
                    terminal!.PalletLabelPrinterTerminalId = SelectedPalletLabelTerminalPrinter.TerminalId;
                    terminal!.PalletLabelPrinter = SelectedPalletLabelTerminalPrinter.Name;
                }
                if (SelectedExpPalletLabelTerminalPrinter is not null)
                {
                    terminal!.ExpPalletLabelPrinterTerminalId = SelectedExpPalletLabelTerminalPrinter.TerminalId;
                    terminal!.ExpPalletLabelPrinter = SelectedExpPalletLabelTerminalPrinter.Name;
                }
                if (SelectedPackagingLabelTerminalPrinter is not null)
                {
                    terminal!.PackagingLabelPrinterTerminalId = SelectedPackagingLabelTerminalPrinter.TerminalId;
                    terminal!.PackagingLabelPrinter = SelectedPackagingLabelTerminalPrinter.Name;
                }

                // On failure the dialog stays open with its edits, and the exception message is
                // shown.
                try
                {
                    await TerminalService.SaveAsync(terminal);
                    Snackbar.Add("Registo Atualizado!", Severity.Success);
                    MudDialog.Close(DialogResult.Ok(terminal));
                }
                catch (Exception ex)
                {
                    Snackbar.Add($"Erro impressão: {ex.Message}", Severity.Error);
                }
            }
        }

        private async Task LoadTerminalAsync(Guid terminalId)
        {
            // Loaded with TerminalUtil.EditIncludes; a missing terminal throws, which aborts
            // initialization or the change handler that triggered the reload.
            var terminal = await TerminalService.FindByIdAsync(terminalId, TerminalUtil.EditIncludes);
            if (terminal == null)
            {
                throw new Exception("Terminal não encontrado");
            }

            TerminalModel terminalModel = new(terminal);

            // Preencher as regras — garantir exatamente 1 entrada por tipo de documento
            var savedRules = terminalModel.TerminalDocumentTemplateRules.ToList();
            terminalModel.TerminalDocumentTemplateRules.Clear();

            // Rules are rebuilt in DocumentTypes order, one per type. For example, with saved
            // rules for types A and C and DocumentTypes [A, B], the result is [saved A, new B];
            // the rule for C is dropped because C is not in the filtered list.
            foreach (var documentType in DocumentTypes)
            {
                var rule = savedRules.FirstOrDefault(r => r.DocumentType!.Id == documentType.Id);

                // Não existe regra guardada para este tipo → criar uma nova
                if (rule == null)
                {
                    rule = new TerminalDocumentTemplateRuleModel();
                }

                // The loaded DocumentType instance replaces the one on the saved rule, so the rule
                // refers to the same object as the lookup list.
                rule.DocumentType = documentType;

                // Restaurar a TerminalPrinter completa a partir da lista carregada
                if (rule.PrinterTerminalId.HasValue && !string.IsNullOrWhiteSpace(rule.Printer))
                {
                    rule.TerminalPrinter = TerminalPrinters.FirstOrDefault(p =>
                        p.TerminalId == rule.PrinterTerminalId && p.Name == rule.Printer
                    );
                }

                terminalModel.TerminalDocumentTemplateRules.Add(rule);
            }

            if (terminalModel.LocationId.HasValue)
            {
                // Only root locations are loaded, so a location that is not among them resolves to
                // null.
                terminalModel.Location = Locations.FirstOrDefault(l => l.Id == terminalModel.LocationId.Value);
            }

            // Each selection is reset before matching, so a reload never keeps the printer chosen
            // for a previous state.
            SelectedPalletLabelTerminalPrinter = null;
            if (terminalModel.PalletLabelPrinterTerminalId.HasValue && !string.IsNullOrWhiteSpace(terminalModel.PalletLabelPrinter))
            {
                SelectedPalletLabelTerminalPrinter = TerminalPrinters.FirstOrDefault(p =>
                    p.TerminalId == terminalModel.PalletLabelPrinterTerminalId && p.Name == terminalModel.PalletLabelPrinter
                );
            }

            SelectedExpPalletLabelTerminalPrinter = null;
            if (terminalModel.ExpPalletLabelPrinterTerminalId.HasValue && !string.IsNullOrWhiteSpace(terminalModel.ExpPalletLabelPrinter))
            {
                SelectedExpPalletLabelTerminalPrinter = TerminalPrinters.FirstOrDefault(p =>
                    p.TerminalId == terminalModel.ExpPalletLabelPrinterTerminalId && p.Name == terminalModel.ExpPalletLabelPrinter
                );
            }

            SelectedPackagingLabelTerminalPrinter = null;
            if (terminalModel.PackagingLabelPrinterTerminalId.HasValue && !string.IsNullOrWhiteSpace(terminalModel.PackagingLabelPrinter))
            {
                SelectedPackagingLabelTerminalPrinter = TerminalPrinters.FirstOrDefault(p =>
                    p.TerminalId == terminalModel.PackagingLabelPrinterTerminalId && p.Name == terminalModel.PackagingLabelPrinter
                );
            }

            // Assigned only once fully built, so the UI never renders a half-populated model.
            TerminalModel = terminalModel;
        }

        /// <summary>
        /// A closed dialog no longer follows terminal changes or connections.
        /// </summary>
        public void Dispose()
        {
            EntityEventStore.UnregisterHandler(_terminalsChangedHandler!);
            EntityEventStore.UnregisterHandler(_terminalConnectedHandler!);
            EntityEventStore.UnregisterHandler(_terminalDisconnectedHandler!);
        }

        /// <summary>
        /// Replaces the printer list and rebuilds the per-terminal grouping, with connection state
        /// taken from the hub.
        /// </summary>
        public async Task RefreshTerminalPrinters(bool forceRefresh = true)
        {
            var printers = await TerminalPrinterService.GetAllAsync(
                ["Terminal"]
            );
            TerminalPrinters = printers;

            // Preserva a impressora inserida manualmente antes do refresh
            var savedDocPrinterId = SelectedDocumentTerminalPrinter?.Id;
            SelectedDocumentTerminalPrinter = null;

            var savedPalletPrinterId = SelectedPalletLabelTerminalPrinter?.Id;
            SelectedPalletLabelTerminalPrinter = null;

            var savedPackPrinterId = SelectedPackagingLabelTerminalPrinter?.Id;
            SelectedPackagingLabelTerminalPrinter = null;

            // Printers without a terminal are kept in TerminalPrinters but left out of the
            // grouping; groups use the terminal Id, and each key takes the Terminal instance of
            // the group's first printer.
            var terminalsWithPrinters = printers
                .Where(p => p.Terminal?.Id != null)
                .GroupBy(p => p.Terminal!.Id);

            Dictionary<Terminal, List<TerminalPrinter>> printersByTerminal = terminalsWithPrinters.ToDictionary(
                g => g.First().Terminal!,
                g => g.ToList()
            );

            // Descobre quais terminais estão atualmente ligados via SignalR
            var connectedTerminalIds = await ApiHubService.GetConnectedTerminalIdsAsync();

            // Limpa o dicionário e reconstrói — isto faz o StateHasChanged detetar a mudança
            // mesmo que a referência do objeto seja a mesma
            PrintersByTerminal.Clear();

            foreach (var (terminal, terminalPrinters) in printersByTerminal)
            {
                TerminalModel terminalModel = new(terminal)
                {
                    // Injetar o estado de conexão SignalR no modelo
                    IsConnected = connectedTerminalIds.Contains(terminal.Id!.Value)
                };

                PrintersByTerminal[terminalModel] = terminalPrinters;
            }

            // Restaura a impressora inserida manualmente (re-encontra pelo Id na lista recarregada)
            if (savedDocPrinterId.HasValue)
            {
                // If the remembered printer no longer exists, the selection stays null.
                SelectedDocumentTerminalPrinter = TerminalPrinters
                    .FirstOrDefault(p => p.Id == savedDocPrinterId.Value);
            }

            if (savedPalletPrinterId.HasValue)
            {
                SelectedPalletLabelTerminalPrinter = TerminalPrinters
                    .FirstOrDefault(p => p.Id == savedPalletPrinterId.Value);
            }

            if (savedPackPrinterId.HasValue)
            {
                SelectedPackagingLabelTerminalPrinter = TerminalPrinters
                    .FirstOrDefault(p => p.Id == savedPackPrinterId.Value);
            }

            // Initialization passes false; other callers get a render by default.
            if (forceRefresh)
            {
                StateHasChanged();
            }
        }

        public async Task RefreshPackagingLabelReports(bool forceRefresh = true)
        {
            // Each report refresh queries ReportFileService by a fixed type id and replaces its
            // list.
            PackagingLabelReports = await ReportFileService.GetByTypeIdAsync("packaginglabels");
            if (forceRefresh)
            {
                StateHasChanged();
            }
        }

        public async Task RefreshDocumentReports(bool forceRefresh = true)
        {
            DocumentReports = await ReportFileService.GetByTypeIdAsync("documents");
            if (forceRefresh)
            {
                StateHasChanged();
            }
        }

        public async Task RefreshPalletLabelReports(bool forceRefresh = true)
        {
            PalletLabelReports = await ReportFileService.GetByTypeIdAsync("palletlabels");
            if (forceRefresh)
            {
                StateHasChanged();
            }
        }

        public async Task RefreshLocations(bool forceRefresh = true)
        {
            // Only root locations are offered.
            LocationFilter filter = new()
            {
                IsRoot = true
            };

            Locations = await LocationService.GetAllAsync(null, filter);

            if (forceRefresh)
            {
                StateHasChanged();
            }
        }

        public async Task RefreshDocumentTypes(bool forceRefresh = true)
        {
            // Only active document types with a BluePrismProcessId are kept; this list decides
            // which rule rows LoadTerminalAsync builds.
            var filter = new DocumentTypeFilter { IsActive = true };
            var documentTypes = await DocumentTypeService.GetAllAsync(null, filter);

            DocumentTypes = [.. documentTypes.Where(dt => dt.BluePrismProcessId != null)];

            if (forceRefresh)
            {
                StateHasChanged();
            }
        }
    }
}
