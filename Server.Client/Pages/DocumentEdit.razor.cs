/*
 * Renders and drives a scan-terminal page that edits one document. The header shows the title and,
 * depending on the operation type, locations, supplier or customer; the body has one line
 * component per document line; the footer has edit and document action buttons. Rendering reads
 * shared state: isLoading, documentModel, selectedLine and documentLease. isViewMode, derived from
 * the lease, the model and the status, hides every control that changes the document. Clicks go to
 * handlers on this class, such as SaveAsync and the line and allocation handlers, and each one
 * changes documentModel or selectedLine before the next render reads them.
 */
using CloneExtensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Server.Client.Components;
using Server.Client.Services;
using Shared.Client.Services;
using Shared.Common.Entities;
using Shared.Common.Models;
using Shared.Common.Utils;
using Shared.Common.ValueObjects;
using Shared.Common.Validators;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using System.Diagnostics;

namespace Server.Client.Pages;

[Route("/Documents/{DocTypeCode}/{Barcode}")]
public partial class DocumentEdit : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Can be set by a parent as a parameter, or filled from a query-string value named fromRF.
    /// </summary>
    [Parameter]
    [SupplyParameterFromQuery]
    public bool fromRF { get; set; }

    /// <summary>
    /// Route segment for the document type code. GoBack also uses it to return to that type's list.
    /// </summary>
    [Parameter]
    public string? DocTypeCode { get; set; }

    /// <summary>
    /// Route segment holding the scanned code of the document this page opens.
    /// </summary>
    [Parameter]
    public string? Barcode { get; set; }

    /// <summary>
    /// Passed as-is to the handling-unit creation helper when a new pallet is created.
    /// </summary>
    private Company? _company;
    /// <summary>
    /// Read with a null-forgiving operator by ValidateHeader, so it must be assigned before any
    /// save runs or the save throws.
    /// </summary>
    private DocumentValidator? _documentValidator;

    /// <summary>
    /// Cascaded by name, so the providing layout must use the same name "ChangeLoaderVisibility" or
    /// this stays null.
    /// </summary>
    [CascadingParameter(Name = "ChangeLoaderVisibility")]
    public Action<bool>? ChangeLoaderVisibility { get; set; }
    /// <summary>
    /// Bound to the menu button at the right of the header, so the layout decides what terminal
    /// settings does.
    /// </summary>
    [CascadingParameter(Name = "OnTerminalSettingsClick")] required public EventCallback<MouseEventArgs> OnTerminalSettingsClick { get; set; }
    /// <summary>
    /// Its TerminalActions decide whether Finish, In Transit and Cancel appear, through the three
    /// Show flags below.
    /// </summary>
    [CascadingParameter(Name = "CurrentTerminal")] required public TerminalModel CurrentTerminal { get; set; }

    /// <summary>
    /// Passed to the allocation detail dialog, which processes scanned codes while it is open.
    /// </summary>
    [Inject] private BarcodeProcessor BarcodeProcessor { get; set; }
    [Inject] private ITerminalService TerminalService { get; set; }
    /// <summary>
    /// Shows validation errors, save confirmation and scan errors as toasts.
    /// </summary>
    [Inject] private ISnackbar Snackbar { get; set; }
    [Inject] private ISupplierService SupplierService { get; set; }
    [Inject] private ISeriesService SeriesService { get; set; }
    [Inject] private ISequenceCounterService SequenceCounterService { get; set; }
    [Inject] private IProductService ProductService { get; set; }
    [Inject] private IPackSpecProductService PackSpecProductService { get; set; }
    [Inject] private IPackSpecService PackSpecService { get; set; }
    [Inject] private ILotTypeService LotTypeService { get; set; }
    [Inject] private ILotService LotService { get; set; }
    [Inject] private LayoutService LayoutService { get; set; }
    [Inject] private IInventoryService InventoryService { get; set; }
    [Inject] private IHandlingUnitTypeService HandlingUnitTypeService { get; set; }
    [Inject] private IHandlingUnitService HandlingUnitService { get; set; }
    [Inject] private IDocumentTypeService DocumentTypeService { get; set; }
    [Inject] private IDocumentStatusService DocumentStatusService { get; set; }
    [Inject] private IEntityEventStore EntityEventStore { get; set; }
    /// <summary>
    /// Holds document leases. isViewMode depends on whether this page has one.
    /// </summary>
    [Inject] private IDocumentLeaseStore DocumentLeaseStore { get; set; }
    [Inject] private IDocumentService DocumentService { get; set; }
    /// <summary>
    /// Opens the stock search, allocation detail and quantity dialogs, and the error box after a
    /// failed save.
    /// </summary>
    [Inject] private IDialogService DialogService { get; set; }
    [Inject] private IDiagnosticsService DiagnosticsService { get; set; }
    [Inject] private ICompanyService CompanyService { get; set; }
    /// <summary>
    /// Used to write save errors to the browser console and to play the error sound through a page
    /// script named playAudio.
    /// </summary>
    [Inject] private IJSRuntime JSRuntime { get; set; }
    /// <summary>
    /// Used by GoBack to leave the page.
    /// </summary>
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private ApiPrintServerService ApiPrintServerService { get; set; }

    /// <summary>
    /// Rendering and saving read the document type through documentModel, not through this field.
    /// </summary>
    private DocumentType? DocumentType;

    /// <summary>
    /// The model bound to the page and changed in place by the handlers. SaveAsync saves a clone of
    /// its entity, so a failed save leaves these edits on screen.
    /// </summary>
    private DocumentModel? documentModel;

    /// <summary>
    /// While true, BuildRenderTree emits only the page title.
    /// </summary>
    bool isLoading;

    /// <summary>
    /// Page title text. It uses no document data, so it stays the same for every document.
    /// </summary>
    string Title => $" TERMINAL | DOKUMENTAS";
    int LineCount { get; }
    /// <summary>
    /// The line the Delete button acts on. It is matched by reference against the rendered lines
    /// and reset to null after a delete.
    /// </summary>
    private DocumentLineModel? selectedLine;
    bool DocIsNull => documentModel == null;
    /// <summary>
    /// The title has two lines: the type description with the code, then the mode label, which
    /// follows isViewMode.
    /// </summary>
    string DocumentTitle => $"{documentModel?.DocumentType?.Description} {documentModel?.Code!}\n{(isViewMode == true ? "PERŽIŪRA" : "REDAGAVIMAS")}";

    DocumentStatus? canceledDocumentStatus;
    DocumentStatus? finishedDocumentStatus;
    DocumentStatus? openDocumentStatus;
    DocumentStatus? inTransitDocumentStatus;
    /// <summary>
    /// TryCreateHandlingUnitAsync reads its Id.Value, so it must be loaded before a pallet is
    /// created.
    /// </summary>
    HandlingUnitType? _palletHandlingUnitType;

    List<EggProductionSystem> EggProductionSystems = [];
    List<LotType> LotTypes = [];
    /// <summary>
    /// Passed to the allocation detail dialog as the handling units it can offer.
    /// </summary>
    private List<HandlingUnit> HandlingUnits = [];

    /// <summary>
    /// Null means this terminal holds no lease. isViewMode is then true and every edit control is
    /// hidden.
    /// </summary>
    DocumentLease? documentLease = null;

    /// <summary>
    /// Each flag is false while no document is loaded. Otherwise the terminal's permission check on
    /// the loaded document decides it, and the three flags together decide whether the action menu
    /// appears at all.
    /// </summary>
    bool ShowSaveAndClose => documentModel != null && CurrentTerminal.TerminalActions.SaveAndClosePermission(documentModel);
    bool ShowCancelDocument => documentModel != null && CurrentTerminal.TerminalActions.CancelDocumentPermission(documentModel);
    bool ShowSaveAndTransit => documentModel != null && CurrentTerminal.TerminalActions.SaveAndTransitPermission(documentModel);
    /// <summary>
    /// The page is read-only unless three things hold: this terminal holds a lease, a document is
    /// loaded, and its status is savable. The edit buttons and the line components all follow this
    /// flag.
    /// </summary>
    bool isViewMode => documentLease == null || documentModel == null || documentModel.DocumentStatus.IsSavable() == false;

    /// <summary>
    /// Set by the allocation detail dialog through RegisterTextInputHandler and reset to null when
    /// that dialog closes, so text input is routed to the open dialog only.
    /// </summary>
    Func<string, Task> _dialogTextInputHandler;

    bool _offlineMode { get; set; }

    System.Threading.Timer _timer;
    /// <summary>
    /// Empty until a document is loaded. Otherwise the document type's operation type is turned
    /// into text by the helper.
    /// </summary>
    string OperationDescription => documentModel is not null ? LanguageHelper.SplitOperationDescription(documentModel.DocumentType.OperationType) : string.Empty;


    /// <summary>
    /// Builds the page as a fixed-height column at most 600 pixels wide. A black top bar holds the
    /// back button, the title and the menu. The operation strip, the scrolling list of lines and
    /// the footer buttons follow.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Render sequence numbers must stay fixed for each position so Blazor can match elements
        // between renders. Reuse or reorder them only together with the structure.
        __builder.AddMarkupContent(0, "<style>\r\n    .mud-menu-list {\r\n        padding: 0 10px;\r\n        background: #1F2937;\r\n    }\r\n\r\n    .mud-menu-item {\r\n        margin: 10px 0;\r\n    }\r\n\r\n    .mud-menu-item-text {\r\n        text-transform: uppercase;\r\n        text-align: center;\r\n        font-size: .875rem;\r\n    }\r\n\r\n</style>\r\n\r\n");
        // The page title is emitted before the loading check, so the browser tab has a title even
        // while loading.
        __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(1);
        __builder.AddAttribute(2, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.AddContent(3, Title);
        }
        ));
        __builder.CloseComponent();
        // While loading, only the page title is rendered.
        if (!isLoading)
        {
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "style", "height: 100%; background:black; font-size: 12px");
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "d-flex flex-column");
            __builder.AddAttribute(8, "style", "height: 100%; width: 100%; max-width: 600px; margin: 0 auto; background:white");
            __builder.OpenElement(9, "div");
            __builder.AddAttribute(10, "class", "d-flex");
            __builder.AddAttribute(11, "Style", "color: white; background:black");
            __builder.OpenElement(12, "div");
            __builder.OpenComponent<MudBlazor.MudButton>(13);
            __builder.AddComponentParameter(14, "Class", "rounded-0");
            // Back arrow. It navigates away through GoBack and does not save, so unsaved edits are
            // left behind.
            __builder.AddComponentParameter(15, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Action(GoBack)));
            __builder.AddComponentParameter(16, "Style", "width: 48px; height: 48px; min-width:0");
            __builder.AddAttribute(17, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddMarkupContent(18, "<i class=\"fa-sharp fa-light fa-arrow-left h-6 w-6\"></i> ");
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(19, "\r\n\r\n                ");
            __builder.OpenElement(20, "div");
            __builder.AddAttribute(21, "class", "d-flex flex-grow-1 px-1 flex-column");
            __builder.AddAttribute(22, "style", "font-size: 11px; overflow: hidden;");
            __builder.OpenElement(23, "div");
            __builder.OpenElement(24, "div");
            __builder.AddAttribute(25, "style", "text-align: center; color: white; font-weight: bold; font-style: italic;");
            // Title text whose mode label changes as soon as isViewMode changes, for example when
            // the lease or the status changes.
            __builder.AddContent(26, DocumentTitle);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(27, "\r\n                    ");
            __builder.OpenElement(28, "div");
            __builder.AddAttribute(29, "style", "overflow: hidden; text-overflow: ellipsis; color: #E5E7EB;");
            // The operation type decides the header. External and Internal show origin and
            // destination. Incoming shows supplier and destination. Outgoing shows origin and
            // customer. Any other type shows nothing.
            var operationType = documentModel?.DocumentType?.OperationType;
            // While no document is loaded, operationType is null, none of the branches match, and
            // the header has no location, supplier or customer row.
            if (operationType == Shared.Common.ValueObjects.OperationType.External || operationType == Shared.Common.ValueObjects.OperationType.Internal)
            {
                __builder.OpenElement(30, "div");
                __builder.AddMarkupContent(31, "<i class=\"fa-sharp fa-light fa-warehouse mr-1\"></i> ");
                __builder.AddContent(32, documentModel?.OriginLocation?.Name);
                __builder.CloseElement();
                __builder.AddMarkupContent(33, "\r\n                                ");
                __builder.OpenElement(34, "div");
                __builder.AddMarkupContent(35, "<i class=\"fa-sharp fa-light fa-warehouse mr-1\"></i> ");
                __builder.AddContent(36, documentModel?.DestinationLocation?.Name);
                __builder.CloseElement();
            }
            else if (operationType == Shared.Common.ValueObjects.OperationType.Incoming)
            {
                __builder.OpenElement(37, "span");
                __builder.AddAttribute(38, "style", "white-space: nowrap; width: 100%;");
                __builder.AddMarkupContent(39, "<i class=\"fa-sharp fa-light fa-truck-field mr-1\"></i> ");
                // Supplier and location names are read with null-conditional access, so a missing
                // supplier or location renders an empty row rather than throwing.
                __builder.AddContent(40, documentModel?.Supplier?.Name);
                __builder.CloseElement();
                __builder.AddMarkupContent(41, "\r\n                                ");
                __builder.OpenElement(42, "div");
                __builder.AddMarkupContent(43, "<i class=\"fa-sharp fa-light fa-warehouse mr-1\"></i> ");
                __builder.AddContent(44, documentModel?.DestinationLocation?.Name);
                __builder.CloseElement();
            }
            else if (operationType == Shared.Common.ValueObjects.OperationType.Outgoing)
            {
                __builder.OpenElement(45, "div");
                __builder.AddMarkupContent(46, "<i class=\"fa-sharp fa-light fa-warehouse mr-1\"></i> ");
                __builder.AddContent(47, documentModel?.OriginLocation?.Name);
                __builder.CloseElement();
                __builder.AddMarkupContent(48, "\r\n                                ");
                __builder.OpenElement(49, "div");
                __builder.AddMarkupContent(50, "<i class=\"fa-sharp fa-light fa-user mr-1\"></i> ");
                __builder.AddContent(51, documentModel?.Customer?.Name);
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(52, "\r\n\r\n\r\n\r\n\r\n                ");
            __builder.OpenElement(53, "div");
            __builder.OpenComponent<MudBlazor.MudButton>(54);
            __builder.AddComponentParameter(55, "Class", "rounded-0");
            __builder.AddComponentParameter(56, "Style", "width: 48px; height: 48px; min-width:0");
            // The menu button forwards its click straight to the cascading callback from the
            // layout.
            __builder.AddComponentParameter(57, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnTerminalSettingsClick));
            __builder.AddAttribute(58, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddMarkupContent(59, "<i class=\"fa-sharp fa-light fa-bars h-6 w-6\"></i> ");
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(60, "\r\n\r\n            ");
            __builder.OpenElement(61, "div");
            __builder.AddAttribute(62, "class", "relative d-flex flex-column flex-grow-1");
            __builder.AddAttribute(63, "style", "overflow: hidden");
            __builder.OpenElement(64, "div");
            __builder.AddAttribute(65, "class", "relative d-flex flex-column");
            __builder.OpenElement(66, "div");
            __builder.AddAttribute(67, "class", "w-100 p-2 d-flex align-center justify-center");
            __builder.AddAttribute(68, "Style", $"color: {MudBlazor.Colors.BlueGray.Lighten4}; background:{MudBlazor.Colors.BlueGray.Darken4}; font-size: 12px");
            __builder.OpenElement(69, "span");
            __builder.AddMarkupContent(70, "<i class=\"fa-sharp fa-light fa-tag mr-1\"></i> ");
            __builder.OpenElement(71, "span");
            // Strip under the header showing the operation type text, or nothing while no document
            // is loaded.
            __builder.AddContent(72, OperationDescription);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(73, "\r\n\r\n                ");
            __builder.OpenElement(74, "div");
            __builder.AddAttribute(75, "class", "relative d-flex flex-column flex-grow-1");
            __builder.AddAttribute(76, "style", " overflow: auto");
            __builder.OpenElement(77, "div");
            __builder.AddAttribute(78, "class", "p-1 d-flex flex-column flex-grow-1");
            __builder.AddAttribute(79, "style", "" +
                "background-color: " + MudBlazor.Colors.Gray.Lighten3 + ";");
            // Without a document the list area is rendered empty but still takes its space in the
            // layout.
            if (documentModel != null)
            {
                foreach (var documentLine in documentModel.DocumentLines)
                {
                    __builder.OpenComponent<DocumentLineComponent>(80);
                    // Keyed by its line, so a line's component (and its quality-control mark) stays with it.
                    __builder.SetKey(documentLine);
                    // Every line component gets the document's operation type, which the line
                    // component uses to show its allocations.
                    __builder.AddComponentParameter(81, "OperationType", documentModel.DocumentType.OperationType);
                    __builder.AddComponentParameter(82, "DocumentLine", documentLine);
                    __builder.AddComponentParameter(83, "OnDocumentLineAllocationDeleted", new Action<DocumentLineModel>(HandleDocumentLineAllocationDeleted));
                    // Handlers created through EventCallback.Factory with this page as receiver
                    // make the page render again after they finish, unlike the plain Action used
                    // for deletions.
                    __builder.AddComponentParameter(84, "OnAddDocumentLineAllocationClick",
                        EventCallback.Factory.Create<DocumentLineModel>(this, new Func<DocumentLineModel, Task>(HandleAddDocumentLineAllocationClick)));
                    __builder.AddComponentParameter(85, "OnDuplicateDocumentLineAllocationClick",
                        EventCallback.Factory.Create<(DocumentLineModel, DocumentLineAllocationModel)>(this, new Func<(DocumentLineModel, DocumentLineAllocationModel), Task>(HandleDuplicateDocumentLineAllocationClick)));
                    __builder.AddComponentParameter(86, "OnEditDocumentLineAllocationClick",
                        EventCallback.Factory.Create<(DocumentLineModel, DocumentLineAllocationModel)>(this, new Func<(DocumentLineModel, DocumentLineAllocationModel), Task>(HandleEditDocumentLineAllocationClick)));
                    // Selection is compared by reference, so a line counts as selected only while
                    // it is the same object instance.
                    __builder.AddComponentParameter(87, "IsSelected", ReferenceEquals(selectedLine, documentLine));
                    // View mode is passed down, so the line components also stop offering edits
                    // when the page is read-only.
                    __builder.AddComponentParameter(88, "IsViewMode", isViewMode);
                    // Each line's click handler captures its own line, so clicking selects exactly
                    // that line.
                    __builder.AddComponentParameter(89, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action<MouseEventArgs>(_ => SelectDocumentLine(documentLine))));
                    __builder.CloseComponent();
                }
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(90, "\r\n\r\n                ");
            __builder.OpenElement(91, "div");
            __builder.AddAttribute(92, "class", "d-flex justify-content-between p-1");
            __builder.AddAttribute(93, "style", "color: #E5E7EB; background:#1F2937;");
            __builder.OpenElement(94, "div");
            // Add, pack and delete appear only in edit mode.
            if (!isViewMode)
            {
                __builder.OpenComponent<MudButton>(95);
                // Opens the flow that adds a product line to the document.
                __builder.AddComponentParameter(96, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(AddProduct)));
                __builder.AddComponentParameter(97, "Style", "background: #4B5563; color: #E5E7EB !important; height: 35px; min-width: 35px");
                __builder.AddComponentParameter(98, "Class", "rounded-0");
                __builder.AddAttribute(99, "ChildContent", new RenderFragment(AddProductIcon));
                __builder.CloseComponent();
                __builder.AddMarkupContent(101, "\r\n                            ");
                __builder.OpenComponent<MudButton>(102);
                // Runs the packing action over the document lines.
                __builder.AddComponentParameter(103, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(PackLines)));
                __builder.AddComponentParameter(104, "Style", "background: #4B5563; color: #E5E7EB !important; height: 35px; min-width: 35px");
                __builder.AddComponentParameter(105, "Class", "rounded-0");
                __builder.AddAttribute(106, "ChildContent", new RenderFragment(PackLinesIcon));
                __builder.CloseComponent();
                __builder.OpenComponent<MudButton>(108);
                // Delete stays disabled without a selection and for lines with a positive ordered
                // quantity. Only lines with no ordered quantity can be removed here.
                __builder.AddComponentParameter(109, "Disabled", selectedLine == null || selectedLine.OrderedQuantity > 0m);
                __builder.AddComponentParameter(110, "Variant", Variant.Filled);
                __builder.AddComponentParameter(111, "Size", Size.Small);
                __builder.AddComponentParameter(112, "Style", "min-width: 35px; height: 35px; background-color: #a50d0d !important; color: #E5E7EB !important;");
                __builder.AddComponentParameter(113, "Class", "p-1 ml-3 rounded-0");
                // The handler checks the same conditions as Disabled again, so a click that
                // arrives while the button is disabled still changes nothing.
                __builder.AddComponentParameter(114, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action<MouseEventArgs>(DeleteSelectedLine)));
                __builder.AddAttribute(115, "ChildContent", new RenderFragment(DeleteLineIcon));
                __builder.CloseComponent();
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(117, "\r\n\r\n\r\n                    ");
            __builder.OpenElement(118, "div");
            __builder.OpenComponent<MudButtonGroup>(119);
            __builder.AddComponentParameter(120, "Class", "ml-3");
            // DocumentActionButtons renders its own children with sequence numbers 122 to 127, so
            // the numbers around this call skip that range.
            __builder.AddAttribute(121, "ChildContent", new RenderFragment(DocumentActionButtons));
            __builder.CloseComponent();
            // The edit action group is added only in edit mode. The document action group above is
            // always shown.
            if (!isViewMode)
            {
                // The numbers 152 to 154 here and 155 to 182 inside EditActionButtons sit above
                // the range used by DocumentActionButtons, so each source position keeps a
                // sequence number of its own.
                __builder.OpenComponent<MudButtonGroup>(152);
                __builder.AddComponentParameter(153, "Class", "ml-3");
                __builder.AddAttribute(154, "ChildContent", new RenderFragment(EditActionButtons));
                __builder.CloseComponent();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }

    /// <summary>
    /// Icon fragments are methods rather than lambdas. Their sequence numbers (100, 107, 116) fill
    /// the gaps left next to the buttons that use them.
    /// </summary>
    void AddProductIcon(RenderTreeBuilder __builder)
    {
        __builder.AddMarkupContent(100, "<i class=\"fa-sharp fa-light fa-plus\"></i>");
    }

    void PackLinesIcon(RenderTreeBuilder __builder)
    {
        __builder.AddMarkupContent(107, "<i class=\"fa-sharp fa-light fa-pallet-boxes\"></i>");
    }

    void DeleteLineIcon(RenderTreeBuilder __builder)
    {
        __builder.AddMarkupContent(116, "<i class=\"fa-sharp fa-light fa-trash\"></i>");
    }

    /// <summary>
    /// Shown in view mode too, so it holds only what leaves the document unchanged: reprinting the
    /// latest pallet label.
    /// </summary>
    void DocumentActionButtons(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudButton>(122);
        // Reprints the latest pallet label. It also works in view mode because printing does not
        // change the document.
        __builder.AddComponentParameter(123, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintPalletLabelAsync));
        __builder.AddComponentParameter(124, "Style", "background: #4B5563; color: #E5E7EB !important; height: 35px; min-width: 35px");
        __builder.AddComponentParameter(125, "Class", "rounded-0");
        __builder.AddAttribute(126, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.AddMarkupContent(127, "<i class=\"fa-sharp fa-light fa-print\"></i>");
        }));
        __builder.CloseComponent();
    }

    /// <summary>
    /// Save, and the menu of closing actions each terminal is allowed (finish, in transit, cancel).
    /// </summary>
    void EditActionButtons(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudButton>(155);
        // Binds to the parameterless SaveAsync, which on success reloads the document by its
        // returned id and shows a confirmation. A null id, from failed validation or a caught
        // error, leaves the page as it was.
        __builder.AddComponentParameter(156, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
        __builder.AddComponentParameter(157, "Style", "background: #4B5563; color: #E5E7EB !important; height: 35px; min-width: 35px");
        __builder.AddComponentParameter(158, "Class", "rounded-0");
        __builder.AddAttribute(159, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.AddMarkupContent(160, "<i class=\"fa-sharp fa-light fa-floppy-disk\"></i>");
        }));
        __builder.CloseComponent();
        // The menu is created only when at least one of the three actions is allowed. Otherwise
        // only the Save button is shown.
        if (ShowSaveAndClose || ShowSaveAndTransit || ShowCancelDocument)
        {
            __builder.OpenComponent<MudMenu>(161);
            __builder.AddComponentParameter(162, "AnchorOrigin", Origin.TopRight);
            __builder.AddComponentParameter(163, "TransformOrigin", Origin.BottomRight);
            __builder.AddComponentParameter(164, "Icon", Icons.Material.Filled.MoreVert);
            __builder.AddComponentParameter(165, "Color", Color.Inherit);
            __builder.AddAttribute(170, "ChildContent", (RenderFragment)(__builder2 =>
            {
                if (ShowSaveAndClose)
                {
                    __builder2.OpenComponent<MudMenuItem>(171);
                    // Finish is the closing action that saves and then closes the document, as
                    // ShowSaveAndClose allows.
                    __builder2.AddComponentParameter(172, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Finish));
                    __builder2.AddAttribute(173, "ChildContent", (RenderFragment)(__builder3 => __builder3.AddContent(174, "Finalizar")));
                    __builder2.CloseComponent();
                }
                if (ShowSaveAndTransit)
                {
                    __builder2.OpenComponent<MudMenuItem>(175);
                    // InTransit is offered only when ShowSaveAndTransit allows it for this
                    // terminal and document.
                    __builder2.AddComponentParameter(176, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, InTransit));
                    __builder2.AddAttribute(177, "ChildContent", (RenderFragment)(__builder3 => __builder3.AddContent(178, "Em Trânsito")));
                    __builder2.CloseComponent();
                }
                if (ShowCancelDocument)
                {
                    __builder2.OpenComponent<MudMenuItem>(179);
                    // Cancel is offered only when ShowCancelDocument allows it for this terminal
                    // and document.
                    __builder2.AddComponentParameter(180, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                    __builder2.AddAttribute(181, "ChildContent", (RenderFragment)(__builder3 => __builder3.AddContent(182, "Cancelar")));
                    __builder2.CloseComponent();
                }
            }));
            __builder.CloseComponent();
        }
    }

    private void GoBack()
    {
        // Example: DocTypeCode "EX" goes to "/scan-terminal/Documents/EX"; null or "" goes to
        // "/scan-terminal/".
        NavigationManager.NavigateTo(string.IsNullOrEmpty(DocTypeCode) ? "/scan-terminal/" : $"/scan-terminal/Documents/{DocTypeCode}");
    }

    private void SelectDocumentLine(DocumentLineModel documentLine)
    {
        // Clicking a line always selects it. Clicking the selected line again keeps it selected
        // rather than clearing the selection.
        selectedLine = documentLine;
    }

    /// <summary>
    /// Only lines without an ordered quantity can be removed (the button is disabled otherwise);
    /// the removal is stored with the next save.
    /// </summary>
    private void DeleteSelectedLine(MouseEventArgs args)
    {
        // Example: a line with OrderedQuantity 0 or less is removed, while a line with
        // OrderedQuantity 0.5 is left alone. Nothing happens without a loaded document or a
        // selection.
        if (documentModel is null || selectedLine is null || selectedLine.OrderedQuantity > 0m)
        {
            return;
        }

        // Only the in-memory model changes here. Clearing selectedLine next disables the Delete
        // button again and leaves no line shown as selected.
        documentModel.DocumentLines.Remove(selectedLine);
        selectedLine = null;
    }

    /// <summary>
    /// The line component has already removed the allocation; the line total follows it and the
    /// page redraws, since a plain Action does not re-render the page by itself.
    /// </summary>
    private void HandleDocumentLineAllocationDeleted(DocumentLineModel documentLine)
    {
        // Recomputes the line's quantity from the allocations it still has, so the shown total
        // matches them before the page redraws.
        documentLine.RecalculateQuantity();
        StateHasChanged();
    }
}
