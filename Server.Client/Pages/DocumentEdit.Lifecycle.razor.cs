/*
 * Loads reference data for the document edit page, keeps the open document and its supplier in
 * step with change events, holds a short lease on the document, and closes it as finished or in
 * transit. The Refresh methods pick fixed statuses, the document type and the pallet handling unit
 * type from service lists and store them in fields that Finish and InTransit read, so they must
 * run before either action. Both event handlers run their reload through InvokeAsync and report
 * failures in a snackbar.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Shared.Common.Entities;
using Shared.Common.Models;
using Shared.Common.ValueObjects;
using Shared.Events;
using Shared.Util;
using System.Threading.Tasks;

namespace Server.Client.Pages;

public partial class DocumentEdit : ComponentBase, IAsyncDisposable
{
    async Task RefreshDocumentStatuses()
    {
        var documentStatus = await DocumentStatusService.GetAllAsync();
        // Each lookup uses First, so a list missing any of the four codes throws and the statuses
        // after it stay unset.
        canceledDocumentStatus = documentStatus.First(x => x.Code == DocumentStatus.Canceled);
        finishedDocumentStatus = documentStatus.First(x => x.Code == DocumentStatus.Finished);
        openDocumentStatus = documentStatus.First(x => x.Code == DocumentStatus.Open);
        inTransitDocumentStatus = documentStatus.First(x => x.Code == DocumentStatus.InTransit);
    }

    async Task RefreshDocumentTypes()
    {
        var documentType = await DocumentTypeService.GetAllAsync();
        // DocTypeCode must be set before this runs; the chosen type's OperationType decides
        // whether Finish or InTransit prints.
        DocumentType = documentType.First(x => x.Code == DocTypeCode);
    }

    async Task RefreshHandlingUnitTypes()
    {
        var handlingUnitTypes = await HandlingUnitTypeService.GetAllAsync();
        _palletHandlingUnitType = handlingUnitTypes.First(x => x.Code == HandlingUnitTypeCode.PalletBox);
    }

    async Task RefreshLotTypes()
    {
        LotTypes = await LotTypeService.GetAllAsync();
    }

    async Task LoadSupplier()
    {
        // Only a model with a supplier id is reloaded; if the lookup returns null, the current
        // supplier object is kept.
        if (documentModel?.Supplier?.Id != null)
        {
            var supplier = await SupplierService.FindByIdAsync(documentModel.Supplier.Id!.Value, SupplierUtil.EditIncludes);
            if (supplier != null)
                documentModel.Supplier = supplier;
        }
    }

    /// <summary>
    /// View mode only: another terminal saved this document, so the page shows the stored version.
    /// Updates of other documents are ignored.
    /// </summary>
    async void OnDocumentUpdatedAsync(EntityUpdatedEvent<Document, Guid> evt)
    {
        // Events carrying no entity, or another document's id, are dropped here, as is any event
        // before the model has an id.
        if (documentModel?.Id is null || evt.Entity?.Id != documentModel.Id)
            return;

        // async void: a failed reload is shown here, since no caller could catch it.
        try
        {
            await InvokeAsync(async () =>
            {
                // Passing the current IsLocked keeps the lock state across the reload.
                await LoadDocumentAsync(evt.Entity.Id!.Value, documentModel.IsLocked);
                Snackbar.Add("Documento aberto foi atualizado", Severity.Warning, options =>
                {
                    options.VisibleStateDuration = 10000;
                    options.ShowCloseIcon = true;
                });
            });
        }
        catch (Exception ex)
        {
            Snackbar.Add($"Erro interno: {ex.Message}", Severity.Error);
        }
    }

    /// <summary>
    /// A change to the document's supplier (e.g. a new egg producer site added from the allocation
    /// dialog) reloads it, so the dialogs offer its current data.
    /// </summary>
    async void OnSupplierUpsertedAsync(EntitiesChangedEvent<Supplier, Guid> evt)
    {
        // The pattern both rejects a missing supplier id and binds it for the Contains check.
        if (documentModel?.Supplier?.Id is not Guid supplierId || !evt.Ids.Contains(supplierId))
            return;

        try
        {
            await InvokeAsync(async () =>
            {
                await LoadSupplier();
                // The event arrives outside the component's own render cycle, so a render is
                // requested explicitly.
                StateHasChanged();
            });
        }
        catch (Exception ex)
        {
            Snackbar.Add($"Erro interno: {ex.Message}", Severity.Error);
        }
    }

    async Task RenewDocumenLease()
    {
        // Nothing happens while disconnected. An existing lease is renewed first; if there was
        // none or renewal returns null, a new 30-second lease is acquired, which needs non-null
        // document and terminal ids.
        if (LayoutService.IsConnected)
        {
            if (documentLease != null)
            {
                documentLease = await DocumentLeaseStore.RenewAsync(documentLease, TimeSpan.FromSeconds(30));
            }

            if (documentLease == null)
            {
                documentLease = await DocumentLeaseStore.AcquireAsync(documentModel.Id!.Value, CurrentTerminal.Id!.Value, TimeSpan.FromSeconds(30));
            }
        }
    }

    async Task Finish()
    {
        if (documentModel != null)
        {
            // A line with requested 10 and satisfied 8 makes All false and shows the prompt; any
            // answer other than yes, including closing it, cancels. No lines at all counts as
            // satisfied.
            if (documentModel.DocumentLines.All(x => x.SatisfiedQuantity >= x.RequestedQuantity) == false)
            {
                if (await DialogService.ShowMessageBoxAsync("Atenção!",
                    "O documento não foi totalmente satisfeito!\nTem a certeza que quer fechar o documento?",
                      yesText: "Sim", noText: "Não") != true)
                {
                    return;
                }
            }

            // Only a non-null save result goes on to print, show success and leave the page.
            var result = await SaveAsync(finishedDocumentStatus);

            if (result != null)
            {
                // Printing on finish applies to Outgoing document types only.
                if (DocumentType.OperationType == OperationType.Outgoing)
                {
                    await TryPrintDocument(result.Value);
                }

                Snackbar.Add("Documento Finalizado!", Severity.Success, op => op.HideIcon = true);
                GoBack();
            }
        }
    }

    async Task InTransit()
    {
        if (documentModel != null)
        {
            if (documentModel.DocumentLines.All(x => x.SatisfiedQuantity >= x.RequestedQuantity) == false)
            {
                if (await DialogService.ShowMessageBoxAsync("Atenção!",
                    "O documento não foi totalmente satisfeito!\nTem a certeza que quer fechar o documento?",
                      yesText: "Sim", noText: "Não") != true)
                {
                    return;
                }
            }

            // Same flow as Finish, but the saved status is in transit.
            var result = await SaveAsync(inTransitDocumentStatus);

            if (result != null)
            {
                // Here printing applies to External document types, not Outgoing.
                if (DocumentType.OperationType == OperationType.External)
                {
                    await TryPrintDocument(result.Value);
                }

                Snackbar.Add("Documento em Transito!", Severity.Success, op => op.HideIcon = true);
                GoBack();
            }
        }
    }
}
