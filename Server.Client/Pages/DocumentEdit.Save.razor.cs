/*
 * Saves the document being edited and hosts the dialogs the edit page opens. SaveAsync with a
 * status copies the model's entity and may set a new status on the copy. It then drops linked
 * lines, stamps the shipment date for type "EX" and validates the header. Next it fills allocation
 * locations and lot series from the header, validates allocations and hands the copy to
 * DocumentService. Any exception is logged to the browser console and shown in a message box, and
 * null is returned. The other helpers open dialogs or show errors and return the typed dialog
 * result or null.
 */
using Blazored.LocalStorage;
using CloneExtensions;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Server.Client.Components;
using Server.Client.Dialogs;
using Shared.Client.Services;
using Shared.Common.Entities;
using Shared.Common.Enums;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Common.ValueObjects;
using Shared.Common.Validators;
using Shared.Events;
using Shared.Util;
using static MudBlazor.CategoryTypes;
using static MudBlazor.Colors;

namespace Server.Client.Pages;

public partial class DocumentEdit {
	/// <summary>
	/// Returns the saved document's id, or null when there is no model, a validation fails or an
	/// exception is thrown.
	/// </summary>
	private async Task<Guid?> SaveAsync(DocumentStatus? newDocumentStatus) {
		try {
			// The busy scope ends when the try block exits, including early returns, so it is
			// already closed when the catch shows its message box.
			using var busy = LayoutService.BeginBusy();
			if (documentModel == null)
				return null;

			// Status, line list and shipment date changes below are made on the copy rather than
			// on the model's entity.
			var document = this.documentModel.GetEntity().GetClone();
			if (newDocumentStatus != null) {
				document.DocumentStatus = newDocumentStatus;
				document.DocumentStatusId = newDocumentStatus.Id;
			}

			document.DocumentLines = document.DocumentLines ?? new List<DocumentLine>();
			// Only lines with LinkedDocumentLineId at or below zero are sent; for example, a line
			// linked with id 5 is left out of the save.
			document.DocumentLines = document.DocumentLines.Where(x => x.LinkedDocumentLineId <= 0).ToList();

			// Overwrites any shipment date with today, and does so before header validation so the
			// validator sees the stamped value.
			if (document.DocumentType.Code == "EX") {
				document.ShipmentDate = DateTime.Today;
			}

			if (!ValidateHeader(document)) {
				return null;
			}
			// Locations come from the model header, not the copy: Internal and External set origin
			// and destination, Incoming sets only destination, Outgoing sets only origin, and
			// other types leave both as they are. This runs before ValidateLines so the allocation
			// rules check the filled values.
			foreach (var line in document.DocumentLines) {
				foreach (var documentLineAllocation in line.DocumentLineAllocations ?? new List<DocumentLineAllocation>()) {
					if (documentModel.DocumentType.OperationType == OperationType.Internal ||
						documentModel.DocumentType.OperationType == OperationType.External) {
						documentLineAllocation.OriginLocation = documentModel.OriginLocation;
					}
					if (documentModel.DocumentType.OperationType == OperationType.Incoming ||
						documentModel.DocumentType.OperationType == OperationType.Internal ||
						documentModel.DocumentType.OperationType == OperationType.External) {
						documentLineAllocation.DestinationLocation = documentModel.DestinationLocation;
					}
					if (documentModel.DocumentType.OperationType == OperationType.Outgoing) {
						documentLineAllocation.OriginLocation = documentModel.OriginLocation;
					}

					// A lot with no series takes the document's series; a series already set is
					// kept.
					if (documentLineAllocation.Lot is not null) {
						if (documentLineAllocation.Lot.Series is null) {
							documentLineAllocation.Lot.Series = document.Series;
						}
					}
				}
			}

			if (!ValidateLines(document)) {
				return null;
			}

			return await DocumentService.SaveDocumentAsync(document);
		}
		catch (Exception ex) {
			Exception? current = ex;
			var sb = new System.Text.StringBuilder();
			// Only the outermost exception's message and stack trace go to the console.
			await JSRuntime.InvokeVoidAsync("console.error", $"[Save Error] {current.Message}\n{current.StackTrace}");
			// Walks the inner exception chain one message per line, so a wrapper with one inner
			// exception gives two lines in the message box.
			while (current is not null) {
				sb.AppendLine(current.Message);
				current = current.InnerException;
			}

			await DialogService.ShowMessageBoxAsync(
				"Erro",
				$"Erro: {sb}",
				yesText: "OK");
		}
		return null;
	}
	/// <summary>
	/// Keeps the current status; on success it reloads the document from the returned id so the
	/// page shows what was stored, then shows a two-second notice.
	/// </summary>
	private async Task<Guid?> SaveAsync() {
		var id = await this.SaveAsync(null);
		if (id is not null)
		{
			await LoadDocumentAsync(id.Value);
			Snackbar.Add($"Documento Atualizado!", Severity.Success, configure: s => { s.ShowCloseIcon = true; s.VisibleStateDuration = 2000; });
		}
		return id;
	}

