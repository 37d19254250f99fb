/*
 * Offers two document-scanning dialogs on a page that loads no data. Initialization shows the
 * loader and hides it again straight away. Each scanner method opens its dialog with no title and
 * no parameters, then waits until the dialog closes and discards the result.
 */
using MudBlazor;
using Shared.Common.Entities;
using Shared.Interfaces;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components;
using CommunityToolkit.Mvvm.Messaging;
using Server.Client.Dialogs;

namespace Server.Client.Pages;

[Route("/Transport")]
public partial class Transport : ComponentBase {
    [CascadingParameter(Name = "ChangeLoaderVisibility")] public Action<bool> ChangeLoaderVisibility { get; set; }

    [Inject] private IJSRuntime JSRuntime { get; set; }
    [Inject] private IDocumentStatusService DocumentStatusService { get; set; }
    [Inject] private IDocumentTypeService DocumentTypeService { get; set; }
    [Inject] private IDocumentService DocumentService { get; set; }
    [Inject] private IDialogService DialogService { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }


    private bool isLoading;

    protected override async Task OnInitializedAsync() {
        this.isLoading = true;
        this.ChangeLoaderVisibility(true);
        // Nothing runs between showing and hiding, so the loader only toggles briefly.
        this.ChangeLoaderVisibility(false);
        this.isLoading = false;

        await Task.CompletedTask;
    }


    private async Task ScannerModal() {
        // With BackdropClick off, clicking outside the dialog leaves it open.
        DialogOptions options = new DialogOptions {
            Position = DialogPosition.Center,
            BackdropClick = false,
            NoHeader = false,
            FullWidth = true
        };
        // Awaiting Result keeps this method pending until the dialog closes; the returned value is
        // not used.
        var dialog = await this.DialogService.ShowAsync<DocumentBarcodeDialog>(null, [], options);
        await dialog.Result;
    }

    private async Task IntegratedScannerModal() {
        DialogOptions options = new DialogOptions {
            Position = DialogPosition.Center,
            BackdropClick = false,
            NoHeader = false,
            FullWidth = true
        };
        // Same flow as ScannerModal, but it opens DocumentIntegrationDialog with identical
        // options.
        var dialog = await this.DialogService.ShowAsync<DocumentIntegrationDialog>(null, [], options);
        await dialog.Result;
    }

}
