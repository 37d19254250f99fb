/*
 * Shows home-page counts. On first initialization it requests five filtered document counts, an
 * offline shipment count and a tally of terminals with unfinished production runs, and stores each
 * in its own field. Each document count pairs one document type with a status list through
 * DocumentService, while the production-run figure is worked out on the client from the returned
 * runs. An ancestor's cascading callback shows and hides a shared loader around the whole load.
 * Nothing here fetches the counts again after initialization.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Linq;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Interfaces;
using Microsoft.JSInterop;

namespace Server.Client.Pages
{
    [Route("/")]
    public partial class Home
    {
        /// <summary>
        /// An ancestor supplies this by name. OnInitializedAsync calls it with true before loading
        /// and with false afterwards, dereferencing it with !, so a missing cascade throws before
        /// any request is made.
        /// </summary>
        [CascadingParameter(Name = "ChangeLoaderVisibility")]
        public Action<bool>? ChangeLoaderVisibility { get; set; }
        private bool isLoading = false;

        [CascadingParameter(Name = "OnTerminalSettingsClick")] public required EventCallback<MouseEventArgs> OnTerminalSettingsClick { get; set; }

        [Inject] private ISnackbar snackbar { get; set; } = null!;
        [Inject] private IProductionRunService ProductionRunService { get; set; } = null!;
        [Inject] private IDialogService DialogService { get; set; } = null!;
        [Inject] private IJSRuntime JSRuntime {  get; set; }= null!;
        [Inject] private ITerminalService terminalService { get; set; } = null!;
        [Inject] private IOfflineShipmentService OfflineShipmentService { get; set; } = null!;
        [Inject] private IDocumentStatusService DocumentStatusService { get; set; } = null!;
        [Inject] private IDocumentTypeService DocumentTypeService { get; set; } = null!;
        [Inject] private IDocumentService DocumentService { get; set; } = null!;
        [Inject] private IDiagnosticsService DiagnosticsService { get; set; } = null!;
        [Inject] private NavigationManager NavigationManager { get; set; } = null!;

        /// <summary>
        /// Each count starts at zero and stays at zero if its request fails, because the assignment
        /// after the failing await never runs.
        /// </summary>
        private int numInTransitGTs = 0;
        private int numOpenGTs = 0;
        private int numRMs = 0;
        private int numEXs = 0;
        private int numMSs = 0;
        private int numPRs = 0;
        private int numOEs = 0;
        private async Task RefreshDataAsync()
        {
            // All seven counts are requested concurrently. Each task writes only its own field, so
            // their completion order doesn't matter. An exception from any of them propagates out
            // of WhenAll; the hide steps in OnInitializedAsync run all the same.
            await Task.WhenAll(
                RefreshOpenGTs(),
                RefreshInTransitGTs(),
                RefreshRMs(),
                RefreshMSs(),
                RefreshPRs(),
                RefreshEXs(),
                RefreshOEs());
        }

        /// <summary>
        /// The loader is shown before any request starts and hidden once every count has arrived or
        /// one has failed. Rendering between these points still shows the zero defaults.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Set loading state to true
            isLoading = true;
            // This call sits outside the try, so if it throws, the finally below never runs and no
            // count request is made.
            ChangeLoaderVisibility!.Invoke(true);
            
            try
            {
                await RefreshDataAsync();
            }
            finally
            {
                Console.WriteLine("Home.OnInitializedAsync - Setting IsLoading=false");
                // Set loading state to false when data is loaded, or a request has failed
                ChangeLoaderVisibility!.Invoke(false);
                isLoading = false;
            }
        }

        private async Task RefreshEXs()
        {
            // Only EX documents in the Open status are counted; EX documents in other statuses are
            // left out.
            var documentFilter = new DocumentFilter()
            {
                DocumentTypeId = DocumentType.EXId,
                DocumentStatusIds = [DocumentStatus.OpenId],
            };
            numEXs = await DocumentService.GetCountAsync(documentFilter);
        }

        /// <summary>
        /// GT documents are counted twice with the same type but different status lists. InTransit
        /// GTs go into this field and Open GTs go into numOpenGTs.
        /// </summary>
        private async Task RefreshInTransitGTs()
        {
            var documentFilter = new DocumentFilter()
            {
                DocumentTypeId = DocumentType.GTId,
                DocumentStatusIds = [DocumentStatus.InTransitId],
            };
            numInTransitGTs = await DocumentService.GetCountAsync(documentFilter);
        }

        private async Task RefreshMSs()
        {
            var documentFilter = new DocumentFilter()
            {
                DocumentTypeId = DocumentType.MSId,
                DocumentStatusIds = [DocumentStatus.OpenId],
            };
            numMSs = await DocumentService.GetCountAsync(documentFilter);
        }

        private async Task RefreshOEs()
        {
            // No document type applies here; offline shipments are filtered only by the
            // GoodsReceipt status code.
            var shipmentFilter = new OfflineShipmentFilter()
            {
                OfflineShipmentStatusCodes = [Shared.Common.Enums.OfflineShipmentStatusCode.GoodsReceipt],
            };
            numOEs = await OfflineShipmentService.GetCountAsync(shipmentFilter);
        }

        private async Task RefreshOpenGTs()
        {
            var documentFilter = new DocumentFilter()
            {
                DocumentTypeId = DocumentType.GTId,
                DocumentStatusIds = [DocumentStatus.OpenId],
            };
            numOpenGTs = await DocumentService.GetCountAsync(documentFilter);
        }

        private async Task RefreshPRs()
        {
            // The service returns the runs themselves, not a count, so the count is taken on the
            // client.
            var prodRuns = await ProductionRunService.GetUnfinishedAsync();

            // Grouping by TerminalId counts terminals, not runs. For example, unfinished runs on
            // terminals 1, 1 and 2 form two groups, so numPRs becomes 2, and an empty result gives
            // 0.
            var prodRunGroups = prodRuns.GroupBy(x => x.TerminalId).ToList();

            numPRs = prodRunGroups.Count();

        }

        private async Task RefreshRMs()
        {
            // RM documents use the same filter shape as EX, MS and open GT, with type RM and only
            // the Open status.
            var documentFilter = new DocumentFilter()
            {
                DocumentTypeId = DocumentType.RMId,
                DocumentStatusIds = [DocumentStatus.OpenId],
            };
            numRMs = await DocumentService.GetCountAsync(documentFilter);
        }

    }
}
