/*
 * Drives the document edit page end to end as terminal PDA01, using bUnit against a live test API
 * server. It covers leases and live views; GS1, SSCC, lot and product scans; the search dialogs;
 * and editing, duplicating and packing allocations. It also covers closing actions, checklists and
 * producer codes. A second client connected as PDA02 creates each test's documents, reads back
 * what the page saved and acts as a competing terminal. Print checks read the server's print log,
 * which holds one tab-separated line per job. UI steps run through Do and Confirm so that clicks
 * happen on the renderer's dispatcher.
 */
using IElement = AngleSharp.Dom.IElement;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Extensions;
using Server.Client.Layout;
using Server.Client.Pages;
using Server.Client.Services;
using Server.Tests.Harness;
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Interfaces;
using Shared.Util;

namespace Server.Tests.Pages
{
    /// <summary>
    /// The document edit page and its dialogs, rendered in the layout as terminal PDA01 against the API
    /// server stand-in. Each test works on its own document (a seed one no other test touches, or one it creates).
    /// </summary>
    public sealed class DocumentEditTests : IClassFixture<ApiServerFixture>, IAsyncLifetime
    {
        /// <summary>
        /// Seed ids of terminals, locations, products and their case packagings, the unit, a
        /// supplier, a customer, a lot and a handling unit, all present in the server's data.
        /// </summary>
        private static readonly Guid PDA01 = new("7e000000-0000-4000-8000-000000000001");
        private static readonly Guid PDA02 = new("7e000000-0000-4000-8000-000000000002");
        private static readonly Guid CF1 = new("10c00000-0000-4000-8000-000000000002");
        private static readonly Guid CF2 = new("10c00000-0000-4000-8000-000000000003");
        private static readonly Guid EXP = new("10c00000-0000-4000-8000-000000000004");
        private static readonly Guid REC = new("10c00000-0000-4000-8000-000000000006");
        private static readonly Guid OVM12 = new("9d000000-0000-4000-8000-000000000001");
        private static readonly Guid OVM12Case = new("9d0b0000-0000-4000-8000-000000000002");
        private static readonly Guid OVL6 = new("9d000000-0000-4000-8000-000000000002");
        private static readonly Guid OVL6Case = new("9d0b0000-0000-4000-8000-000000000004");
        private static readonly Guid OVCRU = new("9d000000-0000-4000-8000-000000000004");
        private static readonly Guid Unit = new("0a000000-0000-4000-8000-000000000001");
        private static readonly Guid SupplierF001 = new("5e000000-0000-4000-8000-000000000001");
        private static readonly Guid CustomerC001 = new("c5000000-0000-4000-8000-000000000001");
        private static readonly Guid LotL000101 = new("1a000000-0000-4000-8000-000000000001");
        private static readonly Guid HU2 = new("40000000-0000-4000-8000-000000000002");
        /// <summary>
        /// One long wait is used for every assertion, because each step waits on server round trips
        /// and re-renders.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);
        private readonly ApiServerFixture _server;
        /// <summary>
        /// Created in InitializeAsync and disposed in DisposeAsync; xUnit makes a new class
        /// instance for each test, so every test gets its own PDA02 connection.
        /// </summary>
        private ClientContext _other = null!;

        public DocumentEditTests(ApiServerFixture server) => _server = server;

        /// <summary>Another terminal (PDA02) on its own connection: sets up documents and plays the second handheld.</summary>
        public async Task InitializeAsync()
        {
            _other = new ClientContext(_server);
            await _other.ConnectAsync(PDA02);
        }

        public async Task DisposeAsync() => await _other.DisposeAsync();

