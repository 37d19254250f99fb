/*
 * Returns the entered Quantity as the OK result on Submit, or cancels the dialog; Cancelable
 * defaults to true.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Server.Client.Dialogs;

public partial class QuantityDialog : ComponentBase
{
    [CascadingParameter]
    IMudDialogInstance MudDialog { get; set; }

    [Parameter]
    public decimal Quantity { get; set; }

    [Parameter]
    public bool Cancelable { get; set; } = true;

    void Submit() => MudDialog.Close(DialogResult.Ok(Quantity));

    void Cancel() => MudDialog.Cancel();
}
