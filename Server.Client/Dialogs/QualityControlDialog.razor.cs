/*
 * Shows the quality control model passed in by the caller, returning that same instance when
 * submitted or closing with no result when cancelled.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Server.Client.Models;

namespace Server.Client.Dialogs;

public partial class QualityControlDialog : ComponentBase
{
    [CascadingParameter]
    IMudDialogInstance MudDialog { get; set; }

    [Parameter]
    public DummyQualityControlModel DummyQualityControlModel { get; set; }

    void Submit() => MudDialog.Close(DialogResult.Ok(DummyQualityControlModel));

    void Cancel() => MudDialog.Cancel();
}
