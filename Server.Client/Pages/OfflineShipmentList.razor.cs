/*
 * Blazor page that shows offline shipments in two lists: open ones with status Pda, and earlier
 * ones with status Current or Previous, each sorted newest first. On initialization it loads both
 * lists while the cascaded loader is shown. It then subscribes to offline-shipment change events,
 * which reload the lists, and to the layout service's text input, which carries scanned barcodes.
 * A barcode from that input or from an Enter key press is looked up through the shipment service.
 * A match navigates to that shipment's scan-terminal page, and a miss shows an error. Disposal
 * detaches both subscriptions and resets the shared layout state.
 */
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Server.Client.Components;
using Server.Client.Dialogs;
using Server.Client.Services;
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.Enums;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Util;

namespace Server.Client.Pages
{
    [Route("/offline-shipments")]
    public partial class OfflineShipmentList : ComponentBase, IDisposable
    {
        #region Cascading Params

        /// <summary>
        /// An ancestor must cascade this, because OnInitializedAsync invokes it without a null
        /// check.
        /// </summary>
        [CascadingParameter(Name = "ChangeLoaderVisibility")]
        public Action<bool>? ChangeLoaderVisibility { get; set; }

        [CascadingParameter(Name = "OnTerminalSettingsClick")]
        public required EventCallback<MouseEventArgs> OnTerminalSettingsClick { get; set; }


        #endregion

        [Inject]
        private ISnackbar Snackbar { get; set; } = null!;

        [Inject]
        private NavigationManager NavigationManager { get; set; } = null!;

        [Inject]
        private LayoutService LayoutService { get; set; } = null!;

        [Inject]
        private IEntityEventStore EntityEventStore { get; set; } = null!;

        [Inject]
        private IOfflineShipmentService OfflineShipmentService { get; set; } = null!;

        [Inject]
        private IDialogService DialogService { get; set; } = null!;

        private bool isLoading;

        #region Child Components

        private SettingsComponent settingsComponent = null!;

        #endregion

        #region Data Lists

        /// <summary>
        /// Both lists are replaced with new lists on each refresh rather than modified in place.
        /// </summary>
        private List<OfflineShipmentModel> offlineShipments = new List<OfflineShipmentModel>();
        private List<OfflineShipmentModel> previousOfflineShipments = new List<OfflineShipmentModel>();

        #endregion

        private bool isSettingsOpen = false;

