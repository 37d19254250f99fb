/*
 * Declares the inputs of a production run card: the required run entity, any extra HTML attributes
 * the caller passes through, and the injected dialog service.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Server.Client.Components
{
    public class ProductionRunCardComponent : ComponentBase
    {
        #region Properties

        [Parameter, EditorRequired]
        public required Shared.Common.Entities.ProductionRun ProductionRun { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object>? AdditionalAttributes { get; set; }

        [Inject] private IDialogService DialogService { get; set; } = default!;

        #endregion
    }
}
