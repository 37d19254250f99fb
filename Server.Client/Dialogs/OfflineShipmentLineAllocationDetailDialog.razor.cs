/*
 * Edits one allocation of an offline shipment line in a dialog and returns the edited allocation
 * to the caller. On initialization it checks that all three parameters are present, wraps the
 * allocation in an editable model, resolves its packaging against the product's own packaging
 * list, and fixes a baseline quantity. The displayed quantity difference is derived from that
 * baseline on every render. The select lists for units and packagings are built by hand through
 * the render tree. Submit closes the dialog with the model's entity, and Cancel closes it with no
 * data.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.Enums;
using Shared.Common.Models;
using Shared.Common.Validators;
using Shared.Interfaces;
using System.Diagnostics.CodeAnalysis;

namespace Server.Client.Dialogs;

public partial class OfflineShipmentLineAllocationDetailDialog : ComponentBase
{
    #region PROPRIEDADES

    #region DIALOG
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;
    #endregion DIALOG

    #region PARÂMETROS
    [Parameter] public required OfflineShipment OfflineShipment { get; set; }
    [Parameter] public required OfflineShipmentLine OfflineShipmentLine { get; set; }
    [Parameter] public required OfflineShipmentLineAllocation OfflineShipmentLineAllocation { get; set; }
    #endregion PARÂMETROS

    #region VARIÁVEIS
    protected OfflineShipmentLineAllocationValidator OfflineShipmentLineAllocationValidator { get; } = new OfflineShipmentLineAllocationValidator();
    protected OfflineShipmentLineAllocationModel OfflineShipmentLineAllocationModel { get; set; } = null!;
    /// <summary>
    /// Current edited quantity minus the baseline fixed at initialization; for example, a baseline
    /// of 10 and an edited quantity of 12 give 2.
    /// </summary>
    [SuppressMessage("Minor Code Smell", "S1450:Private fields only used as local variables in methods should become local variables", Justification = "Campo é usado para a exibição em tela")] protected decimal QuantityDifference => OfflineShipmentLineAllocationModel.Quantity - OriginalQuantity;
    /// <summary>
    /// The custom format puts an explicit sign on each nonzero value, so 2 shows "+2", -3 shows
    /// "-3" and zero shows "0". It has no decimal places, so fractional differences are rounded.
    /// </summary>
    private string QuantityDifferenceStr => QuantityDifference.ToString("+#;-#;0");
    /// <summary>
    /// Baseline for the difference, set once in OnInitializedAsync and not changed by editing the
    /// model.
    /// </summary>
    private decimal OriginalQuantity;
    #endregion VARIÁVEIS

    #region SERVIÇOS
    [Inject] private IUOMService UOMService { get; set; } = null!;
    [Inject] private ISupplierService SupplierService { get; set; } = null!;
    [Inject] private ISequenceCounterService SequenceCounterService { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private ILotService LotService { get; set; } = null!;
    [Inject] private IJSRuntime JSRuntime { get; set; } = null!;
    [Inject] private IInventoryService InventoryService { get; set; } = null!;
    [Inject] private IHandlingUnitTypeService HandlingUnitTypeService { get; set; } = null!;
    [Inject] private IHandlingUnitService HandlingUnitService { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private ICompanyService CompanyService { get; set; } = null!;
    #endregion SERVIÇOS
    #endregion PROPRIEDADES

    #region METODOS

    #region MÉTODOS CICLO DE VIDA
    protected override async Task OnInitializedAsync()
    {
        // If any parameter is missing, a ten-second error snackbar is shown and the dialog closes;
        // the return stops the model from being built on missing data.
        if (OfflineShipment == null || OfflineShipmentLine == null || OfflineShipmentLineAllocation == null)
        {
            Snackbar.Add("Erro interno", Severity.Error, o => { o.ShowCloseIcon = true; o.VisibleStateDuration = 10000; });
            MudDialog.Close();
            return;
        }

        OfflineShipmentLineAllocationModel = new(OfflineShipmentLineAllocation);
        // An existing packaging is swapped for the product packaging with the same Id, and becomes
        // null if none matches. With no packaging set, the product's packaging flagged IsDefault
        // is chosen, or null if none is flagged.
        if (OfflineShipmentLineAllocationModel.ProductPackaging != null)
            OfflineShipmentLineAllocationModel.ProductPackaging = OfflineShipmentLineAllocationModel.Product?.ProductPackagings?.FirstOrDefault(x => x.Id == OfflineShipmentLineAllocationModel.ProductPackaging.Id)?.GetEntity();
        else if (OfflineShipmentLineAllocationModel.Product?.ProductPackagings != null)
            OfflineShipmentLineAllocationModel.ProductPackaging = OfflineShipmentLineAllocationModel.Product?.ProductPackagings?.FirstOrDefault(x => x.IsDefault)?.GetEntity();

        // The line's ordered quantity is the baseline. When it is zero, the allocation's own
        // quantity is used instead; for example, ordered 0 and allocated 5 give a baseline of 5.
        OriginalQuantity = OfflineShipmentLine.OrderedQuantity == 0 ? OfflineShipmentLineAllocation.Quantity : OfflineShipmentLine.OrderedQuantity;

        StateHasChanged();
    }
    #endregion MÉTODOS CICLO DE VIDA

    #region CRIAÇÃO DE NOVA ENTIDADE RELACIONADA
    /// <summary>
    /// Opens the egg producer code dialog at top center for the given production system. Returns
    /// its data only when that data is a string, otherwise null.
    /// </summary>
    private async Task<string?> NewEggProducer(EggProductionSystem eggProductionSystem)
    {
        var options = new DialogOptions { Position = DialogPosition.TopCenter };
        var parameters = new DialogParameters<NewEggProducerCodeDialog> { { x => x.EggProductionSystem, eggProductionSystem } };

        var dialog = await DialogService.ShowAsync<NewEggProducerCodeDialog>(null, parameters, options);
        var result = await dialog.Result;
        return result?.Data as string;
    }
    #endregion CRIAÇÃO DE NOVA ENTIDADE RELACIONADA

    #region AÇÕES
    /// <summary>
    /// Closes with the edited allocation entity, which the caller reads as the dialog result.
    /// </summary>
    private void Submit() => MudDialog.Close(DialogResult.Ok(OfflineShipmentLineAllocationModel.GetEntity()));

    private void Cancel() => MudDialog.Cancel();
    #endregion AÇÕES

    #region MÉTODOS RENDERIZAÇÃO
    /// <summary>
    /// Each unit option becomes one select item. The AutoPack and plain branches emit the same item
    /// under different sequence numbers, so the diff keeps them at distinct positions.
    /// </summary>
    private void RenderUomOptions(RenderTreeBuilder builder)
    {
        foreach (var uomOption in OfflineShipmentLineAllocationModel.UomOptions)
        {
            if (uomOption.AutoPack)
            {
                CreateMudSelectItem(builder, 46, 47, uomOption, 48, RenderUomOption(uomOption));
            }
            else
            {
                CreateMudSelectItem(builder, 51, 52, uomOption, 53, RenderUomOption(uomOption));
            }
        }
    }

    private void RenderProductPackagings(RenderTreeBuilder builder)
    {
        // A null packaging list falls back to an empty collection, so no items are rendered.
        // Product itself must be non-null here.
        foreach (var productPackaging in OfflineShipmentLineAllocationModel.Product.ProductPackagings ?? new System.Collections.ObjectModel.ObservableCollection<ProductPackagingModel>())
        {
            CreateMudSelectItem(builder, 69, 70, productPackaging.GetEntity(), 71, RenderPackaging(productPackaging));
        }
    }

    private static RenderFragment RenderUomOption(UomOption uomOption) => builder => builder.AddContent(0, uomOption.Uom?.Name);

    private static RenderFragment RenderPackaging(ProductPackagingModel productPackaging) => builder => builder.AddContent(0, productPackaging.GetEntity().Name);

    /// <summary>
    /// Emits a MudSelectItem of the value's type with its Value and ChildContent. The caller
    /// supplies the sequence numbers, which must stay fixed for each call site.
    /// </summary>
    private static void CreateMudSelectItem<TItem>(RenderTreeBuilder builder, int sequence, int valueSequence, TItem value, int childContentSequence, RenderFragment childContent)
    {
        builder.OpenComponent<MudSelectItem<TItem>>(sequence);
        builder.AddAttribute(valueSequence, "Value", value);
        builder.AddAttribute(childContentSequence, "ChildContent", childContent);
        builder.CloseComponent();
    }
    #endregion MÉTODOS RENDERIZAÇÃO
    #endregion METODOS
}
