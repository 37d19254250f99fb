/*
 * Creates a new offline shipment for the current terminal. On start it checks the cascaded
 * terminal and its series, loads stock locations and carriers in parallel, and builds a model with
 * Detachment status and a default origin location. The user picks a customer, an EC origin
 * document or both through full-screen dialogs. Confirm validates the header and saves a clone of
 * the entity with lines copied from the document's open lines, then opens the saved shipment's
 * scan page by its barcode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CloneExtensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Server.Client.Dialogs;
using Server.Client.Services;
using Shared.Common.Entities;
using Shared.Common.Enums;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Common.Validators;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Util;

namespace Server.Client.Pages;

[Route("/offline-shipments/new")]
public partial class OfflineShipmentNew : ComponentBase
{
	/// <summary>
	/// One validator instance serves every call to ValidateHeader, both from ValidateFields and
	/// from Save.
	/// </summary>
	private OfflineShipmentValidator _offlineShipmentValidator = new();

	#region Injections

	[CascadingParameter(Name = "ChangeLoaderVisibility")]
	public Action<bool> ChangeLoaderVisibility { get; set; }

	[CascadingParameter(Name = "OnTerminalSettingsClick")]
	public required EventCallback<MouseEventArgs> OnTerminalSettingsClick { get; set; }

	[CascadingParameter(Name = "CurrentTerminal")]
	public required TerminalModel CurrentTerminal { get; set; }

	[Inject]
	private ISnackbar Snackbar { get; set; } = null!;
	
	[Inject]
	IOfflineShipmentService OfflineShipmentService { get; set; }

	[Inject]
	private NavigationManager NavigationManager { get; set; }

	[Inject]
	private ILocationService LocationService { get; set; } = null!;

	[Inject]
	private IJSRuntime JSRuntime { get; set; } = null!;

	[Inject]
	private LayoutService LayoutService { get; set; } = null!;

	[Inject]
	private IEntityEventStore EntityEventStore { get; set; } = null!;
	
	[Inject]
	private IDocumentService DocumentService { get; set; } = null!;

	[Inject]
	private IDialogService DialogService { get; set; } = null!;

	[Inject]
	private ICarrierService CarrierService { get; set; } = null!;
	#endregion
	
	/// <summary>
	/// The code is added to the title once the model is no longer new.
	/// </summary>
	private string DocumentTitle => OfflineShipmentModel?.IsNew == true ? "Retoma de Carga" : $"Retoma de Carga — {OfflineShipmentModel?.Code}";

	private bool isLoading = false;
	
	private OfflineShipmentModel OfflineShipmentModel { get; set; } = null!;

	private Document OriginDocument { get; set; } = null!;

	/// <summary>
	/// Keyed by parent location, each list holds that parent's child locations that have stock;
	/// filled by RefreshOriginLocationsAsync.
	/// </summary>
	public Dictionary<Location, List<Location>> OriginLocations { get; set; } = null!;
	
	public List<Carrier> Carriers { get; set; } = null!;

	/// <summary>
	/// Confirm is allowed once either a customer or an origin document has been chosen.
	/// </summary>
	private bool CanConfirm => OfflineShipmentModel.Customer is not null || OriginDocument is not null;

	protected override async Task OnInitializedAsync() {
		try {
			// These early returns still run the finally block, so ChangeLoaderVisibility(false) is
			// called even though the loader was never shown.
			if (CurrentTerminal == null) {
				Snackbar.Add("Erro interno: Terminal não definido", Severity.Error, configure => configure.ShowTransitionDuration = 0);
				GoBack();
				return;
			}
			if (CurrentTerminal.Series is null) {
				Snackbar.Add("Erro interno: Serie não definida", Severity.Error, configure => configure.ShowTransitionDuration = 0);
				GoBack();
				return;
			}
			isLoading = true;
			ChangeLoaderVisibility(true);
			// Must finish before the model is built, because the default origin location is read
			// from OriginLocations.
			await RefreshDataAsync();
			OfflineShipmentModel offlineShipmentModel = new OfflineShipmentModel(new OfflineShipment { OfflineShipmentStatusCode = OfflineShipmentStatusCode.Detachment });
			// A location flagged IsDefault in any group wins; otherwise the first child found is
			// used, and with no locations at all the origin stays null.
			offlineShipmentModel.OriginLocation = OriginLocations.SelectMany(o => o.Value).FirstOrDefault(o => o.IsDefault) ?? OriginLocations.SelectMany(o => o.Value).FirstOrDefault();
			OfflineShipmentModel = offlineShipmentModel;
			// From here every model change redraws the page through DocumentModel_PropertyChanged.
			OfflineShipmentModel.PropertyChanged += DocumentModel_PropertyChanged;
			StateHasChanged();
		}
		catch (Exception ex) {
			// Any failure while loading, including from either parallel refresh, leaves the page
			// and returns to the list.
			Snackbar.Add($"Erro interno: {ex.Message}", Severity.Error, configure => configure.ShowTransitionDuration = 0);
			GoBack();
		}
		finally {
			isLoading = false;
			ChangeLoaderVisibility(false);
		}
	}

	private async Task RefreshDataAsync()
	{
		// The two loads write separate properties, so running them together shares no state; if
		// either throws, WhenAll rethrows into OnInitializedAsync's catch.
		await Task.WhenAll(RefreshOriginLocationsAsync(), RefreshCarriersAsync());
	}

	private async Task RefreshOriginLocationsAsync()
	{
		// Parent is included so it can serve as the dictionary key below.
		List<Location> locations = await LocationService.GetAllAsync(filter: new LocationFilter() { HasStock = true, ParentId = CurrentTerminal!.LocationId }, includes: [nameof(Location.Parent)]);
		// Locations without a parent are dropped. For example A1 and A2 under A, plus B1 under B,
		// give {A: [A1, A2], B: [B1]}.
		OriginLocations = locations.Where(o => o.ParentId != null).GroupBy(o => o.ParentId).ToDictionary(o => o.First().Parent, o => o.ToList());
	}

	private async Task RefreshCarriersAsync()
	{
		Carriers = await CarrierService.GetAllAsync();
	}

	private async Task OnConfirmClick()
	{
		// The live entity is checked here and the saved clone is checked again in Save.
		if (!ValidateFields())
			return;
		Guid? id = await Save();
		if (id == null)
			return;
		// The shipment is read back after saving to get its Barcode for the scan page route.
		OfflineShipment offlineShipment = await OfflineShipmentService.FindByIdAsync(id.Value, null);
		NavigationManager.NavigateTo($"/scan-terminal/offline-shipments/{offlineShipment.Barcode}");
	}

	private async Task<Guid?> Save()
	{
		try {
			if (OfflineShipmentModel == null) {
				return null;
			}
			// The busy scope is disposed on every return and on exceptions.
			using (LayoutService.BeginBusy()) {
				// Working on a clone keeps the date and generated lines out of the model bound to
				// the page.
				OfflineShipment offlineShipment = OfflineShipmentModel.GetEntity().GetClone();
				offlineShipment.Date = DateTime.Today;
				if (offlineShipment.OfflineShipmentLines == null)
					offlineShipment.OfflineShipmentLines = [];

				if (!ValidateHeader(offlineShipment)) {
					return null;
				}
				if (OriginDocument != null) {
					// A fresh copy with DocumentUtil.DocumentIncludes is loaded instead of the
					// dialog's object, so lines and their related data are current.
					Document? document = await DocumentService.FindByIdAsync(OriginDocument.Id!.Value, DocumentUtil.DocumentIncludes);
					if (document is null)
						throw new Exception("Documento origem nao encontrado");
					Dictionary<Guid, decimal> fulfilledQuantities = [];
					// Only EC documents get fulfilled quantities; for other types the map stays
					// empty and every line with a positive quantity counts as open.
					if (document.DocumentTypeId == Shared.Common.Entities.DocumentType.ECId) {
						fulfilledQuantities = await DocumentService.GetFulfilledQuantitiesAsync(new List<Guid>(1) { document.Id!.Value });
					}
					// The counter rises only for copied lines, so numbers run 1..n without gaps.
					short lineNumber = 1;
					foreach (DocumentLine documentLine in document.DocumentLines) {
						// For quantity 10 and fulfilled 10 the line is skipped. With fulfilled 4
						// it is copied with OrderedQuantity 10, the full quantity rather than the
						// remaining 6, and Quantity 0.
						if (documentLine.Quantity - (fulfilledQuantities.TryGetValue(documentLine.Id!.Value, out var fulfilledQuantity) ? fulfilledQuantity : 0) <= 0) continue;
						OfflineShipmentLine offlineShipmentLine = new OfflineShipmentLine {
							Product = documentLine.Product,
							ProductId = documentLine.ProductId,
							Description = documentLine.Description,
							OrderedQuantity = documentLine.Quantity,
							Quantity = 0,
							UOMId = documentLine.UOMId,
							UOM = documentLine.UOM,
							MainUOMId = documentLine.MainUOMId,
							MainUOM = documentLine.MainUOM,
							UOMToMainNumerator = documentLine.UOMToMainNumerator,
							UOMToMainDenominator = documentLine.UOMToMainDenominator,
							LineNumber = lineNumber,
							OriginDocumentId = document.Id,
							OriginDocumentLineId = documentLine.Id,
						};
						offlineShipment.OfflineShipmentLines.Add(offlineShipmentLine);
						lineNumber++;
					}
				}

				Guid id = await OfflineShipmentService.SaveAsync(offlineShipment);
				// Cleared only once the shipment is saved with the order lines, so a confirm
				// after a failed save builds them again; this also turns CanConfirm false unless a
				// customer is set.
				OriginDocument = null!;
				return id;
			}
		} catch (Exception ex) {
			// The error goes to the browser console, then the message box lists the message of
			// every exception in the inner chain, one per line.
			await JSRuntime.InvokeVoidAsync("console.error", $"[Save Error] {ex.Message}\n{ex.StackTrace}");
			var currentEx = ex;
			StringBuilder sb = new();
			while (currentEx != null) {
				sb.AppendLine(currentEx.Message);
				currentEx = currentEx.InnerException;
			}
			await DialogService.ShowMessageBoxAsync("Erro", $"Erro: {sb}", "OK");
			return null;
		}
	}

	/// <summary>
	/// The page redraws on every model change so the title and CanConfirm follow the model.
	/// </summary>
	private void DocumentModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		StateHasChanged();
	}

	/// <summary>
	/// Checks the fields picked on the page with the same rules as the header, before anything is saved.
	/// </summary>
	private bool ValidateFields()
	{
		// Uses the same validator as Save, so a failing header shows its errors before any loading
		// happens.
		return ValidateHeader(OfflineShipmentModel.GetEntity());
	}

	/// <summary>
	/// Shows every rule the header breaks; the shipment is saved only when there are none.
	/// </summary>
	private bool ValidateHeader(OfflineShipment offlineShipment)
	{
		// Each broken rule appears as its own error snackbar.
		var result = _offlineShipmentValidator.Validate(offlineShipment);
		foreach (var error in result.Errors) {
			Snackbar.Add(error.ErrorMessage, Severity.Error);
		}
		return result.IsValid;
	}

	private void GoBack()
	{
		NavigationManager.NavigateTo("/scan-terminal/offline-shipments");
	}

	private async Task OnCustomerClick(){
		DialogOptions options = new DialogOptions() { FullScreen = true };
		// The dialog loads customer addresses and offers a filter for customers with pending
		// orders.
		var dialogParameters = new DialogParameters<CustomerSearchDialog>
		{
			{ o => o.Includes, [nameof(Customer.CustomerAddresses)] },
			{ o => o.ShowHasPendingOrdersFilter, true }
		};
		var dialog = await DialogService.ShowAsync<CustomerSearchDialog>(null, dialogParameters, options);
		var result = await dialog.Result;
		// Cancelling, a non-customer result, or choosing the customer already set leaves the model
		// unchanged.
		if (result is null || result.Data is null || result.Data is not Customer selectedCustomer || OfflineShipmentModel.Customer?.Id == selectedCustomer.Id) return;
		OfflineShipmentModel.Customer = new CustomerModel(selectedCustomer);
	}

	private async Task OnDocumentClick(){
		DialogOptions options = new DialogOptions() { FullScreen = true };
		var dialogParameters = new DialogParameters<DocumentECSearchDialog>
		{
			{ o => o.Customer, OfflineShipmentModel.Customer?.GetEntity() },
		};
		var dialog = await DialogService.ShowAsync<DocumentECSearchDialog>(null, dialogParameters, options);
		var result = await dialog.Result;
		if (result is null || result.Data is null || result.Data is not Document document) return;
		// Choosing a document replaces the customer and customer reference with the document's,
		// which also makes CanConfirm true.
		OriginDocument = document;
		OfflineShipmentModel.Customer = new CustomerModel(OriginDocument.Customer); 
		OfflineShipmentModel.CustomerDocumentReference = OriginDocument.CustomerDocumentReference;
	}
}
