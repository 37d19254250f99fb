/*
 * Code-behind base for a card that shows one offline shipment, with the shipment as a required
 * parameter and extra attributes captured for passing through.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Shared.Common.Models;

namespace Server.Client.Pages.Shipments.OfflineShipments;

public class OfflineShipmentCardComponent : ComponentBase {
    [Parameter] public required OfflineShipmentModel OfflineShipment { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object>? AdditionalAttributes { get; set; }

    [Inject] private IDialogService DialogService { get; set; }
}
