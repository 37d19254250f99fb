/*
 * Fills a MudBlazor server-side table with documents of one type, each loaded with its supplier,
 * and pages them in memory. ServerReload finds that type once, keeps it in _rfDocumentType, then
 * fetches every matching document and slices out the requested page.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Interfaces;

namespace Server.Client.Dialogs;

public class DocumentRFSearchDialog : ComponentBase
{
    [Inject] private ISeriesService SeriesService { get; set; }
    
    [Inject] private ISupplierService SupplierService { get; set; }
    
    [Inject] private IDocumentTypeService DocumentTypeService { get; set; } 
    
    [Inject] private IDocumentService DocumentService { get; set; }

    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; }

    /// <summary>
    /// Set on the first ServerReload and reused by later calls, so the type list is fetched only
    /// once per dialog instance.
    /// </summary>
    private DocumentType _rfDocumentType = null;
    
    public List<Document> items { get; set; } = new List<Document>();
    
    public Document selectedDocument { get; set; }

    private async Task OnSearch()
    {
        await Task.CompletedTask;
    }

    private async Task<TableData<Document>> ServerReload(TableState state, CancellationToken token)
    {
        if (_rfDocumentType == null)
        {
            List<DocumentType> documentTypes = await DocumentTypeService.GetAllAsync();
            // First throws when no type has this code, so the table load fails instead of running
            // without a type filter.
            _rfDocumentType = documentTypes.First(t => t.Code == Shared.Common.Entities.DocumentType.RFCreatorCode);
        }
        string[] includes = {nameof(Document.Supplier)};

        DocumentFilter documentFilter = new DocumentFilter
        {
            DocumentTypeId = (Guid)_rfDocumentType.Id,
        };
        var entities = (await DocumentService.GetAllAsync(filter: documentFilter, includeProperties: includes)).ToList();

        int totalItems = entities.Count();
        
        // With page 2 and page size 10, rows 21–30 are returned; TotalItems keeps the unpaged
        // count so the pager can show every page.
        var pageData = entities
            .Skip(state.Page * state.PageSize)
            .Take(state.PageSize)
            .ToArray();

        return new TableData<Document>
        {
            TotalItems = totalItems,
            Items = pageData
        };
    }
}
