/*
 * Lists the unfinished production runs as cards and keeps the list current while the page is open.
 * On initialization it shows the shared loader, loads the runs, and then registers a handler with
 * the entity event store. Every ProductionRun change event reloads the whole list and re-renders
 * the page, and Dispose removes that handler. RenderProductionCards turns the current list into
 * grid items, and pressing Enter in the barcode handler closes the settings panel and shows an
 * info notice.
 */
using CloneExtensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Server.Client.Components;
using Shared.Common.Entities;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Server.Client.Dialogs;

namespace Server.Client.Pages;

[Route("/ProductionRuns")]
public partial class ProductionRuns : ComponentBase, IDisposable {
    [CascadingParameter(Name = "ChangeLoaderVisibility")] public Action<bool> ChangeLoaderVisibility { get; set; }

    [Inject] private ISnackbar Snackbar { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private IEntityEventStore EntityEventStore { get; set; }
    [Inject] private IProductionRunService ProductionRunService { get; set; }
    [Inject] private IDialogService DialogService { get; set; }

    private bool isLoading;

    [CascadingParameter(Name = "OnTerminalSettingsClick")]
    public required EventCallback<MouseEventArgs> OnTerminalSettingsClick { get; set; }

    private SettingsComponent settingsComponent;
    private List<ProductionRun> productionRuns;
    private bool isSettingsOpen;


    protected override async Task OnInitializedAsync() {
        this.isLoading = true;
        // The loader stays visible through both the first load and the handler registration.
        this.ChangeLoaderVisibility(true);
        await this.RefreshProductionRuns();

        // Registration happens after the first load, so productionRuns is already set when a
        // reload can start; changes made before this point are not replayed.
        this.EntityEventStore.RegisterHandler<EntityChangedEvent<ProductionRun, Guid>>(this.OnEntityChangedEvent);
        this.isLoading = false;
        this.ChangeLoaderVisibility(false);
    }


    private async Task RefreshProductionRuns() {
        // The include paths ask the service to load each run's grader, that grader's location and
        // the run status, which the cards can then use.
        var results = await this
            .ProductionRunService
            .GetUnfinishedAsync(["EggGrader", "EggGrader.PackingCenterLocation", "ProductionRunStatus"]);
        // The list is replaced as a whole rather than patched, so each event costs one full query.
        this.productionRuns = results.ToList();
    }


    private void OnEntityChangedEvent(EntityChangedEvent<ProductionRun, Guid> e) {
        // The event arrives outside the render cycle, so the reload and the render go through
        // InvokeAsync; the returned task is not awaited by the event store.
        _ = this.InvokeAsync(async () => {
            await this.RefreshProductionRuns();
            this.StateHasChanged();
        });
    }


    private void CloseSettings() {
        this.isSettingsOpen = false;
    }


    private async Task HandleBarcodeKeyDown((KeyboardEventArgs, string) parameters) {
        // Both Code and Key are checked, so Enter is recognised whether the device reports the
        // physical key or the key value; any other key does nothing.
        if (parameters.Item1.Code == "Enter" || parameters.Item1.Key == "Enter") {
            this.CloseSettings();
            this.Snackbar.Add(
                "Não implementado",
                Severity.Info);
        }

        // Nothing asynchronous happens here, so the returned task is already complete.
        await Task.CompletedTask;
    }


    private void RenderProductionCards(
        RenderTreeBuilder builder) {
        // productionRuns is null until the first load finishes; the empty fallback renders no
        // cards instead of throwing.
        foreach (var productionRun in this.productionRuns ?? new List<ProductionRun>()) {
            // Sequence numbers are fixed per source position, not per item, so the diff can match
            // the same structure on every loop pass.
            builder.OpenComponent<MudItem>(49);
            builder.AddComponentParameter(50, "xs", 12);
            builder.AddComponentParameter(51, "sm", 6);
            builder.AddComponentParameter(52, "md", 6);
            // Each pass of foreach has its own productionRun variable, so each child fragment
            // captures its own run.
            builder.AddAttribute(53, "ChildContent", (RenderFragment)(childBuilder => {
                childBuilder.OpenComponent<ProductionRunCard>(54);
                childBuilder.AddComponentParameter(55, "ProductionRun", productionRun);
                childBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }


    /// <summary>
    /// A page that has been left no longer reloads on run changes.
    /// </summary>
    public void Dispose() {
        // The same method group is passed as at registration, so the handler added in
        // OnInitializedAsync is the one removed.
        this.EntityEventStore.UnregisterHandler<EntityChangedEvent<ProductionRun, Guid>>(this.OnEntityChangedEvent);
    }

}
