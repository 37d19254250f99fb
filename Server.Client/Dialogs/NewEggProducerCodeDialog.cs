using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Shared.Common.Entities;
using Shared.Common.Validators;

namespace Server.Client.Dialogs;

public partial class NewEggProducerCodeDialog : ComponentBase
{
    [Inject] private ISnackbar Snackbar { get; set; }
    
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; }
    
    [Parameter]
    public EggProductionSystem EggProductionSystem { get; set; }

    /// <summary>
    /// A single validator instance per dialog is reused for every check.
    /// </summary>
    private EggProducerCodeValidator EggProducerCodeValidator = new EggProducerCodeValidator();

    /// <summary>
    /// The code starts empty rather than null, so the bound input and the validator always receive
    /// a string.
    /// </summary>
    public string EggProducerCode { get; set; } = "";

    /// <summary>
    /// Closes with the code (a string, as the allocation dialog reads it) only when it is valid for
    /// the production system; otherwise each rule it breaks is shown and the dialog stays open.
    /// </summary>
    void Submit()
    {
        var result = EggProducerCodeValidator.Validate(EggProducerCode, EggProductionSystem);
        foreach (var error in result.Errors)
        {
            Snackbar.Add(error.ErrorMessage, Severity.Error);
        }

        if (result.IsValid)
        {
            MudDialog.Close(DialogResult.Ok(EggProducerCode.Trim()));
        }
    }

    void Cancel() => MudDialog.Cancel();
}
