/*
 * Marks a document's transport as finished from a scanned barcode. After the first render it
 * subscribes to the layout service's text-input event. Each text received is looked up as a
 * barcode with its status loaded, then reported as not found or already finished, or set to
 * finished before the dialog closes. Dispose removes the subscription.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Server.Client.Services;
using Shared.Common;
using Shared.Common.Entities;
using Shared.Interfaces;

namespace Server.Client.Dialogs;

public partial class DocumentBarcodeDialog : ComponentBase, IDisposable
{
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = default!;

    [Inject] private ISnackbar snackbar { get; set; } = default!;
    [Inject] private IDocumentService documentService { get; set; } = default!;
    [Inject] private LayoutService LayoutService { get; set; } = default!;
    
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Subscribing only on the first render keeps the handler from being added again on each
        // re-render, which would process one scan several times.
        if (firstRender)
            LayoutService.OnTextInputAction += HandleTextInputAction;
        await Task.CompletedTask;
    }
    
    private async void HandleTextInputAction(string text)
    {
        await ParseText(text);
    }

    private async Task ParseText(string text)
    {
        try
        {
            var includes = new[] { nameof(Document.DocumentStatus) };
            var document = await documentService.FindByBarcodeAsync(text, includes);

            if (document is null)
            {
                snackbar.Add("Documento não encontrado", Severity.Error);
                return;
            }

            // An already-finished document only raises a warning and leaves the dialog open for
            // another scan.
            if (document.DocumentStatus!.Code == DocumentStatus.Finished)
            {
                snackbar.Add("Transporte já concluído", Severity.Warning);
                return;
            }

            await documentService.SetDocumentStatusAsync(document.Id!.Value, DocumentStatus.Finished);

            snackbar.Add($"Documento lido, transporte concluido", Severity.Success);
            MudDialog.Close();
        }
        catch (Exception e)
        {
            // Walks to the innermost exception so the message shown is the root cause; any failure
            // also closes the dialog.
            while (e.InnerException is not null)
                e = e.InnerException;
            snackbar.Add($"Erro: {e.Message}", Severity.Error);
            MudDialog.Close();
        }
    }

    private void Cancel() => MudDialog.Cancel();

    public void Dispose()
    {
        LayoutService.OnTextInputAction -= HandleTextInputAction;
    }
}
