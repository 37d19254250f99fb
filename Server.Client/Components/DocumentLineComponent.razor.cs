/*
 * Code-behind for the component that renders one document line and its allocations. Add, duplicate
 * and edit clicks are passed to the parent's callbacks together with this line. Quality-control
 * and quantity changes are handled here through MudBlazor dialogs. Quantity dialogs change an
 * allocation's Quantity and then ask the line to recalculate, which feeds RemainingQuantity and
 * the red or green indicator colours.
 */
using CloneExtensions;
using Server.Client.Dialogs;
using Server.Client.Models;
using Shared.Common.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Shared.Common.Entities;
using Shared.Common.ValueObjects;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace Server.Client.Components;

public partial class DocumentLineComponent : ComponentBase
{
    [Parameter] public required DocumentLineModel DocumentLine { get; set; }
    /// <summary>
    /// The document type's operation: shipments show the lot's own code, receipts the supplier's
    /// lot code and the quantity edit button.
    /// </summary>
    [Parameter] public required OperationType OperationType { get; set; }
    [Parameter] public bool IsSelected { get; set; }
    [Parameter] public bool IsViewMode { get; set; }
    [Parameter] public Action<DocumentLineModel> OnDocumentLineAllocationDeleted { get; set; }
    [Parameter] public required EventCallback<DocumentLineModel> OnAddDocumentLineAllocationClick { get; set; }
    /// <summary>
    /// The tuple carries both the line and the clicked allocation, so the parent handler knows
    /// which allocation of which line to copy.
    /// </summary>
    [Parameter] public required EventCallback<(DocumentLineModel DocumentLine, DocumentLineAllocationModel DocumentLineAllocationModel)> OnDuplicateDocumentLineAllocationClick { get; set; }
    [Parameter] public required EventCallback<(DocumentLineModel DocumentLine, DocumentLineAllocationModel DocumentLineAllocationModel)> OnEditDocumentLineAllocationClick { get; set; }
    /// <summary>
    /// Blazor collects any attribute that matches no declared parameter into this dictionary.
    /// </summary>
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> AdditionalAttributes { get; set; } = new Dictionary<string, object>();

    /// <summary>
    /// Starts as not passed, so the quality-control indicator shows red until the dialog returns an
    /// updated model with IsApproved set.
    /// </summary>
    private DummyQualityControlModel DummyQualityControlModel { get; set; } = new() { IsApproved = false };
    /// <summary>
    /// Recomputed on every render, so replacing the model after the dialog closes is enough to
    /// change the colour.
    /// </summary>
    private string QualityControlColor => DummyQualityControlModel.IsApproved
        ? MudBlazor.Colors.Green.Lighten1
        : MudBlazor.Colors.Red.Darken1;

    // Campo para "falta" (RemainingQuantity): Qty.Ordered - Qty.Delivered
    private decimal RemainingQuantity
    {
        // Over-delivery is clamped to zero: ordered 10 and delivered 12 gives -2, shown as 0;
        // ordered 10 and delivered 4 gives 6.
        get
        {
            var ordered = DocumentLine.OrderedQuantity;
            var delivered = DocumentLine.Quantity;
            var remaining = ordered - delivered;
            return remaining < 0 ? 0 : remaining;
        }
    }


    /// <summary>
    /// Green only when nothing remains, which includes over-delivered lines because of the clamp.
    /// </summary>
    private string QuantityColor => RemainingQuantity == decimal.Zero
        ? MudBlazor.Colors.Green.Lighten1
        : MudBlazor.Colors.Red.Darken1;

    /// <summary>
    /// Set by Blazor's dependency injection before the handlers can run; default! only silences the
    /// nullable warning.
    /// </summary>
    [Inject] private IDialogService DialogService { get; set; } = default!;

    private async Task HandleAddDocumentLineAllocationClick()
    {
        // Passes the whole line so the parent can attach a new allocation to it.
        await OnAddDocumentLineAllocationClick.InvokeAsync(DocumentLine);
    }

    private async Task HandleDuplicateDocumentLineAllocationClick(DocumentLineAllocationModel documentLineAllocationModel)
    {
        await OnDuplicateDocumentLineAllocationClick.InvokeAsync((DocumentLine, documentLineAllocationModel));
    }

    private async Task HandleEditDocumentLineAllocationClick(DocumentLineAllocationModel documentLineAllocationModel)
    {
        await OnEditDocumentLineAllocationClick.InvokeAsync((DocumentLine, documentLineAllocationModel));
    }

    private async Task HandleQualityControlClick()
    {
        DialogOptions dialogOptions = new() { Position = DialogPosition.TopCenter, MaxWidth = MaxWidth.ExtraExtraLarge, FullWidth = true };
        DialogParameters<QualityControlDialog> dialogParameters = [];
        // The dialog edits a copy, so only OK's result is taken.
        dialogParameters.Add(x => x.DummyQualityControlModel, DummyQualityControlModel.GetClone());

        var dialog = await DialogService.ShowAsync<QualityControlDialog>(null, dialogParameters, dialogOptions);
        var result = await dialog.Result;

        // A cancelled dialog, or one closed without data, leaves the current model and colour
        // unchanged.
        if (result is not null && result.Data is not null)
        {
            // Data of any other type is ignored rather than cast.
            if (result.Data is DummyQualityControlModel updatedOperation)
            {
                DummyQualityControlModel = updatedOperation;
            }
        }
    }

    private async Task HandleEditAllocationQuantityClick(DocumentLineAllocationModel documentLineAllocation)
    {
        DialogOptions dialogOptions = new() { Position = DialogPosition.TopCenter };
        DialogParameters<QuantityDialog> dialogParameters = [];
        // The dialog opens with the allocation's current quantity, and a returned value replaces
        // it outright.
        dialogParameters.Add(x => x.Quantity, documentLineAllocation.Quantity);

        var dialog = await DialogService.ShowAsync<QuantityDialog>(null, dialogParameters, dialogOptions);
        var result = await dialog.Result;

        if (result is not null && result.Data is not null)
        {
            if (result.Data is decimal updatedQuantity)
            {
                documentLineAllocation.Quantity = updatedQuantity;
                // Called after each allocation change so the line can bring its own Quantity,
                // which RemainingQuantity reads, up to date.
                DocumentLine.RecalculateQuantity();
            }
        }
    }

    private async Task HandleAddAllocationQuantityClick(DocumentLineAllocationModel documentLineAllocation)
    {
        DialogOptions dialogOptions = new() { Position = DialogPosition.TopCenter };
        DialogParameters<QuantityDialog> dialogParameters = [];
        // Starts at one because the entered value is an increment, not a new total.
        dialogParameters.Add(x => x.Quantity, decimal.One);

        var dialog = await DialogService.ShowAsync<QuantityDialog>(null, dialogParameters, dialogOptions);
        var result = await dialog.Result;

        if (result is not null && result.Data is not null)
        {
            if (result.Data is decimal quantity)
            {
                // Adds to the existing amount: an allocation of 5 with a dialog result of 3
                // becomes 8.
                documentLineAllocation.Quantity += quantity;
                DocumentLine.RecalculateQuantity();
            }
        }
    }

}