        private async Task RefreshOfflineShipments(bool forceRefresh = false)
        {
            // Both queries run concurrently, and each one assigns only its own list field, so they
            // do not overwrite each other.
            await Task.WhenAll(RefreshOpenOfflineShipments(), RefreshPreviousOfflineShipments());

            // Event-driven reloads arrive outside Blazor's own render cycle, so they must request
            // a render, on the renderer's dispatcher; the initial load relies on the render that
            // follows OnInitializedAsync.
            if (forceRefresh)
            {
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Refreshes without forcing and then renders directly, which suits callers that are
        /// already on the renderer's dispatcher.
        /// </summary>
        private async Task ReloadOfflineShipments()
        {
            await RefreshOfflineShipments();
            StateHasChanged();
        }

        private async Task RefreshOpenOfflineShipments()
        {
            // Shipments are ordered by InsertDate descending, so one inserted at 11:00 is listed
            // before one inserted at 10:00.
            var loadedOfflineShipments = (await OfflineShipmentService.GetAllAsync(filter: new OfflineShipmentFilter
            {
                OfflineShipmentStatusCodes = [
                    OfflineShipmentStatusCode.Pda
                ]
            }, include: OfflineShipmentUtil.PdaListIncludes))
                .OrderByDescending(ics => ics.InsertDate)
                .ToList();
            offlineShipments = loadedOfflineShipments
                .Select(ObjectExtensions.Clone<OfflineShipmentModel>)
                .ToList();
        }

        private async Task RefreshPreviousOfflineShipments()
        {
            var loadedOfflineShipments = (await OfflineShipmentService.GetAllAsync(filter: new OfflineShipmentFilter
            {
                OfflineShipmentStatusCodes = [
                    OfflineShipmentStatusCode.Current,
                    OfflineShipmentStatusCode.Previous
                ]
            }, include: OfflineShipmentUtil.PdaListIncludes))
                .OrderByDescending(ics => ics.InsertDate)
                .ToList();
            previousOfflineShipments = loadedOfflineShipments
                .Select(ObjectExtensions.Clone<OfflineShipmentModel>)
                .ToList();
        }

        protected override async Task OnInitializedAsync()
        {
            isLoading = true;
            // The loader is shown before loading starts, and the finally block hides it even when
            // a query throws.
            ChangeLoaderVisibility!(true);

            try
            {
                await RefreshOfflineShipments();

                // Subscriptions are made only after the first load succeeds, so a failed load
                // leaves no handlers attached.
                EntityEventStore.RegisterHandler<EntityChangedEvent<OfflineShipment, Guid>>(HandleOfflineShipmentChanged);
                LayoutService.OnTextInputAction += OnBarcodeScanned;
            }
            finally
            {
                isLoading = false;
                ChangeLoaderVisibility!(false);
            }
        }

        /// <summary>
        /// The returned task is discarded and nothing awaits it. Passing true makes the refresh
        /// request a render through InvokeAsync.
        /// </summary>
        private void HandleOfflineShipmentChanged(EntityChangedEvent<OfflineShipment, Guid> e) => _ = RefreshOfflineShipments(true);

        private async Task HandleBarcodeKeyDown((KeyboardEventArgs keyboardEvent, string text) args)
        {
            // Both Code and Key are checked, so Enter is recognised whichever of the two the event
            // reports; any other key does nothing.
            if (args.keyboardEvent.Code == "Enter" || args.keyboardEvent.Key == "Enter")
            {
                var barcode = args.text;
                // Settings are closed before the lookup, so the panel is not left open when a
                // match navigates away.
                CloseSettings();
                await ProcessBarcode(barcode);
            }

            await Task.CompletedTask;
        }

        /// <summary>
        /// The method has to match the layout service's string event, so it is async void and its
        /// caller never awaits it.
        /// </summary>
        private async void OnBarcodeScanned(string text)
        {
            await ProcessBarcode(text);
        }

        private async Task ProcessBarcode(string barcodeText)
        {
            var offlineShipment = await OfflineShipmentService
                .FindByBarcodeAsync(barcodeText);

            if (offlineShipment is null)
            {
                // Duplicates are allowed, so each repeated failed scan shows its own message
                // instead of being merged.
                Snackbar.Add("Documento não encontrado", Severity.Error, options => options.DuplicatesBehavior = SnackbarDuplicatesBehavior.Allow);
                return;
            }

            // The link is built from the barcode stored on the found shipment, not from the
            // scanned text.
            NavigationManager.NavigateTo(GetOfflineShipmentLink(offlineShipment.Barcode));
        }

        /// <summary>
        /// A null barcode interpolates as empty, which gives a link ending in a slash.
        /// </summary>
        private static string GetOfflineShipmentLink(string? barcode) => $"/scan-terminal/offline-shipments/{barcode}";

        private void CloseSettings()
        {
            isSettingsOpen = false;
        }

        /// <summary>
        /// The handlers are detached and the shared layout state is reset so that this page's
        /// barcode reader, change handler and settings action do not carry over to the next page.
        /// </summary>
        void IDisposable.Dispose()
        {
            LayoutService.OnTextInputAction -= OnBarcodeScanned;
            EntityEventStore.UnregisterHandler<EntityChangedEvent<OfflineShipment, Guid>>(HandleOfflineShipmentChanged);
            LayoutService.SetBarcodeReaderVisibility(false);
            LayoutService.SetBarcodeReaderBufferVisibility(false);
            LayoutService.SetTerminalSettingsClickAction(null);
        }
    }
}
