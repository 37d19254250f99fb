/*
 * Shows the documents of one document type, chosen by the route's code, as two lists: open
 * documents paired with any active lease, and today's documents in any status other than draft or
 * open. Initialization resolves the type first, because both list filters read its Id. It then
 * loads both lists concurrently and registers handlers so that document or lease events reload
 * them. Text from the layout service, or Enter in the barcode field, is looked up as a document
 * barcode and opens the scan terminal page for a match. Dispose removes each subscription made
 * during initialization.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Server.Client.Components;
using Server.Client.Services;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Util;
using System.Linq;

namespace Server.Client.Pages
{
    [Route("/Documents/{DocType}")]
    public partial class DocumentList : IDisposable
    {
        /// <summary>
        /// Called with the null-forgiving operator during initialization, so an ancestor must
        /// cascade this value or the call throws a NullReferenceException.
        /// </summary>
        [CascadingParameter(Name = "ChangeLoaderVisibility")]
        public Action<bool>? ChangeLoaderVisibility { get; set; }

        [CascadingParameter(Name = "OnTerminalSettingsClick")]
        public required EventCallback<MouseEventArgs> OnTerminalSettingsClick { get; set; }

        private string Title => "Documentos";

        [Parameter]
        public string? DocType { get; set; }

        bool isLoading = false;

        SettingsComponent settingsComponent;

        /// <summary>
        /// Open documents with their lease, newest first; null until the first load finishes.
        /// </summary>
        List<DocumentModel>? documents;
        /// <summary>
        /// Today's documents that are neither draft nor open, newest first; null until the first
        /// load finishes.
        /// </summary>
        List<DocumentModel>? previousDocuments;

        /// <summary>
        /// Set by RefreshDocumentTypes from the route's DocType and read by both list filters and
        /// the barcode check.
        /// </summary>
        private DocumentType documentType;

        private bool isSettingsOpen = false;

        [Inject] private ISnackbar Snackbar { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private LayoutService LayoutService { get; set; }
        [Inject] private IEntityEventStore EntityEventStore { get; set; }
        [Inject] private IDocumentTypeService DocumentTypeService { get; set; }
        [Inject] private IDocumentStatusService DocumentStatusService { get; set; }
        [Inject] private IDocumentService DocumentService { get; set; }
        [Inject] private IDocumentLeaseStore DocumentLeaseStore { get; set; }
        [Inject] private IDialogService DialogService { get; set; }

        protected override async Task OnInitializedAsync()
        {
            isLoading = true;
            ChangeLoaderVisibility!(true);

            // Must finish before the lists load, since their filters dereference documentType.Id.
            await RefreshDocumentTypes();

            await RefreshDocuments();

            // Any document change triggers a full reload of both lists. A change in holds also
            // reloads both lists, so the holder shown beside each open document stays current.
            EntityEventStore.RegisterHandler<EntityChangedEvent<Document, Guid>>(HandleDocumentChanged);
            EntityEventStore.RegisterHandler<DocumentLeaseChangedEvent>(HandleDocumentLeaseChanged);

            LayoutService.OnTextInputAction += HandleTextInputAction;

            isLoading = false;
            ChangeLoaderVisibility!(false);
        }

        /// <summary>
        /// The reload's task is discarded so the event handler returns without waiting.
        /// </summary>
        private void HandleDocumentChanged(EntityChangedEvent<Document, Guid> e)
        {
            _ = RefreshDocuments(true);
        }

        private void HandleDocumentLeaseChanged(DocumentLeaseChangedEvent e)
        {
            _ = RefreshDocuments(true);
        }

        private async Task RefreshDocumentTypes()
        {
            var types = await DocumentTypeService.GetAllAsync();
            // First throws if no type has a Code equal to DocType, so an unknown route code fails
            // initialization.
            this.documentType = types.First(dt => dt.Code == DocType);
        }

        private async Task RefreshDocuments(bool forceRefresh = false)
        {
            // Both queries start before either is awaited, so they run concurrently, and each
            // writes only its own field.
            var refreshOpenDocumentTask = RefreshOpenDocuments();

            var refreshPreviousDocumentTask = RefreshPreviousDocuments();

            await Task.WhenAll(refreshOpenDocumentTask, refreshPreviousDocumentTask);

            // Event handlers call this outside the render cycle, so the re-render goes through
            // InvokeAsync; the initial load needs none because the component renders after
            // OnInitializedAsync.
            if (forceRefresh)
            {
                await InvokeAsync(StateHasChanged);
            }
        }

        private async Task RefreshOpenDocuments()
        {
            var filter = new DocumentFilter
            {
                DocumentTypeId = documentType.Id!.Value,
                DocumentStatusIds =
                [
                    DocumentStatus.OpenId
                ],
            };

            var documents = await DocumentService.GetAllAsync(filter: filter, includes: DocumentUtil.PdaListIncludes);
            // Every active lease is fetched in one call and matched to documents in memory.
            var documentLeases = await DocumentLeaseStore.GetActiveAsync();

            documents = documents
                .OrderByDescending(d => d.Date)
                .ToList();

            this.documents = documents
                .Select(document =>
                {
                    // Takes the first lease whose DocumentId equals this document's Id, for
                    // example a lease with DocumentId 7 attaches to document 7; with no match
                    // DocumentLease stays null.
                    return new DocumentModel
                    {
                        Document = document,
                        DocumentLease = documentLeases.FirstOrDefault(dl => dl.DocumentId != null && dl.DocumentId == document.Id)
                    };
                })
                .ToList();
        }

        private async Task RefreshPreviousDocuments()
        {
            // Date is today and draft and open are excluded, so this list never shares a document
            // with the open list.
            var filter = new DocumentFilter
            {
                DocumentTypeId = documentType.Id!.Value,
                Date = DateTime.Today,
                ExcludedDocumentStatusIds =
                [
                    DocumentStatus.DraftId,
                    DocumentStatus.OpenId
                ]
            };

            var documents = await DocumentService.GetAllAsync(filter: filter, includes: DocumentUtil.PdaListIncludes);

            this.previousDocuments = documents
                .OrderByDescending(d => d.Date)
                .Select(d => new DocumentModel { Document = d })
                .ToList();
        }

        /// <summary>
        /// Any text the layout service reports is handled as a barcode.
        /// </summary>
        private async void HandleTextInputAction(string text)
        {
            await ProcessBarcode(text);
        }

        private async Task ProcessBarcode(string barcodeText)
        {
            Document? document = await DocumentService.FindByBarcodeAsync(barcodeText);

            // A barcode that belongs to a document of another type is rejected with the same
            // message as an unknown barcode.
            if (document == null || document.DocumentTypeCode != documentType.Code)
            {
                Snackbar.Add("Documento não encontrado", Severity.Error, options =>
                {
                    options.RequireInteraction = false;
                });
                return;
            }

            // The route uses the found document's Barcode, not the raw input text.
            NavigationManager.NavigateTo($"/scan-terminal/Documents/{documentType.Code}/{document.Barcode}");
        }

        private async Task HandleBarcodeKeyDown((KeyboardEventArgs, string) parameters)
        {
            // Either property equal to "Enter" counts, so the lookup runs whether the key is
            // identified by Code or by Key; other keys do nothing.
            if (parameters.Item1.Code == "Enter" || parameters.Item1.Key == "Enter")
            {
                string data = parameters.Item2;

                // The settings panel is closed before the lookup, so it is shut when navigation or
                // the error snackbar follows.
                CloseSettings();

                await ProcessBarcode(data);
            }

            await Task.CompletedTask;
        }

        private Task OnSettingsClick(MouseEventArgs args)
        {
            // The same button both opens and closes the panel.
            isSettingsOpen = !isSettingsOpen;

            return Task.CompletedTask;
        }

        void CloseSettings()
        {
            isSettingsOpen = false;
        }

        async Task OnTerminalSettingsClose()
        {
            // Both lists reload after terminal settings close, then the page re-renders directly
            // because this runs as a UI callback.
            await RefreshDocuments();
            StateHasChanged();
        }

        public void Dispose()
        {
            // Detaching stops the layout service and the event store from calling this page after
            // it is disposed.
            LayoutService.OnTextInputAction -= HandleTextInputAction;
            // The same method groups passed at registration are passed here, so the handlers
            // match.
            EntityEventStore.UnregisterHandler<EntityChangedEvent<Document, Guid>>(HandleDocumentChanged);
            EntityEventStore.UnregisterHandler<DocumentLeaseChangedEvent>(HandleDocumentLeaseChanged);
        }
    }
}
