/*
 * Shows confirmed documents of type EC in a table and returns the selected one. The Customer
 * parameter, when set, limits the list to that customer. LoadData fetches every matching document
 * with its customer, the customer's addresses and the delivery address. It sorts them by target
 * date and pages the list in memory. Submit converts the selected model back to an entity for the
 * dialog result.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Interfaces;

namespace Server.Client.Dialogs;

public partial class DocumentECSearchDialog : ComponentBase
{
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = default!;
    [Parameter] public Customer? Customer { get; set; }

    public List<DocumentModel>? items { get; set; }
    public DocumentModel? selectedDocument { get; set; }

    [Inject] private ISeriesService SeriesService { get; set; } = default!;
    [Inject] private ISupplierService SupplierService { get; set; } = default!;
    [Inject] private IDocumentTypeService DocumentTypeService { get; set; } = default!;
    [Inject] private IDocumentService DocumentService { get; set; } = default!;

    public async Task<TableData<DocumentModel>> LoadData(TableState state)
    {
        // The dotted path loads the customer's addresses through the customer navigation.
        var includes = new[]
        {
            nameof(Document.Customer),
            nameof(Document.Customer) + "." + nameof(Document.Customer.CustomerAddresses),
            nameof(Document.DeliveryCustomerAddress)
        };
        var filter = new DocumentFilter
        {
            DocumentTypeId = DocumentType.ECId,
            DocumentStatusIds = [DocumentStatus.ConfirmedId],
            CustomerId = Customer?.Id
        };

        // All matches come back in one call and are ordered newest target date first before
        // paging.
        var documents = (await DocumentService.GetAllAsync(filter: filter, includes: includes))
            .OrderByDescending(d => d.TargetDate)
            .ToList();

        var total = documents.Count;
        // Paging is done here: with Page 2 and PageSize 10, items 20 through 29 are returned,
        // while TotalItems keeps the full count.
        var pagedItems = documents.Skip(state.Page * state.PageSize).Take(state.PageSize).ToArray();
        return new TableData<DocumentModel>
        {
            TotalItems = total,
            Items = pagedItems.Select<Document, DocumentModel>(d =>
            {
                // Returning the Document where a DocumentModel is expected relies on a conversion
                // defined between the two types.
                return d;
            })
        };
    }

    /// <summary>
    /// Returns the picked order as a Document, which the new-document page reads.
    /// </summary>
    private void Submit() => MudDialog.Close(DialogResult.Ok(selectedDocument?.GetEntity()));
    /// <summary>
    /// Closes the dialog as cancelled, with no document returned.
    /// </summary>
    private void Cancel() => MudDialog.Cancel();
}
