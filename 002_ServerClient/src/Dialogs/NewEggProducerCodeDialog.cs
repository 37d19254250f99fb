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
}