        /// <summary>
        /// Renders DocumentEdit inside the layout as PDA01 and returns only once the document has
        /// loaded.
        /// </summary>
        private static IRenderedComponent<MainLayout> Open(ClientContext context, string docType, string barcode)
        {
            var cut = context.RenderApp(PDA01, b =>
            {
                b.OpenComponent<DocumentEdit>(0);
                b.AddAttribute(1, nameof(DocumentEdit.DocTypeCode), docType);
                b.AddAttribute(2, nameof(DocumentEdit.Barcode), barcode);
                b.CloseComponent();
            });
            // Loaded: the title names the document and the layout's loader is gone.
            cut.WaitForAssertion(() => Assert.Matches($"{barcode[..2]} {barcode[2]}/{int.Parse(barcode[3..])}\\s+(REDAGAVIMAS|PERŽIŪRA)", cut.Markup), Wait);
            // No overlay remaining means the loader is gone, so nothing is clicked while it still
            // covers the page.
            cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".mud-overlay")), Wait);
            return cut;
        }

        /// <summary>A new open document of PDA01's series, stored through the other terminal's connection.</summary>
        private async Task<Document> NewDocumentAsync(Guid typeId, Guid? origin, Guid? destination, params DocumentLine[] lines)
        {
            // Supplier is filled only for RM documents and customer only for EX ones; every other
            // type leaves both null.
            var document = new Document
            {
                DocumentTypeId = typeId,
                DocumentStatusId = DocumentStatus.OpenId,
                SeriesId = new Guid("5e210000-0000-4000-8000-000000000001"),
                OriginLocationId = origin,
                DestinationLocationId = destination,
                SupplierId = typeId == DocumentType.RMId ? SupplierF001 : null,
                CustomerId = typeId == DocumentType.EXId ? CustomerC001 : null,
                DocumentLines = [.. lines],
            };
            // id!.Value throws if the save returns no id; the document is then read back with
            // extended includes so that Id, Barcode and Code are filled.
            var id = await _other.Get<IDocumentService>().SaveDocumentAsync(document);
            return (await ReadAsync(id!.Value))!;
        }

        /// <summary>
        /// Lines always use the base unit, and the ordered quantity defaults to 0, which the
        /// duplication test relies on for its unordered line.
        /// </summary>
        private static DocumentLine Line(Guid productId, decimal quantity, decimal ordered = 0, params DocumentLineAllocation[] allocations) => new()
        {
            ProductId = productId, UOMId = Unit, Quantity = quantity, OrderedQuantity = ordered, DocumentLineAllocations = [.. allocations],
        };

        /// <summary>
        /// Reads go through PDA02's connection, so they show what the server stored rather than the
        /// page's own model.
        /// </summary>
        private Task<Document?> ReadAsync(Guid id) => _other.Get<IDocumentService>().FindByIdAsync(id, DocumentUtil.ExtendedIncludes);

        private static async Task ScanAsync(ClientContext context, IRenderedComponent<MainLayout> cut, string code)
        {
            // Feeds the code to the layout service's text input on the renderer's dispatcher, so
            // the page handles it as scanned text.
            await cut.InvokeAsync(() => context.Get<LayoutService>().RaiseTextInput(code));
        }

        /// <summary>
        /// Toolbar buttons have no text, so they are found by their icon class, and the first match
        /// wins.
        /// </summary>
        private static IElement Button(IRenderedComponent<MainLayout> cut, string iconClass) => cut.FindAll("button").First(b => b.InnerHtml.Contains(iconClass));

        /// <summary>The OK / Selecionar / Sim button of the dialog or message box on top.</summary>
        private static async Task Confirm(IRenderedComponent<MainLayout> cut, string text = "OK")
        {
            // Waits until an enabled button with the text exists, then clicks the last match,
            // which belongs to the most recently rendered dialog when dialogs are stacked.
            cut.WaitForAssertion(() => Assert.Contains(cut.FindAll(".mud-dialog-actions button, .mud-message-box button"), b => b.TextContent.Trim() == text && !b.HasAttribute("disabled")), Wait);
            await Do(cut, () => cut.FindAll(".mud-dialog-actions button, .mud-message-box button").Last(b => b.TextContent.Trim() == text).Click());
        }

        private static async Task Save(IRenderedComponent<MainLayout> cut)
        {
            await Do(cut, () => Button(cut, "fa-floppy-disk").Click());
            // This message is the sign that the save finished, so the server reads that follow
            // wait for it.
            cut.WaitForAssertion(() => Assert.Contains("Documento Atualizado!", cut.Markup), Wait);
        }

        /// <summary>Finds and acts on the renderer's dispatcher, so no render in between leaves a stale event handler.</summary>
        private static Task Do(IRenderedComponent<MainLayout> cut, Action action) => cut.InvokeAsync(action);

        /// <summary>
        /// Returns an empty array until the server writes its first job, because the file may not
        /// exist yet.
        /// </summary>
        private string[] PrintJobs() => File.Exists(_server.PrintLog) ? File.ReadAllLines(_server.PrintLog) : [];

        [Fact]
        public async Task the_page_holds_a_lease_while_open_and_another_terminals_lease_gives_a_live_view()
        {
            // A new GT document, so only this page's lease is involved.
            var own = await NewDocumentAsync(DocumentType.GTId, CF2, EXP);
            var leases = _other.Get<IDocumentLeaseStore>();
            await using (var context = new ClientContext(_server))
            {
                var cut = Open(context, "GT", own.Barcode!);
                Assert.Contains("REDAGAVIMAS", cut.Markup);
                // Opening the page made PDA01 take the lease.
                Assert.Equal(PDA01, (await leases.FindByDocumentIdAsync(own.Id!.Value))?.TerminalId);
            }

            // Disposing the context closed the page, and closing the page released its lease.
            Assert.Null(await leases.FindByDocumentIdAsync(own.Id!.Value));

            // MS C/1 is held by PDA02: PDA01 only views it, and sees PDA02's save.
            var held = (await _other.Get<IDocumentService>().FindByBarcodeAsync("MSC000001", DocumentUtil.ExtendedIncludes))!;
            // The lease is taken before the second page opens, so that page must fall back to view
            // mode.
            Assert.NotNull(await leases.AcquireAsync(held.Id!.Value, PDA02, TimeSpan.FromMinutes(1)));
            await using var viewer = new ClientContext(_server);
            var view = Open(viewer, "MS", "MSC000001");
            Assert.Contains("PERŽIŪRA", view.Markup);
            Assert.DoesNotContain(view.FindAll("button"), b => b.InnerHtml.Contains("fa-floppy-disk"));
            // Viewing the document leaves the lease with PDA02.
            Assert.Equal(PDA02, (await leases.FindByDocumentIdAsync(held.Id!.Value))?.TerminalId);

            // The line and its allocation quantities are set to the same value, since a line's
            // quantity is the sum of its allocations.
            held.DocumentLines[0].Quantity = 60;
            held.DocumentLines[0].DocumentLineAllocations[0].Quantity = 60;
            await _other.Get<IDocumentService>().SaveDocumentAsync(held);
            // The open view receives the change and shows both the notice and the new quantity
            // without being reopened.
            view.WaitForAssertion(() => Assert.Contains("Documento aberto foi atualizado", view.Markup), Wait);
            view.WaitForAssertion(() => Assert.Matches(@"^\s*60\s+Unidade\s*$", view.Find("div[style='font-weight: bold']").TextContent), Wait);
        }

        [Fact]
        public async Task scanned_gs1_label_and_pallet_sscc_become_allocations_with_the_quantity_set_in_the_dialog()
        {
            var document = await NewDocumentAsync(DocumentType.GTId, CF1, CF2);
            await using var context = new ClientContext(_server);
            // Registered before the page renders, so the page uses this encoder, which returns the
            // same AI 01 and AI 10 fields whatever is scanned.
            context.Services.AddSingleton<IGS1Encoder>(new Gs1EncoderDouble(new() { ["01"] = "15601234000129", ["10"] = "L000101" }));
            var cut = Open(context, "GT", document.Barcode!);

            // A GS1-128 scan: the "]C1" symbology prefix, then AI 01 and AI 10 separated by the
            // group separator; only the fields the encoder returns matter.
            await ScanAsync(context, cut, "]C10115601234000129\u001d10L000101");
            // The allocation dialog opens with the lot from AI 10 already selected.
            cut.WaitForAssertion(() => Assert.Equal(LotL000101, cut.FindComponent<MudSelect<Guid?>>().Instance.GetState(x => x.Value)), Wait);
            await Do(cut, () => cut.FindComponent<MudNumericField<decimal>>().Find("input").Change("3"));
            await Confirm(cut);
            // A pallet SSCC scan: the dialog proposes 7200, the quantity that the saved pallet
            // allocation ends up with.
            await ScanAsync(context, cut, "056012340000000023");
            cut.WaitForAssertion(() => Assert.Equal(7200m, cut.FindComponent<MudNumericField<decimal>>().Instance.GetState(x => x.Value)), Wait);
            await Confirm(cut);
            cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".mud-dialog")), Wait);
            // Scanning the same SSCC again is refused with a message and adds no second
            // allocation.
            await ScanAsync(context, cut, "056012340000000023");
            cut.WaitForAssertion(() => Assert.Contains("Volume já lido", cut.Markup), Wait);
            await Save(cut);

            var line = (await ReadAsync(document.Id!.Value))!.DocumentLines.Single();
            Assert.Equal(OVM12, line.ProductId);
            // 3 from the case label plus 7200 from the pallet gives 7203.
            Assert.Equal(7203m, line.Quantity);
            // The case allocation carries a packaging and goes to the document's destination; the
            // pallet allocation moves HU2 whole, with HU2 as both its origin and destination
            // handling unit.
            Assert.Collection(line.DocumentLineAllocations,
                a => Assert.Equal((3m, LotL000101, OVM12Case, (Guid?)null, CF2), (a.Quantity, a.LotId, a.ProductPackagingId, a.OriginHandlingUnitId, a.DestinationLocationId)),
                a => Assert.Equal((7200m, LotL000101, (Guid?)HU2, (Guid?)HU2), (a.Quantity, a.LotId, a.OriginHandlingUnitId, a.DestinationHandlingUnitId)));
        }

        /// <summary>
        /// The rows are an unknown code, a code whose lot cannot be found, and a lot code scanned
        /// while the document has no line to select.
        /// </summary>
        [Theory]
        [InlineData("NO-SUCH-CODE", "Codigo não encontrado")]
        [InlineData("5601234000122|NOLOT|270115", "Lote não encontrado")]
        [InlineData("L000102", "Codigo não encontrado")]
        public async Task a_code_that_matches_nothing_usable_adds_nothing(string code, string message)
        {
            var document = await NewDocumentAsync(DocumentType.GTId, CF1, CF2);
            await using var context = new ClientContext(_server);
            var cut = Open(context, "GT", document.Barcode!);

            await ScanAsync(context, cut, code);

            cut.WaitForAssertion(() => Assert.Contains(message, cut.Markup), Wait);
            Assert.Empty(cut.FindAll(".mud-dialog"));
            // Line cards are the divs with a left border, and none may appear.
            Assert.Empty(cut.FindAll("div[style*='border-left']"));
        }

        [Fact]
        public async Task a_lot_label_sets_the_lot_and_quantity_of_the_selected_lines_last_allocation_and_the_line_total()
        {
            var document = await NewDocumentAsync(DocumentType.GTId, CF1, CF2, Line(OVM12, 10, 0,
                new DocumentLineAllocation { ProductId = OVM12, UOMId = Unit, Quantity = 10, LotId = LotL000101, OriginLocationId = CF1, DestinationLocationId = CF2 }));
            await using var context = new ClientContext(_server);
            var cut = Open(context, "GT", document.Barcode!);
            // Selects the only line card; scans that follow act on the selected line.
            await Do(cut, () => cut.Find("div[style*='border-left']").Click());
            // Saving reloads the document: the selection follows the reloaded line.
            await Save(cut);

            // With a line selected, the lot code that added nothing in the theory above now
            // applies to the line's last allocation.
            await ScanAsync(context, cut, "L000102");
            cut.WaitForAssertion(() => Assert.Contains("Quantidade", cut.Find(".mud-dialog").TextContent), Wait);
            await Do(cut, () => cut.Find(".mud-dialog input").Change("4"));
            await Confirm(cut);
            await Save(cut);

            var line = (await ReadAsync(document.Id!.Value))!.DocumentLines.Single();
            Assert.Equal(4m, line.Quantity);
            // The line total follows its single allocation to 4, and the allocation now points at
            // the scanned lot instead of LotL000101.
            Assert.Equal((4m, new Guid("1a000000-0000-4000-8000-000000000002")), (line.DocumentLineAllocations.Single().Quantity, line.DocumentLineAllocations.Single().LotId));
        }

        [Fact]
        public async Task a_product_with_no_sales_unit_is_proposed_in_its_base_unit()
        {
            // Puts a product straight into the server's store, holding store.Sync so the write
            // does not interleave with other holders of that lock.
            var store = _server.App.Services.GetRequiredService<ApiServer.ApiStore>();
            var productId = Guid.NewGuid();
            lock (store.Sync)
            {
                // The product's only unit entry is its base unit, so it has no sales unit.
                store.Put(new Product
                {
                    Id = productId, Code = "OVSEMUV", Name = "Ovos sem unidade de venda", UOMId = Unit, PurchaseUOMId = Unit,
                    ProductTypeId = ProductType.PackagedEggId, StockTrackingTypeId = new Guid("57000000-0000-4000-8000-000000000002"),
                    ProductUoms = [new ProductUom { Id = Guid.NewGuid(), ProductId = productId, UOMId = Unit }],
                });
            }

            var document = await NewDocumentAsync(DocumentType.EXId, EXP, null);
            await using var context = new ClientContext(_server);
            var cut = Open(context, "EX", document.Barcode!);

            await ScanAsync(context, cut, "OVSEMUV");
            cut.WaitForAssertion(() => Assert.Contains("Ovos sem unidade de venda", cut.Find(".mud-dialog").TextContent), Wait);
            // The proposed quantity is 1, in the base unit.
            cut.WaitForAssertion(() => Assert.Equal(1m, cut.FindComponent<MudNumericField<decimal>>().Instance.GetState(x => x.Value)), Wait);
        }

        [Fact]
        public async Task a_product_picked_in_the_search_dialog_is_added_with_the_stock_chosen_in_the_allocation_dialog()
        {
            var document = await NewDocumentAsync(DocumentType.GTId, CF2, EXP);
            await using var context = new ClientContext(_server);
            var cut = Open(context, "GT", document.Barcode!);

            // The plus button opens the product search dialog.
            await Do(cut, () => Button(cut, "fa-plus").Click());
            cut.WaitForAssertion(() => Assert.Contains("OVL6", cut.Find(".mud-dialog").TextContent), Wait);
            await Do(cut, () => cut.FindAll(".mud-dialog tbody tr").First(r => r.TextContent.Contains("OVL6")).Click());
            await Confirm(cut, "Selecionar");
            cut.WaitForAssertion(() => Assert.Contains("Procurar stock", cut.Markup), Wait);
            await Do(cut, () => cut.FindAll("button").First(b => b.TextContent.Contains("Procurar stock")).Click());
            // Stock search opens as a second dialog, so its rows are in the last dialog.
            cut.WaitForAssertion(() => Assert.Contains("Caixa 30x6", cut.FindAll(".mud-dialog").Last().TextContent), Wait);
            await Do(cut, () => cut.FindAll(".mud-dialog").Last().QuerySelector("tbody tr")!.Click());
            await Confirm(cut, "Selecionar");
            // Picking stock sets the packaging select to the case packaging of OVL6.
            cut.WaitForAssertion(() => Assert.Equal(OVL6Case, cut.FindComponent<MudSelect<Guid?>>().Instance.GetState(x => x.Value)), Wait);
            await Confirm(cut);
            cut.WaitForAssertion(() => Assert.Contains("Ovos Classe L - Embalagem 6", cut.Find("div[style*='border-left']").TextContent), Wait);
            await Save(cut);

            var allocation = (await ReadAsync(document.Id!.Value))!.DocumentLines.Single(l => l.ProductId == OVL6).DocumentLineAllocations.Single();
            // Origin and destination match the document header, from CF2 to EXP.
            Assert.Equal((OVL6Case, CF2, EXP), (allocation.ProductPackagingId, allocation.OriginLocationId, allocation.DestinationLocationId));
        }

        /// <summary>
        /// Best-before is optional, so the lot passes validation without any dates.
        /// </summary>
        private async Task<Guid> NewLotAsync() => await _other.Get<ILotService>().SaveAsync(new Lot
        {
            ProductId = OVCRU, LotTypeId = new Guid("1a700000-0000-4000-8000-000000000001"), SupplierLotCode = "T-1",
            BestBeforeDateRequirement = Shared.Common.Enums.PropertyRequirement.Optional,
        });

        private async Task<HandlingUnit> NewPalletAsync()
        {
            // "LPN" followed by a number from 100000 to 999998 padded to ten digits; for example,
            // 123456 gives LPN0000123456.
            var pallet = new HandlingUnit { HandlingUnitIdentifier = $"LPN{Random.Shared.Next(100000, 999999):D10}", HandlingUnitTypeId = new Guid("40700000-0000-4000-8000-000000000001") };
            // The saved id is stored on the object so that allocations can refer to the pallet.
            pallet.Id = await _other.Get<IHandlingUnitService>().SaveAsync(pallet);
            return pallet;
        }

        [Fact]
        public async Task allocations_are_duplicated_onto_a_new_labelled_pallet_edited_and_deleted_and_an_unordered_line_removed()
        {
            var pallet = await NewPalletAsync();
            // The second line has a quantity and an ordered quantity of 0, making it an unordered
            // line that can be removed.
            var document = await NewDocumentAsync(DocumentType.RMId, null, REC,
                Line(OVCRU, 100, 0, new DocumentLineAllocation { ProductId = OVCRU, UOMId = Unit, Quantity = 100, LotId = await NewLotAsync(), DestinationHandlingUnitId = pallet.Id, DestinationLocationId = REC }),
                Line(new Guid("9d000000-0000-4000-8000-000000000006"), 0));
            await using var context = new ClientContext(_server);
            var cut = Open(context, "RM", document.Barcode!);

            // button.ml-2 copies the allocation onto a new pallet and prints a label for that
            // pallet.
            await Do(cut, () => cut.Find("button.ml-2").Click());
            // Print log lines are tab-separated, and this job names the document as of=code.
            cut.WaitForAssertion(() => Assert.Contains(PrintJobs(), j => j.Contains("pallet-labels") && j.Contains($"of={document.Code}\t")), Wait);
            // The copy is the line's second allocation, and its destination is the new pallet.
            var copy = (await ReadAsync(document.Id!.Value))!.DocumentLines[0].DocumentLineAllocations[1];
            var copyPallet = (await _other.Get<IHandlingUnitService>().GetByIdsAsync([copy.DestinationHandlingUnitId])).Single();
            // The job ends with the new pallet's identifier, so the printed label belongs to the
            // copy.
            Assert.Contains(PrintJobs(), j => j.EndsWith($"of={document.Code}\tlabels={copyPallet.HandlingUnitIdentifier}"));

            // Each allocation row is a clickable div, so two rows mean the original and the copy.
            cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("div[style*='cursor: pointer']").Count), Wait);
            await Do(cut, () => cut.FindAll("div[style*='cursor: pointer']")[0].Click());
            cut.WaitForAssertion(() => cut.FindComponent<MudNumericField<decimal>>(), Wait);
            await Do(cut, () => cut.FindComponents<MudTextField<string>>().Single(f => f.Instance.Label == "Lote do fornecedor").Find("input").Input("X-9"));
            // Cancel discards the supplier lot edit, so X-9 appears nowhere on the page.
            await Confirm(cut, "Cancelar");
            cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".mud-dialog")), Wait);
            Assert.DoesNotContain("X-9", cut.Markup);
            await Do(cut, () => cut.FindAll("div[style*='cursor: pointer']")[0].Click());
            cut.WaitForAssertion(() => cut.FindComponent<MudNumericField<decimal>>(), Wait);
            // 40 replaces 100 on the original allocation.
            await Do(cut, () => cut.FindComponent<MudNumericField<decimal>>().Find("input").Change("40"));
            await Confirm(cut);
            cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".mud-dialog")), Wait);
            // The second red button removes the copied allocation, since the saved result below
            // keeps only the original pallet.
            await Do(cut, () => cut.FindAll("button[style*='a50d0d']")[1].Click());
            // Deleting a line stays disabled until a line is selected.
            Assert.True(Button(cut, "fa-trash").HasAttribute("disabled"));
            // Selects the unordered second line so the trash button can delete it.
            await Do(cut, () => cut.FindAll("div[style*='border-left']")[1].Click());
            await Do(cut, () => Button(cut, "fa-trash").Click());
            await Save(cut);

            var saved = (await ReadAsync(document.Id!.Value))!.DocumentLines.Single();
            // The line total follows its only remaining allocation down to 40, still on the
            // original pallet.
            Assert.Equal((40m, 40m, pallet.Id), (saved.Quantity, saved.DocumentLineAllocations.Single().Quantity, saved.DocumentLineAllocations.Single().DestinationHandlingUnitId));
        }

        [Fact]
        public async Task a_received_allocation_with_no_lot_yet_opens_in_its_dialog()
        {
            var document = await NewDocumentAsync(DocumentType.RMId, null, REC,
                Line(OVCRU, 10, 0, new DocumentLineAllocation { ProductId = OVCRU, UOMId = Unit, Quantity = 10, DestinationLocationId = REC }));
            await using var context = new ClientContext(_server);
            var cut = Open(context, "RM", document.Barcode!);

            // Clicking the lotless allocation opens its dialog holding the stored quantity of 10.
            await Do(cut, () => cut.Find("div[style*='cursor: pointer']").Click());
            cut.WaitForAssertion(() => Assert.Equal(10m, cut.FindComponent<MudNumericField<decimal>>().Instance.GetState(x => x.Value)), Wait);
            await Confirm(cut, "Cancelar");
            cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".mud-dialog")), Wait);
        }

        [Fact]
        public async Task packing_puts_unpacked_allocations_on_a_new_sscc_pallet_and_prints_its_label_again_on_request()
        {
            var document = await NewDocumentAsync(DocumentType.RMId, null, REC,
                Line(OVCRU, 100, 0, new DocumentLineAllocation { ProductId = OVCRU, UOMId = Unit, Quantity = 100, LotId = await NewLotAsync(), DestinationLocationId = REC }));
            await using var context = new ClientContext(_server);
            var cut = Open(context, "RM", document.Barcode!);

            // Packing saves the document, which is why the save message appears.
            await Do(cut, () => Button(cut, "fa-pallet-boxes").Click());
            cut.WaitForAssertion(() => Assert.Contains("Documento Atualizado!", cut.Markup), Wait);
            var allocation = (await ReadAsync(document.Id!.Value))!.DocumentLines.Single().DocumentLineAllocations.Single();
            var sscc = (await _other.Get<IHandlingUnitService>().GetByIdsAsync([allocation.DestinationHandlingUnitId])).Single().HandlingUnitIdentifier!;
            // The new pallet's identifier follows the same 18-digit SSCC pattern as codes created
            // from the company counter.
            Assert.Matches("^05601234[0-9]{10}$", sscc);
            // Single means packing printed exactly one label for that SSCC.
            cut.WaitForAssertion(() => Assert.Single(PrintJobs(), j => j.Contains($"of={document.Code}") && j.Contains($"labels={sscc}")), Wait);

            await Do(cut, () => Button(cut, "fa-print").Click());
            // The print button sends the same report for the same SSCC again, which makes two
            // jobs.
            cut.WaitForAssertion(() => Assert.Equal(2, PrintJobs().Count(j => j.Contains($"of={document.Code}") && j.Contains("report=Etiqueta Palete SSCC") && j.Contains($"labels={sscc}"))), Wait);
        }

        /// <summary>
        /// The columns are type, menu action, expected status, and whether a document print job is
        /// expected; cancelling prints nothing.
        /// </summary>
        [Theory]
        [InlineData("EX", "Finalizar", DocumentStatus.Finished, true)]
        [InlineData("GT", "Em Trânsito", DocumentStatus.InTransit, true)]
        [InlineData("GT", "Cancelar", DocumentStatus.Canceled, false)]
        public async Task closing_actions_save_the_status_print_outgoing_documents_and_go_back(string docType, string action, string status, bool printed)
        {
            // EX gets a line allocated from EXP and, through NewDocumentAsync, a customer; GT
            // needs neither.
            var document = docType == "EX"
                ? await NewDocumentAsync(DocumentType.EXId, EXP, null, Line(OVL6, 6, 0,
                    new DocumentLineAllocation { ProductId = OVL6, UOMId = Unit, Quantity = 6, OriginLocationId = EXP }))
                : await NewDocumentAsync(DocumentType.GTId, CF2, EXP);
            await using var context = new ClientContext(_server);
            var cut = Open(context, docType, document.Barcode!);

            await Do(cut, () => cut.Find(".mud-menu button").Click());
            cut.WaitForAssertion(() => Assert.Contains(cut.FindAll(".mud-menu-item"), i => i.TextContent.Contains(action)), Wait);
            await Do(cut, () => cut.FindAll(".mud-menu-item").First(i => i.TextContent.Contains(action)).Click());
            // Only cancelling asks for confirmation.
            if (action == "Cancelar")
            {
                await Confirm(cut, "Sim");
            }

            // Every closing action returns to the document list of that type.
            cut.WaitForAssertion(() => Assert.EndsWith($"/scan-terminal/Documents/{docType}", context.Get<NavigationManager>().Uri), Wait);
            Assert.Equal(status, (await ReadAsync(document.Id!.Value))!.DocumentStatus!.Code);
            // Document print jobs contain a "document" field and end with the document code.
            Assert.Equal(printed, PrintJobs().Any(j => j.Contains("\tdocument\t") && j.EndsWith($"of={document.Code}")));
        }

        [Fact]
        public async Task the_quality_control_checklist_of_a_line_turns_its_indicator_green_when_approved()
        {
            await using var context = new ClientContext(_server);
            // Seed GTA000001 starts with an unapproved checklist, so its indicator is red.
            var cut = Open(context, "GT", "GTA000001");
            Assert.Contains(Colors.Red.Darken1, cut.Find("button[aria-label='Controlo de qualidade']").GetAttribute("style"));

            await Do(cut, () => cut.Find("button[aria-label='Controlo de qualidade']").Click());
            cut.WaitForAssertion(() => Assert.Contains("Parâmetro 5", cut.Markup), Wait);
            // Turns on the first switch in the checklist.
            await Do(cut, () => cut.FindComponent<MudSwitch<bool>>().Find("input").Change(true));
            // Cancel must discard the toggle, so the indicator stays red.
            await Confirm(cut, "Cancelar");
            cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".mud-dialog")), Wait);
            Assert.Contains(Colors.Red.Darken1, cut.Find("button[aria-label='Controlo de qualidade']").GetAttribute("style"));

            await Do(cut, () => cut.Find("button[aria-label='Controlo de qualidade']").Click());
            cut.WaitForAssertion(() => Assert.Contains("Parâmetro 5", cut.Markup), Wait);
            await Do(cut, () => cut.FindComponent<MudSwitch<bool>>().Find("input").Change(true));
            await Confirm(cut);

            // After OK the checklist counts as approved and the indicator turns green.
            cut.WaitForAssertion(() => Assert.Contains(Colors.Green.Lighten1, cut.Find("button[aria-label='Controlo de qualidade']").GetAttribute("style")), Wait);
        }

        [Fact]
        public async Task a_new_egg_producer_code_is_validated_saved_to_the_supplier_and_offered_in_the_allocation_dialog()
        {
            await using var context = new ClientContext(_server);
            // Scanning the product code on seed RMC000001 opens the allocation dialog, where a
            // producer code is chosen.
            var cut = Open(context, "RM", "RMC000001");
            await ScanAsync(context, cut, "OUT-CRU-M");
            cut.WaitForElement("button[aria-label='Novo código de produtor']", Wait);
            await Do(cut, () => cut.Find("button[aria-label='Novo código de produtor']").Click());
            // The dialog states production system 2, which the code's leading digit must match.
            cut.WaitForAssertion(() => Assert.Contains("Sistema de produção: 2", cut.Markup), Wait);

            await Do(cut, () => cut.Find("input[placeholder='ex.: 1PT1234']").Input("1PT1009Z"));
            await Confirm(cut);
            // A code that starts with 1 is rejected for system 2.
            cut.WaitForAssertion(() => Assert.Contains("tem de começar por 2", cut.Markup), Wait);
            await Do(cut, () => cut.Find("input[placeholder='ex.: 1PT1234']").Input("2PT1009Z"));
            await Confirm(cut);

            cut.WaitForAssertion(() => Assert.DoesNotContain("Sistema de produção: 2", cut.Markup), Wait);
            // Once accepted, the dialog closes, the new code is selected, and it is stored on
            // SupplierF001.
            cut.WaitForAssertion(() => Assert.Equal("2PT1009Z", cut.FindComponent<MudSelect<string>>().Instance.GetState(x => x.Value)), Wait);
            var supplier = await _other.Get<ISupplierService>().FindByIdAsync(SupplierF001, SupplierUtil.EditIncludes);
            Assert.Contains(supplier!.EggProducerSites, s => s.Code == "2PT1009Z");
            Assert.Contains(cut.FindComponent<MudSelect<string>>().FindComponents<MudSelectItem<string>>(), i => i.Instance.GetState(x => x.Value) == "2PT1009Z");
        }

        /// <summary>
        /// Returns the fields given to its constructor, whatever the input; TryParseDataStr hands
        /// back a copy, so the page cannot change them between scans.
        /// </summary>
        private sealed class Gs1EncoderDouble(Dictionary<string, string> fields) : IGS1Encoder
        {
            public Task Init() => Task.CompletedTask;
            public Task SetValidationEnabled(int validation, bool enabled) => Task.CompletedTask;
            public Task SetDataStr(string dataStr) => Task.CompletedTask;
            public Task SetAiDataStr(string aiDataStr) => Task.CompletedTask;
            public Task<bool> TrySetDataStr(string dataStr) => Task.FromResult(true);
            public Task<bool> TrySetAiDataStr(string dataStr) => Task.FromResult(true);
            /// <summary>
            /// Human-readable lines take the form "(AI) value", for example "(10) L000101".
            /// </summary>
            public Task<string[]> GetHRI() => Task.FromResult(fields.Select(f => $"({f.Key}) {f.Value}").ToArray());
            public Task<Dictionary<string, string>> TryParseDataStr(string str) => Task.FromResult(new Dictionary<string, string>(fields));
        }
    }
}
