/*
 * Lists terminals of type "handheld" and returns the chosen one as the OK result. On start it
 * registers a terminal-change handler with the event store, then loads the list. Each change event
 * reloads the list, and Dispose removes the same handler.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Server.Client.Services;
using Shared.Common.Entities;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;

namespace Server.Client.Dialogs;

public partial class SelectTerminalDialog : ComponentBase, IDisposable
{
    [CascadingParameter]
    IMudDialogInstance MudDialog { get; set; }

    private Terminal selectedTerminal;

    private List<Terminal> terminals;

    [Inject]
    private IEntityEventStore entityEventStore { get; set; }

    [Inject]
    private ISnackbar snackbar { get; set; } = null!;

    [Inject]
    private ITerminalService terminalService { get; set; }

    [Inject]
    private LayoutService layoutService { get; set; } = default!;

    protected override async Task OnInitializedAsync()
    {
        // The handler is registered before the first load, so a change during that fetch still
        // causes a reload.
        this.entityEventStore.RegisterHandler<EntitiesChangedEvent<Terminal, Guid>>(OnTerminalChanged);
        await RefreshTerminals();
    }

    private async Task RefreshTerminals()
    {
        terminals = await terminalService.GetByTerminalTypeCodeAsync("handheld");
        // Re-renders after the list is replaced, which the event path needs because it runs
        // outside a lifecycle method.
        StateHasChanged();
    }

    /// <summary>
    /// InvokeAsync runs the reload on the component's dispatcher; its task is not awaited, so the
    /// handler returns at once.
    /// </summary>
    private void OnTerminalChanged(EntitiesChangedEvent<Terminal, Guid> e) => InvokeAsync(RefreshTerminals);

    private void Submit() => MudDialog.Close(DialogResult.Ok(selectedTerminal));

    /// <summary>A closed dialog no longer follows terminal changes; the layout opens a new one when it asks again.</summary>
    public void Dispose() => this.entityEventStore.UnregisterHandler<EntitiesChangedEvent<Terminal, Guid>>(OnTerminalChanged);
}
