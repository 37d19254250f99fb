/*
 * Tests the scan terminal's production-run, transport and document-integration pages with bUnit.
 * Each page is rendered inside MainLayout against the shared ApiServerFixture, and barcodes are
 * fed through the layout's text-input handler. The tests check the rendered markup and also read
 * stock and documents back through the service interfaces. RenderPage builds a page under terminal
 * PDA03 and waits until the layout reports that terminal, so no scan is sent before the terminal
 * is known. Each test creates and disposes its own ClientContext, while the server fixture is
 * shared by the whole class.
 */
using System.Text;
using System.Text.Json;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Server.Client.Layout;
using Server.Client.Pages;
using Server.Tests.Harness;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Interfaces;

namespace Server.Tests.Pages
{
    /// <summary>Production runs, replenishing and returning handling units, transport; the pages in the layout against the API server stand-in.</summary>
    public class ProductionTransportTests : IClassFixture<ApiServerFixture>
    {
        /// <summary>
        /// Terminal id passed to RenderApp; RenderPage waits until the layout's CurrentTerminal has
        /// the code "PDA03".
        /// </summary>
        private static readonly Guid PDA03 = new("7e000000-0000-4000-8000-000000000003");
        private static readonly Guid Run101 = new("9a000000-0000-4000-8000-000000000001");
        private static readonly Guid Reception = new("10c00000-0000-4000-8000-000000000006");
        private static readonly Guid PackingCentre1 = new("10c00000-0000-4000-8000-000000000008");
        /// <summary>
        /// Timeout used by every WaitForAssertion in the class.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
        private readonly ApiServerFixture _server;

        public ProductionTransportTests(ApiServerFixture server) => _server = server;

        /// <summary>
        /// Opens the page as the layout's child component at sequence 0, so any parameter callback
        /// must use sequence 1 onwards, as the tests do for "Id".
        /// </summary>
        private static IRenderedComponent<MainLayout> RenderPage<TPage>(ClientContext context, Action<RenderTreeBuilder>? parameters = null)
            where TPage : IComponent
        {
            var cut = context.RenderApp(PDA03, b =>
            {
                b.OpenComponent<TPage>(0);
                parameters?.Invoke(b);
                b.CloseComponent();
            });
            // Scans sent before the terminal loads could reach the page without a terminal, so
            // rendering returns only after this assertion passes.
            cut.WaitForAssertion(() => Assert.Equal("PDA03", cut.Instance.CurrentTerminal?.Code), Wait);
            return cut;
        }

        /// <summary>
        /// Finds the handling unit by its SSCC label, then sums the quantities of its stock levels
        /// at a single location. The null-forgiving operator makes an unknown label throw rather
        /// than report zero.
        /// </summary>
        private static async Task<decimal> StockAsync(ClientContext context, string sscc, Guid locationId)
        {
            var handlingUnit = await context.Get<IHandlingUnitService>().FindByLabelCodeAsync(sscc);
            var levels = await context.Get<IInventoryService>().GetStockLevelsAsync(new InventoryFilter { HandlingUnitId = handlingUnit!.Id, LocationIds = [locationId] }, true, true);
            return levels.Sum(l => l.Quantity);
        }

        /// <summary>
        /// Polls up to 100 times with a 100 ms pause, about ten seconds in all. It then evaluates
        /// the condition once more, so a timeout fails through Assert.True.
        /// </summary>
        private static async Task EventuallyAsync(Func<Task<bool>> condition)
        {
            for (int i = 0; i < 100 && !await condition(); i++)
            {
                await Task.Delay(100);
            }

            Assert.True(await condition());
        }

        /// <summary>
        /// Runs OnTextInput on the renderer's dispatcher, the same path a scanner read takes
        /// through the layout.
        /// </summary>
        private static Task ScanAsync(IRenderedComponent<MainLayout> cut, string text) => cut.InvokeAsync(() => cut.Instance.OnTextInput(text));

        [Fact]
        public async Task The_production_runs_list_shows_a_card_per_unfinished_run_leading_to_its_page()
        {
            await using var context = new ClientContext(_server);
            var cut = RenderPage<ProductionRuns>(context);
            cut.WaitForAssertion(() => Assert.Contains("#102", cut.Markup), Wait);

            var runs = await context.Get<IProductionRunService>().GetUnfinishedAsync();
            // Both sides are sorted, so the order of the cards does not matter; the page must show
            // exactly one link per unfinished run.
            var links = cut.FindAll("a[href^='/scan-terminal/ProductionRuns/']").Select(a => a.GetAttribute("href")).ToList();
            Assert.Equal(runs.Select(r => $"/scan-terminal/ProductionRuns/{r.Id}").OrderBy(x => x), links.OrderBy(x => x));
            Assert.Contains("Classificadora Moba (linha 1)", cut.Markup);
            Assert.Contains("Centro de Embalagem - Linha 1", cut.Markup);
        }

