/*
 * Prepares the document edit page: it checks the route and terminal inputs, loads reference data
 * and the document, then either takes an edit lease or opens the document read-only and listens
 * for its updates. The lease lasts 30 seconds and is renewed every 15 seconds by a timer and on
 * each layout reconnect. Supplier change events are handled in both modes. PackLines puts every
 * unlocked allocation that has no destination handling unit into a newly created unit, one unit
 * per group, then saves, reloads and prints those units.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Server.Client.Layout;
using Server.Client.Services;
using Shared.Client.Extensions;
using Shared.Client.Services;
using Shared.Common;
using Shared.Common.Diagnostics;
using Shared.Common.Entities;
using Shared.Common.Validators;
using Shared.Common.ValueObjects;
using Shared.Events;

using Color = MudBlazor.Color;

namespace Server.Client.Pages;
public partial class DocumentEdit : ComponentBase, IAsyncDisposable
{
	protected override async Task OnInitializedAsync()
	{
		// Each guard shows an error that stays until dismissed, goes back and returns before the
		// loader is shown, so a failed check never leaves the page loading.
		if (string.IsNullOrEmpty(this.DocTypeCode))
		{
			this.Snackbar.Add("Erro interno: Tipo de documento não definido", Severity.Error, x => x.RequireInteraction = true);
			this.GoBack();
			return;
		}

		if (string.IsNullOrEmpty(this.Barcode))
		{
			this.Snackbar.Add("Erro interno: Referencia vazia", Severity.Error, x => x.RequireInteraction = true);
			this.GoBack();
			return;
		}

		if (this.CurrentTerminal is null)
		{
			this.Snackbar.Add("Erro interno: Terminal não definido", Severity.Error, x => x.RequireInteraction = true);
			this.GoBack();
			return;
		}

		if (this.CurrentTerminal.Series is null)
		{
			this.Snackbar.Add("Erro interno: Serie não definida", Severity.Error, x => x.RequireInteraction = true);
			this.GoBack();
			return;
		}

		this.isLoading = true;
		this.ChangeLoaderVisibility(true);

		await this.BarcodeProcessor.InitializeAsync();
		this._company = await this.CompanyService.GetAsync();
		// The validator gets the negation of the offline flag.
		this._documentValidator = new DocumentValidator(this._offlineMode == false);

		// The four lookups run at once, and the document loads only after all of them finish.
		await Task.WhenAll(
			this.RefreshDocumentTypes(),
			this.RefreshDocumentStatuses(),
			this.RefreshHandlingUnitTypes(),
			this.RefreshLotTypes());

		this.LayoutService.OnTextInputAction += this.HandleTextInputAction;

		await this.LoadDocumentAsync(this.Barcode);

		// The lease lookup dereferences the loaded document's Id, so it must run after
		// LoadDocumentAsync has set documentModel. A lease this terminal still holds (e.g. after a
		// reload) does not lock it out.
		var existingLease = await this.DocumentLeaseStore.FindByDocumentIdAsync(this.documentModel.Id!.Value);
		if (existingLease is not null && existingLease.TerminalId != this.CurrentTerminal.Id)
			this.documentModel.IsLocked = true;

		// View mode when another terminal holds the document or its status cannot be saved;
		// otherwise the lease is taken here.
		if (this.documentModel.IsLocked || !this.documentModel.DocumentStatus.IsSavable())
		{
			this.EntityEventStore.RegisterHandler<EntityUpdatedEvent<Document, Guid>>(this.OnDocumentUpdatedAsync);
		}
		else
		{
			this.documentLease = await this.DocumentLeaseStore.AcquireAsync(this.documentModel.Id!.Value, this.CurrentTerminal.Id!.Value, TimeSpan.FromSeconds(30));
			this.LayoutService.Connected += this.RenewDocumenLease;
			// The timer gets the page as its state and starts the renewal without awaiting it.
			// Renewing every 15 seconds against a 30-second lease leaves room for one late renewal
			// before it expires.
			this._timer = new Timer(
			   state => ((DocumentEdit)state!).RenewDocumenLease().AsFireAndForget(),
			   this,
			   TimeSpan.FromSeconds(15),
			   TimeSpan.FromSeconds(15));
		}

		this.EntityEventStore.RegisterHandler<EntitiesChangedEvent<Supplier, Guid>>(this.OnSupplierUpsertedAsync);

		this.isLoading = false;
		this.ChangeLoaderVisibility(false);
	}

	private async Task PackLines()
	{
		// Disposing the busy scope at method exit also covers each early return.
		using var busy = this.LayoutService.BeginBusy();


		var linesToAllocate = this.documentModel.DocumentLines
			.SelectMany(dl => dl.DocumentLineAllocations)
			.Where(a => a.DestinationHandlingUnitId is null && a.IsLocked == false)
			.ToList();

		if (linesToAllocate.Count == 0)
		{
			this.Snackbar.Add("Não existem produtos para acondicionar", Severity.Warning, x => x.RequireInteraction = true);
			return;
		}

		// Outgoing documents group allocations by origin unit alone; others group by origin and
		// destination. For example, two allocations from unit A and one with no origin make two
		// groups and so two new units.
		var groups = this.documentModel.DocumentType.OperationType == OperationType.Outgoing
			? linesToAllocate
				.GroupBy(a => a.OriginHandlingUnit?.Id)
				.Select(g => g.ToList())
			: linesToAllocate
				.GroupBy(a => new { Source = a.OriginHandlingUnit?.Id, Destination = a.DestinationHandlingUnitId })
				.Select(g => g.ToList());

		var newHuGuids = new List<Guid>();

		foreach (var group in groups)
		{
			// A failed creation returns before saving, and the units made so far stay in the local
			// list and on the lines.
			var hu = await this.TryCreateHandlingUnitAsync();
			if (hu is null)
				return;

			this.HandlingUnits.Add(hu);
			newHuGuids.Add(hu.Id!.Value);

			foreach (var line in group)
				line.DestinationHandlingUnit = hu;
		}

		var savedDocId = await this.SaveAsync();
		if (savedDocId is null)
			return;

		// After the reload, each new unit is found again by its recorded Guid, and any unit not
		// found is not printed.
		await this.LoadDocumentAsync(savedDocId.Value);

		foreach (var huGuid in newHuGuids)
		{
			var hu = this.HandlingUnits.FirstOrDefault(h => h.Id == huGuid);
			if (hu is not null)
				await this.TryPrintHandlingUnit(hu);
		}
	}
}
