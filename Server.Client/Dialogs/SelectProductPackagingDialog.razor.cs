/*
 * Holds the state for choosing one ProductPackaging from the supplied ProductPackagings list, with
 * the pick kept in selectedProductPackaging and the event store, snackbar, terminal and layout
 * services injected; it declares no methods.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Server.Client.Services;
using Shared.Common.Entities;
using Shared.Events.Interfaces;
using Shared.Interfaces;

namespace Server.Client.Dialogs;

public partial class SelectProductPackagingDialog : ComponentBase
{
    [CascadingParameter]
    IMudDialogInstance MudDialog { get; set; }

    /// <summary>
    /// Defaults to an empty list when the caller supplies none.
    /// </summary>
    [Parameter]
    public List<ProductPackaging> ProductPackagings { get; set; } = [];

    private ProductPackaging selectedProductPackaging;

    [Inject]
    private IEntityEventStore entityEventStore { get; set; }

    [Inject]
    private ISnackbar snackbar { get; set; } = null!;

    [Inject]
    private ITerminalService terminalService { get; set; }

    [Inject]
    private LayoutService layoutService { get; set; } = default!;

}
