/*
 * Shows a dialog that asks for the quantity of a product to move from an origin location to a
 * destination location. On open it reports a missing destination in a message box and then closes
 * the dialog. Pressing Enter takes focus away from the quantity field, and Submit returns the
 * Quantity value as the dialog data.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Shared.Common;
using Shared.Common.Entities;
using Shared.Interfaces;
using System.Diagnostics.CodeAnalysis;

namespace Server.Client.Dialogs;

public partial class ProductionMovementDialog : ComponentBase
{
    #region PROPRIEDADES

    #region DIALOG
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;
    #endregion DIALOG

    #region PARÁMETROS
    [Parameter] public required Product Product { get; set; }
    [Parameter] public required Location OriginLocation { get; set; }
    [Parameter] public required Location DestinationLocation { get; set; }
    [Parameter] public decimal Quantity { get; set; } = 0;
    [Parameter] public bool Cancelable { get; set; } = false;
    #endregion PARÁMETROS
    #endregion PROPRIEDADES

    #region VARIÁVEIS
    /// <summary>
    /// Component reference that HandleKeyDown uses to blur the quantity field.
    /// </summary>
    private MudNumericField<decimal> QuantityField = null!;
    #endregion VARIÁVEIS

    #region SERVIÇOS
    [Inject] private IDialogService DialogService { get; set; } = null!;
    #endregion SERVIÇOS

    #region METODOS

    #region MÉTODOS CICLO DE VIDA
    protected override async Task OnInitializedAsync()
    {
        // Only the destination is checked. The message box is awaited, so the dialog closes after
        // the user acknowledges it.
        if (DestinationLocation == null)
        {
            await DialogService.ShowMessageBoxAsync("Erro", "Parâmetro obrigatório ausente.", yesText: "OK");
            MudDialog.Close();
        }
    }
    #endregion MÉTODOS CICLO DE VIDA

    #region MÉTODOS

    private async Task HandleKeyDown(KeyboardEventArgs args)
    {
        if (args.Key == "Enter")
        {
            // Blurring on Enter lets the numeric field run its blur handling on the typed value
            // without a mouse click elsewhere.
            await QuantityField.BlurAsync();
        }
    }

    /// <summary>
    /// The result data is the decimal Quantity; Cancel instead closes with no data.
    /// </summary>
    private void Submit() => MudDialog.Close(DialogResult.Ok(Quantity));

    private void Cancel() => MudDialog.Cancel();
    #endregion MÉTODOS
    #endregion METODOS
}