        [Fact]
        public async Task Scanning_a_handling_unit_feeds_the_run_and_scanning_it_again_returns_the_quantity_confirmed()
        {
            await using var context = new ClientContext(_server);
            var cut = RenderPage<ProductionRunPage>(context, b => b.AddAttribute(1, "Id", Run101));
            cut.WaitForAssertion(() => Assert.Contains("L000106", cut.Markup), Wait);

            // The first scan moves the whole unit to the packing centre: 10800 there, shown
            // against the run's 3600.
            await ScanAsync(cut, "056012340000000085");
            cut.WaitForAssertion(() => Assert.Contains("10800/3600", cut.Markup), Wait);
            Assert.Equal(10800, await StockAsync(context, "056012340000000085", PackingCentre1));

            // Head of its queue with its supply pending: the dialog asks how much; cancelling moves nothing.
            await ScanAsync(cut, "056012340000000085");
            cut.WaitForAssertion(() => Assert.Contains("Devolução", cut.Markup), Wait);
            Assert.Contains("Receção de Ovos", cut.Markup);
            cut.FindAll("button").First(b => b.TextContent.Trim() == "Cancelar").Click();
            cut.WaitForAssertion(() => Assert.DoesNotContain("Devolução", cut.Markup), Wait);
            Assert.Equal(10800, await StockAsync(context, "056012340000000085", PackingCentre1));

            // Confirming with 4000 moves only that amount back: 10800 − 4000 = 6800 stays at the
            // packing centre and 4000 reaches reception.
            await ScanAsync(cut, "056012340000000085");
            cut.WaitForAssertion(() => Assert.Contains("Devolução", cut.Markup), Wait);
            cut.Find(".mud-dialog input").Change("4000");
            cut.FindAll("button").First(b => b.TextContent.Trim() == "OK").Click();
            cut.WaitForAssertion(() => Assert.Contains("6800/3600", cut.Markup), Wait);
            Assert.Equal(6800, await StockAsync(context, "056012340000000085", PackingCentre1));
            Assert.Equal(4000, await StockAsync(context, "056012340000000085", Reception));
        }

        [Fact]
        public async Task A_run_that_is_not_found_goes_back_to_the_list_and_a_scan_then_feeds_nothing()
        {
            await using var context = new ClientContext(_server);
            // A fresh Guid cannot match any run, so the page reports it missing and navigates to
            // the list.
            var cut = RenderPage<ProductionRunPage>(context, b => b.AddAttribute(1, "Id", Guid.NewGuid()));
            cut.WaitForAssertion(() => Assert.Contains("Produção não encontrada", cut.Markup), Wait);
            Assert.EndsWith("/scan-terminal/ProductionRuns", context.Get<NavigationManager>().Uri);

            var errors = new List<object>();
            // Exceptions thrown on the renderer's synchronisation context would otherwise go
            // unseen; the scan on the missing run must raise none.
            context.Renderer.UnhandledSynchronizationException += (_, e) => errors.Add(e.ExceptionObject);
            await ScanAsync(cut, "056012340000000085");
            // Nothing visible changes after this scan, so the test waits a fixed time instead of
            // waiting for markup.
            await Task.Delay(500);
            Assert.Empty(errors);
            Assert.DoesNotContain("Movimento de entrada", cut.Markup);
        }

        [Fact]
        public async Task The_head_of_a_queue_in_use_stays_and_a_later_handling_unit_goes_back_whole_without_asking()
        {
            await using var context = new ClientContext(_server);
            var cut = RenderPage<ProductionRunPage>(context, b => b.AddAttribute(1, "Id", Run101));
            cut.WaitForAssertion(() => Assert.Contains("5400/7200", cut.Markup), Wait);

            // HU 10 is consumed first and its supply is active.
            await ScanAsync(cut, "056012340000000108");
            cut.WaitForAssertion(() => Assert.Contains("Não é possível devolver este abastecimento", cut.Markup), Wait);
            Assert.Equal(3600, await StockAsync(context, "056012340000000108", PackingCentre1));

            // This unit is not at the head of its queue, so it goes back whole without a dialog.
            // The count drops from 5400 to 3600, and those 1800 all reach reception, leaving 0 at
            // the packing centre.
            await ScanAsync(cut, "056012340000000139");
            cut.WaitForAssertion(() => Assert.Contains("3600/7200", cut.Markup), Wait);
            Assert.DoesNotContain("Devolução", cut.Markup);
            Assert.Equal(0, await StockAsync(context, "056012340000000139", PackingCentre1));
            Assert.Equal(1800, await StockAsync(context, "056012340000000139", Reception));
        }

