/*
 * Lets the user pick a confirmed document of the RF type, optionally narrowed to the Supplier
 * parameter, and hands the choice back to the dialog's caller. ServerReload filters, sorts the
 * newest first, pages in memory and wraps each row in a DocumentModel. Submit turns the selected
 * row back into its entity before closing.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Interfaces;

namespace Server.Client.Dialogs;

public partial class DocumentRMSearchDialog : ComponentBase
{
    [Inject] private ISeriesService SeriesService { get; set; }
    
    [Inject] private ISupplierService SupplierService { get; set; }
    
    [Inject] private IDocumentTypeService DocumentTypeService { get; set; } 
    
    [Inject] private IDocumentService DocumentService { get; set; }

    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; }

    [Parameter]
    public Supplier Supplier { get; set; } = null;
    
    public List<Shared.Common.Models.DocumentModel> items { get; set; } = new List<Shared.Common.Models.DocumentModel>();
    
    public Shared.Common.Models.DocumentModel selectedDocument { get; set; }

    private async Task<TableData<Shared.Common.Models.DocumentModel>> ServerReload(TableState state, CancellationToken token)
    {
        string[] includes = {nameof(Document.Supplier)};

        DocumentFilter documentFilter = new DocumentFilter
        {
            DocumentTypeId = Shared.Common.Entities.DocumentType.RFId,
            DocumentStatusIds = [Shared.Common.Entities.DocumentStatus.ConfirmedId],
            SupplierId = Supplier?.Id
        };
        var entities = (await DocumentService.GetAllAsync(filter: documentFilter, includeProperties: includes)).ToList();

        // Sorting before Skip/Take orders the whole result set, so page 1 always starts with the
        // latest DocDate overall.
        entities = entities.OrderByDescending(d => d.DocDate).ToList();
        
        int totalItems = entities.Count();
        
        var pageData = entities
            .Skip(state.Page * state.PageSize)
            .Take(state.PageSize)
            .ToArray();

        return new TableData<Shared.Common.Models.DocumentModel>()
        {
            TotalItems = totalItems,
            Items = pageData.Select(d => new Shared.Common.Models.DocumentModel(d))
        };
    }

    /// <summary>
    /// Returns the picked document as a Document, which the new-document page reads.
    /// </summary>
    private void Submit() => MudDialog.Close(DialogResult.Ok(selectedDocument?.GetEntity()));
    /// <summary>
    /// Closes as cancelled with no data. Submit instead closes with Ok, and its value is null when
    /// no row is selected.
    /// </summary>
    private void Cancel() => MudDialog.Cancel();
}
