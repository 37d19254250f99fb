/*
 * Shows one offline shipment line: a header with the product name and an add button, a quantity
 * summary comparing allocated with ordered quantity, and one row per allocation with its quantity,
 * packaging, handling unit, lot and best-before details. RenderLineContent builds all of this
 * markup by hand. Add and edit clicks are passed to the parent through EventCallbacks. Delete is
 * handled here: the allocation is removed from the line, the line quantity is recalculated, and
 * only then is the parent notified. IsViewMode hides every button, and the two dialog-based
 * quantity handlers return early when it is set.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Server.Client.Dialogs;
using Shared.Common.Models;

namespace Server.Client.Components;

public partial class OfflineShipmentLineComponent : ComponentBase
{
    /// <summary>
    /// The line being displayed. The component changes this object directly, by removing
    /// allocations and setting quantities, so the parent's instance sees those changes.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public required OfflineShipmentLineModel OfflineShipmentLine { get; set; }

    [Parameter]
    public bool IsSelected { get; set; }

    /// <summary>
    /// When true, no add, edit or delete buttons are rendered and the quantity dialogs are not
    /// opened.
    /// </summary>
    [Parameter]
    public bool IsViewMode { get; set; }

    /// <summary>
    /// This is a plain Action rather than an EventCallback, so invoking it does not by itself
    /// re-render the receiving component. It is called only after the allocation has been removed
    /// and the line quantity recalculated.
    /// </summary>
    [Parameter]
    public Action<OfflineShipmentLineModel>? OnOfflineShipmentLineAllocationDeleted { get; set; }

    /// <summary>
    /// Receives the whole line so the parent can create a new allocation for it.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public required EventCallback<OfflineShipmentLineModel> OnAddOfflineShipmentLineAllocationClick { get; set; }

    /// <summary>
    /// Receives the line together with the allocation whose button was clicked.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public required EventCallback<(OfflineShipmentLineModel OfflineShipmentLine, OfflineShipmentLineAllocationModel OfflineShipmentLineAllocationModel)> OnEditOfflineShipmentLineAllocationClick { get; set; }

    /// <summary>
    /// Collects any attributes passed to the component that match no declared parameter.
    /// </summary>
    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object>? AdditionalAttributes { get; set; }

    /// <summary>
    /// Ordered minus allocated. For example, ordered 10 and quantity 7 gives 3; over-allocation
    /// gives a negative value.
    /// </summary>
    decimal RemainingQuantity => OfflineShipmentLine.OrderedQuantity - OfflineShipmentLine.Quantity;

    string QuantityColor
    {
        get
        {
            // Red while anything is still missing. Green when the line is exactly filled or
            // over-allocated, and also when OrderedQuantity is 0, since the remainder is then zero
            // or negative.
            if (RemainingQuantity > 0)
                return MudBlazor.Colors.Red.Darken1;
            return MudBlazor.Colors.Green.Default;
        }
    }

    [Inject]
    IDialogService DialogService { get; set; } = null!;

    /// <summary>
    /// Sequence numbers are fixed constants tied to source positions so the renderer can match
    /// elements between renders. Inside the loop the same numbers repeat on every iteration, which
    /// is expected. Adding or removing a step means picking numbers that stay unique per position,
    /// not renumbering at run time.
    /// </summary>
    private void RenderLineContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex align-center justify-space-between");
        builder.OpenElement(2, "div");
        builder.OpenElement(3, "p");
        builder.AddAttribute(4, "class", "m-0");
        builder.AddContent(5, OfflineShipmentLine.Product?.Name);
        builder.CloseElement();
        builder.CloseElement();
        if (!IsViewMode)
        {
            // The click is wired through EventCallback.Factory with this component as receiver, so
            // this component re-renders after the parent's handler finishes.
            builder.OpenComponent<MudButton>(6);
            builder.AddComponentParameter(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleAddOfflineShipmentLineAllocationClick));
            builder.AddComponentParameter(8, "Style", "min-width: 35px; height: 35px");
            builder.AddComponentParameter(9, "Class", "rounded-0");
            builder.AddAttribute(10, "ChildContent", AddAllocationButtonContent);
            builder.CloseComponent();
        }
        builder.CloseElement();

        // Stays 0 when nothing was ordered, which hides the missing-quantity section. Ordered 10
        // with quantity 12 gives -2, which is also hidden by the check further down.
        decimal missingQuantity = 0;
        if (OfflineShipmentLine.OrderedQuantity > 0)
            missingQuantity = OfflineShipmentLine.OrderedQuantity - OfflineShipmentLine.Quantity;

        builder.OpenElement(11, "p");
        builder.AddAttribute(12, "class", "m-0");
        builder.OpenElement(13, "span");
        builder.AddAttribute(14, "style", "color: " + QuantityColor);
        // "0.######" drops trailing zeros and keeps up to six decimals; invariant culture always
        // uses a dot. For example, 2.500 becomes "2.5" and 3 becomes "3".
        builder.AddContent(15, OfflineShipmentLine.Quantity.ToString("0.######", CultureInfo.InvariantCulture));
        builder.CloseElement();
        // The " / ordered" part appears only when there is an ordered quantity to compare against.
        if (OfflineShipmentLine.OrderedQuantity > 0)
        {
            builder.AddMarkupContent(16, "<span> / </span> ");
            builder.OpenElement(17, "span");
            builder.AddContent(18, OfflineShipmentLine.OrderedQuantity.ToString("0.######", CultureInfo.InvariantCulture));
            builder.CloseElement();
        }
        builder.OpenElement(19, "span");
        // A non-breaking space keeps the quantity and the unit name on the same line.
        builder.AddContent(20, "\u00A0");
        builder.AddContent(21, OfflineShipmentLine.UOM?.Name);
        builder.CloseElement();
        if (OfflineShipmentLine.OrderedQuantity > 0 && missingQuantity > 0)
        {
            builder.OpenElement(22, "span");
            builder.AddAttribute(23, "class", "m-0");
            builder.AddAttribute(24, "style", "font-size: 0.8em; font-weight: bold");
            builder.AddContent(25, " | Em falta: ");
            builder.OpenElement(26, "span");
            builder.AddAttribute(27, "style", "color: " + MudBlazor.Colors.Red.Darken1);
            builder.AddContent(28, missingQuantity.ToString("0.######", CultureInfo.InvariantCulture));
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "ml-1 mt-2");
        // A null allocation collection is treated as empty, so only the header and summary are
        // rendered.
        foreach (var offlineShipmentLineAllocation in OfflineShipmentLine.OfflineShipmentLineAllocations ?? new ObservableCollection<OfflineShipmentLineAllocationModel>())
        {
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "d-flex justify-space-between align-center mt-1");
            builder.OpenElement(33, "div");

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "d-flex");
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "style", "font-weight: bold");
            builder.OpenElement(38, "span");
            builder.AddContent(39, offlineShipmentLineAllocation.Quantity.ToString("0.######", CultureInfo.InvariantCulture));
            builder.CloseElement();
            builder.AddMarkupContent(40, " ");
            builder.OpenElement(41, "span");
            builder.AddContent(42, offlineShipmentLineAllocation.UOM?.Name);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(43, "div");
            // The wrapping div is always emitted, even without packaging, so every allocation row
            // has the same number of columns.
            if (offlineShipmentLineAllocation.ProductPackaging != null)
            {
                builder.OpenElement(44, "span");
                builder.AddAttribute(45, "style", "font-weight: bold");
                builder.AddMarkupContent(46, "<i class=\"fa-sharp fa-light fa-box\"></i> ");
                builder.AddContent(47, offlineShipmentLineAllocation.ProductPackaging.Name);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(48, "div");
            // A grey icon with no text marks an allocation that has no handling unit.
            if (string.IsNullOrWhiteSpace(offlineShipmentLineAllocation.HandlingUnitIdentifier))
            {
                builder.AddMarkupContent(49, "<span><i class=\"fa-sharp fa-light fa-pallet-boxes\" style=\"color: gray\"></i></span>");
            }
            else
            {
                builder.OpenElement(50, "span");
                builder.AddMarkupContent(51, "<i class=\"fa-sharp fa-light fa-pallet-boxes\"></i> ");
                builder.AddContent(52, offlineShipmentLineAllocation.HandlingUnitIdentifier);
                builder.CloseElement();
            }
            builder.CloseElement();

            // The lot column appears only for lot-tracked products. Product and StockTrackingType
            // are dereferenced without a null check, so every allocation must have them set.
            if (offlineShipmentLineAllocation.Product.StockTrackingType.Code == "lot")
            {
                builder.OpenElement(53, "div");
                if (string.IsNullOrWhiteSpace(offlineShipmentLineAllocation.LotCode))
                {
                    builder.AddMarkupContent(54, "<span><i class=\"fa-sharp fa-light fa-barcode mr-1\" style=\"color: gray\"></i></span>");
                }
                else
                {
                    builder.OpenElement(55, "span");
                    builder.AddMarkupContent(56, "<i class=\"fa-sharp fa-light fa-barcode mr-1\"></i> ");
                    builder.AddContent(57, offlineShipmentLineAllocation.LotCode);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // Best-before is shown only for this product type. The "d" format uses the current
            // culture's short date pattern, unlike the quantities, which use invariant culture.
            if (offlineShipmentLineAllocation.Product.ProductType.Code == "packagedegg")
            {
                if (offlineShipmentLineAllocation.BestBeforeDate.HasValue)
                {
                    builder.OpenElement(58, "span");
                    builder.AddMarkupContent(59, "<i class=\"fa-sharp fa-light fa-calendar mr-1\"></i> ");
                    builder.AddContent(60, offlineShipmentLineAllocation.BestBeforeDate.Value.ToString("d"));
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(61, "<span><i class=\"fa-sharp fa-light fa-calendar mr-1\" style=\"color: gray\"></i></span>");
                }
            }
            builder.CloseElement();

            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", "d-flex");
            if (!IsViewMode)
            {
                builder.OpenComponent<MudButton>(64);
                builder.AddComponentParameter(65, "Variant", Variant.Filled);
                builder.AddComponentParameter(66, "Size", Size.Small);
                builder.AddComponentParameter(67, "Style", "min-width: 35px; height: 35px");
                builder.AddComponentParameter(68, "Class", "p-1 ml-2 rounded-0");
                // A C# foreach gives each iteration its own variable, so each lambda captures its
                // own allocation and each button targets the right row.
                builder.AddComponentParameter(69, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => HandleEditOfflineShipmentLineAllocationClick(offlineShipmentLineAllocation)));
                builder.AddAttribute(70, "ChildContent", EditAllocationButtonContent);
                builder.CloseComponent();

                builder.OpenComponent<MudButton>(71);
                builder.AddComponentParameter(72, "Variant", Variant.Filled);
                builder.AddComponentParameter(73, "Size", Size.Small);
                builder.AddComponentParameter(74, "Style", "min-width: 35px; height: 35px; background-color: #a50d0d");
                builder.AddComponentParameter(75, "Class", "p-1 ml-3 rounded-0");
                builder.AddComponentParameter(76, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => HandleDeleteAllocationButtonClick(args, offlineShipmentLineAllocation)));
                builder.AddAttribute(77, "ChildContent", DeleteAllocationButtonContent);
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Opens the quantity dialog starting at 1 and adds the entered amount to the allocation. For
    /// example, 4 plus an entered 2 gives 6; the line total is then recalculated. Cancelling, or a
    /// result that is not a decimal, leaves everything unchanged.
    /// </summary>
    private async Task HandleQuantityClick(OfflineShipmentLineAllocationModel offlineShipmentLineAllocation)
    {
        if (IsViewMode)
            return;
        DialogOptions options = new DialogOptions() { Position = DialogPosition.TopCenter };
        var parameters = new DialogParameters<QuantityDialog>
        {
            { x => x.Quantity, Decimal.One }
        };
        var dialog = await DialogService.ShowAsync<QuantityDialog>(null, parameters, options);
        var result = await dialog.Result;

        if (result != null && result.Data != null && result.Data is decimal r)
        {
            offlineShipmentLineAllocation.Quantity += r;
            OfflineShipmentLine.RecalculateQuantity();
        }

    }

    /// <summary>
    /// Like the handler above, but the dialog starts at the current quantity and its result
    /// replaces the quantity instead of being added to it.
    /// </summary>
    private async Task HandleEditQuantityClick(OfflineShipmentLineAllocationModel offlineShipmentLineAllocation)
    {
        if (IsViewMode)
            return;
        DialogOptions options = new DialogOptions() { Position = DialogPosition.TopCenter };
        var parameters = new DialogParameters<QuantityDialog>
        {
            { x => x.Quantity, offlineShipmentLineAllocation.Quantity }
        };
        var dialog = await DialogService.ShowAsync<QuantityDialog>(null, parameters, options);
        var result = await dialog.Result;

        if (result != null && result.Data != null && result.Data is decimal decimalValue)
        {
            offlineShipmentLineAllocation.Quantity = decimalValue;
            OfflineShipmentLine.RecalculateQuantity();
        }

    }

    /// <summary>
    /// Passes the line to the parent without changing it.
    /// </summary>
    private async Task HandleAddOfflineShipmentLineAllocationClick()
        => await OnAddOfflineShipmentLineAllocationClick.InvokeAsync(OfflineShipmentLine);

    async Task HandleEditOfflineShipmentLineAllocationClick(OfflineShipmentLineAllocationModel offlineShipmentLineAllocationModel)
    {
        await OnEditOfflineShipmentLineAllocationClick.InvokeAsync((OfflineShipmentLine, offlineShipmentLineAllocationModel));
    }

    /// <summary>
    /// Removes the allocation from this line, recalculates the line total and then tells the parent.
    /// </summary>
    private void HandleDeleteAllocationButtonClick(MouseEventArgs args, OfflineShipmentLineAllocationModel offlineShipmentLineAllocationModel)
    {
        // If the collection is null, nothing is removed, but the line is still recalculated and
        // the parent is still notified.
        OfflineShipmentLine.OfflineShipmentLineAllocations?.Remove(offlineShipmentLineAllocationModel);
        // Recalculation must follow the removal, so the parent receives the line with an
        // up-to-date Quantity.
        OfflineShipmentLine.RecalculateQuantity();
        OnOfflineShipmentLineAllocationDeleted?.Invoke(OfflineShipmentLine);
    }

    /// <summary>
    /// These fragments are static, so they are created once and shared by every instance of the
    /// component; each one renders a single MudIcon.
    /// </summary>
    private static readonly RenderFragment AddAllocationButtonContent = builder => RenderIcon(builder, Icons.Material.Filled.Add);

    private static readonly RenderFragment EditAllocationButtonContent = builder => RenderIcon(builder, Icons.Material.Filled.Edit);

    private static readonly RenderFragment DeleteAllocationButtonContent = builder => RenderIcon(builder, Icons.Material.Filled.Delete);

    /// <summary>
    /// Sequence numbers start at 0 here because each fragment forms its own render scope.
    /// </summary>
    private static void RenderIcon(RenderTreeBuilder builder, string icon)
    {
        builder.OpenComponent<MudIcon>(0);
        builder.AddComponentParameter(1, "Icon", icon);
        builder.CloseComponent();
    }
}