        [Fact]
        public async Task Scanning_a_document_in_transit_finishes_it_and_a_finished_one_is_left_as_it_is()
        {
            await using var context = new ClientContext(_server);
            var cut = RenderPage<Transport>(context);
            // The click sits inside WaitForAssertion so it is retried until the button has
            // rendered.
            cut.WaitForAssertion(() => cut.FindAll("button").First(b => b.TextContent.Contains("Concluir transporte")).Click(), Wait);
            cut.WaitForAssertion(() => Assert.Contains("Leia o código de barras do documento", cut.Markup), Wait);

            await ScanAsync(cut, "GTB000001");
            cut.WaitForAssertion(() => Assert.DoesNotContain("Leia o código de barras do documento", cut.Markup), Wait);
            // The DocumentStatus navigation is requested so its Code can be compared with
            // DocumentStatus.Finished.
            var document = await context.Get<IDocumentService>().FindByBarcodeAsync("GTB000001", [nameof(Document.DocumentStatus)]);
            Assert.Equal(DocumentStatus.Finished, document!.DocumentStatus!.Code);

            cut.FindAll("button").First(b => b.TextContent.Contains("Concluir transporte")).Click();
            cut.WaitForAssertion(() => Assert.Contains("Leia o código de barras do documento", cut.Markup), Wait);
            // Scanning a document that is already finished shows a notice and leaves the page
            // still asking for a barcode.
            await ScanAsync(cut, "GTA000003");
            cut.WaitForAssertion(() => Assert.Contains("Transporte já concluído", cut.Markup), Wait);
            Assert.Contains("Leia o código de barras do documento", cut.Markup);
        }

        [Fact]
        public async Task Documents_are_integrated_once_every_QR_part_is_read_and_only_once()
        {
            await using var context = new ClientContext(_server);
            var documents = new List<Document>
            {
                new() { Id = Guid.NewGuid(), DocumentTypeCode = "GT", Code = "GT Q/1", Barcode = "GTQ000001", Number = 1, Date = DateTime.Today },
                new() { Id = Guid.NewGuid(), DocumentTypeCode = "EX", Code = "EX Q/1", Barcode = "EXQ000001", Number = 1, Date = DateTime.Today },
            };
            // The payload is the documents serialised as JSON with web defaults, encoded as UTF-8
            // and then as Base64.
            string data = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(documents, new JsonSerializerOptions(JsonSerializerDefaults.Web))));
            // Ten parts or more: the part numbers and the total have two digits.
            var chunks = data.Chunk(data.Length / 10).ToList();
            // Each part reads "mpQR,index,total=data", with a 1-based index. Chunk gives ten
            // parts, or eleven when data.Length is not a multiple of ten, which the next assertion
            // allows.
            var parts = chunks.Select((chunk, i) => $"mpQR,{i + 1},{chunks.Count}={new string(chunk)}").ToList();
            Assert.InRange(parts.Count, 10, 11);
            var documentService = context.Get<IDocumentService>();

            var cut = RenderPage<Transport>(context);
            cut.WaitForAssertion(() => cut.FindAll("button").First(b => b.TextContent.Contains("Integrar documentos")).Click(), Wait);
            cut.WaitForAssertion(() => Assert.Contains("Leia todos os códigos QR", cut.Markup), Wait);

            // Every part except the first is scanned. Integration must wait for the full set, so
            // after a pause the EX document still does not exist.
            foreach (var part in parts.Skip(1))
            {
                await ScanAsync(cut, part);
            }
            await Task.Delay(500);
            Assert.Null(await documentService.FindByIdAsync(documents[1].Id!.Value));

            // The missing first part completes the set. The test polls until the EX document
            // appears, then checks that the GT document was integrated too.
            await ScanAsync(cut, parts[0]);
            await EventuallyAsync(async () => await documentService.FindByIdAsync(documents[1].Id!.Value) is not null);
            Assert.Equal("GT Q/1", (await documentService.FindByBarcodeAsync("GTQ000001"))!.Code);

            // Scanning the whole set again must report it as already integrated and must not
            // create a second GT document with the same barcode.
            foreach (var part in parts)
            {
                await ScanAsync(cut, part);
            }
            cut.WaitForAssertion(() => Assert.Contains("Documento já integrado", cut.Markup), Wait);
            // Filtering by the GT type keeps the count to that type's documents before checking
            // that only one has this barcode.
            var all = await documentService.GetAllAsync(filter: new DocumentFilter { DocumentTypeId = DocumentType.GTId });
            Assert.Single(all, d => d.Barcode == "GTQ000001");
        }
    }
}