	/// <summary>
	/// Shows every rule the header breaks; the document is saved only when there are none.
	/// </summary>
	private bool ValidateHeader(Document document) {
		// Every error from the header rules is shown, each staying until the user closes it.
		var result = _documentValidator!.ValidateHeader(document);
		foreach (var error in result.Errors) {
			Snackbar.Add(error.ErrorMessage, Severity.Error, options => { options.ShowCloseIcon = true; options.VisibleStateDuration = 10000; options.RequireInteraction = true; });
		}
		return result.IsValid;
	}

	/// <summary>
	/// Every allocation must pass the allocation rules; the first one that fails is reported with
	/// its product and stops the save.
	/// </summary>
	private bool ValidateLines(Document document) {
		DocumentLineAllocationValidator allocationValidator = new();
		foreach (var line in document.DocumentLines) {
			foreach (var documentLineAllocation in line.DocumentLineAllocations ?? new List<DocumentLineAllocation>()) {
				var result = allocationValidator.Validate(documentLineAllocation);
				if (result.IsValid)
					continue;

				// The line is named by its product name, falling back to its description, and only
				// the first error of the failing allocation is shown.
				Snackbar.Add($"{line.Product?.Name ?? line.Description}: {result.Errors.First().ErrorMessage}", Severity.Error, options => { options.ShowCloseIcon = true; options.VisibleStateDuration = 10000; options.RequireInteraction = true; });
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Opens a full-screen stock search limited to this product at the header's origin location;
	/// with no origin location, no dialog opens and null is returned.
	/// </summary>
	private async Task<StockLevel?> SearchStockLevel(Product product) {
		if(documentModel.OriginLocation == null) {
			return null;
		}
		DialogOptions dialogOptions = new DialogOptions { FullScreen = true };
		var parameters = new DialogParameters<StockLevelSearchDialog> {
			{ x => x.InventoryFilter, new InventoryFilter {
				ProductIds = new (1){product.Id.Value },
				LocationIds = new (1) { documentModel.OriginLocation.Id.Value },
			} }
		};
		var dlgRef = await DialogService.ShowAsync<StockLevelSearchDialog>(null, parameters, dialogOptions);
		DialogResult? result = await dlgRef.Result;

		if (result?.Data is not StockLevel data)
			return null;

		return data;
	}
	private async Task ShowCodeNotFound() {
		await ShowErrorWithSound("Codigo não encontrado");
	}
	private async Task<DocumentLineAllocation?> ShowDocumentLineAllocationDetailDialog(DocumentLineAllocation documentLineAllocation, DocumentLine documentLine) {
		DialogOptions dialogOptions = new DialogOptions { FullScreen = true };
		var parameters = new DialogParameters<DocumentLineAllocationDetailDialog> 
		{
			{ x => x.Document, documentModel.GetEntity() },
			{ x => x.DocumentLine, documentLine },
			{ x => x.DocumentLineAllocation, documentLineAllocation },
			{ x => x.HandlingUnits, HandlingUnits },
			{ x => x.BarcodeProcessor, BarcodeProcessor },
			{ x => x.RegisterTextInputHandler, d => this._dialogTextInputHandler = d },
		};
		var dlgRef = await DialogService.ShowAsync<DocumentLineAllocationDetailDialog>(null, parameters, dialogOptions);
		DialogResult? result = await dlgRef.Result;

		// Cleared after the dialog closes, whatever the result, so input goes back to the page.
		_dialogTextInputHandler = null;

		if (result?.Data is not DocumentLineAllocation data)
			return null;

		return data;
	}

	private async Task ShowErrorWithSound(string message) {
		Snackbar.Add(message, Severity.Error, options => { options.ShowCloseIcon = true; options.VisibleStateDuration = 3000; });
		// The error notice is added first, then the sound is played through a JavaScript function.
		await JSRuntime.InvokeVoidAsync("playAudio", "audio/training-program-incorrect2-88735.mp3");
	}
	/// <summary>
	/// A new pallet unit; when a pack spec is given (duplicating an allocation) the new unit takes
	/// the pack spec of the unit it copies.
	/// </summary>
	private async Task<HandlingUnit?> TryCreateHandlingUnitAsync(PackSpec? packSpec = null) {
	// On failure the first error is shown for five seconds and null is returned.
	var result = await Shared.Util.DocumentUtil.TryCreateHandlingUnitAsync(documentModel, _company, _palletHandlingUnitType.Id.Value, SequenceCounterService, HandlingUnitService);
	if (!result.Ok) {
		Snackbar.Add(result.FirstErrorMessage(), Severity.Error, options => { options.ShowCloseIcon = true; options.VisibleStateDuration = 5000; });
		return null;
	}
	if (packSpec is not null) {
		result.Value.PackSpec = packSpec;
		result.Value.PackSpecId = packSpec.Id;
	}
	return result.Value;
}
	/// <summary>
	/// Starts at the given quantity. Returns null when the dialog is cancelled or returns something
	/// other than a decimal.
	/// </summary>
	private async Task<decimal?> ShowQuantityDialog(decimal quantity) {
		var dialogOptions = new DialogOptions { Position = DialogPosition.TopCenter };
		var parameters = new DialogParameters<QuantityDialog>
		{
			{ x => x.Quantity, quantity }
		};
		var dlgRef = await DialogService.ShowAsync<QuantityDialog>(null, parameters, dialogOptions);
		DialogResult? result = await dlgRef.Result;

		if (result?.Data is decimal qty)
			return qty;

		return null;
	}
}
