/*
 * Card parameters: a required name, icon and count, plus any extra attributes that match no
 * parameter; the dialog service is injected.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Server.Client.Components;

public partial class OperationCardComponent : ComponentBase
{
    [Parameter]
    [EditorRequired]
    public required string Name { get; set; }

    [Parameter]
    [EditorRequired]
    public required string Icon { get; set; }

    [Parameter]
    [EditorRequired]
    public required int Count { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object>? AdditionalAttributes { get; set; }

    [Inject]
    IDialogService DialogService { get; set; } = null!;
}
