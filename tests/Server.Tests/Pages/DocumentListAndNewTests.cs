/*
 * Tests drive the document list and new-document pages inside MainLayout, through a ClientContext
 * on the shared ApiServerFixture, and check the outcome by reading it back through services from
 * the same context. All tests in the class share the fixture's data, so whatever one test adds
 * stays there for the others: new documents, a lease, PDA03's printer. RenderPage mounts one page
 * with one string parameter for a given terminal. Click and PickOrder wait for asynchronously
 * loaded markup before acting on it. Each test follows the same order: act in the UI, wait for the
 * markup or the URL, then query the server.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Server.Client.Components;
using Server.Client.Layout;
using Server.Client.Pages;
using Server.Tests.Harness;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Interfaces;

namespace Server.Tests.Pages
{
    /// <summary>The document list of a type, a new document from an order, printing its header; the pages inside the layout, against the API server stand-in.</summary>
    public class DocumentListAndNewTests : IClassFixture<ApiServerFixture>
    {
        /// <summary>
        /// Terminal ids: PDA01 renders most pages, PDA02 plays a second terminal or renders a
        /// receipt, and PDA03 gets its printer redirected to a temporary file.
        /// </summary>
        private static readonly Guid PDA01 = new("7e000000-0000-4000-8000-000000000001");
        private static readonly Guid PDA02 = new("7e000000-0000-4000-8000-000000000002");
        private static readonly Guid PDA03 = new("7e000000-0000-4000-8000-000000000003");
        /// <summary>
        /// Upper bound for every WaitForAssertion poll, because page updates arrive asynchronously
        /// from the server.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
        private readonly ApiServerFixture _server;

        public DocumentListAndNewTests(ApiServerFixture server) => _server = server;

        /// <summary>
        /// The page goes at sequence 0 and its single attribute at 1, then RenderApp hosts it for
        /// the terminal. The layout is returned, so queries cover the whole rendered app, dialogs
        /// included.
        /// </summary>
        private static IRenderedComponent<MainLayout> RenderPage<TPage>(ClientContext context, Guid terminalId, string parameter, string value)
            where TPage : IComponent
        {
            return context.RenderApp(terminalId, b => { b.OpenComponent<TPage>(0); b.AddAttribute(1, parameter, value); b.CloseComponent(); });
        }

        private static void Click(IRenderedComponent<MainLayout> cut, string selector, string text)
        {
            // This waits first so that async-loaded rows exist. It then queries again because the
            // markup may have re-rendered in between. Matching is by substring and takes the first
            // hit, so "EC ERP/1" would also match a row "EC ERP/10".
            cut.WaitForAssertion(() => Assert.Contains(cut.FindAll(selector), e => e.TextContent.Contains(text)), Wait);
            cut.FindAll(selector).First(e => e.TextContent.Contains(text)).Click();
        }

        private static void PickOrder(IRenderedComponent<MainLayout> cut, string orderCode)
        {
            // This opens the order search, clicks the row and confirms. The final wait makes sure
            // an input already holds the order code, so callers act only after the page has
            // applied the choice.
            cut.Find("button[aria-label='Procurar encomenda']").Click();
            Click(cut, "tr", orderCode);
            Click(cut, "button", "Selecionar");
            cut.WaitForAssertion(() => Assert.Contains(cut.FindAll("input"), i => i.GetAttribute("value") == orderCode), Wait);
        }

        [Fact]
        public async Task The_list_shows_open_and_todays_closed_documents_and_follows_another_terminals_lease_and_new_document()
        {
            await using var context = new ClientContext(_server);
            var cut = RenderPage<DocumentList>(context, PDA01, "DocType", "EX");
            cut.WaitForAssertion(() => Assert.Contains("EX B/1", cut.Markup), Wait);
            // Everything after the closed-today heading belongs to the closed section, and
            // everything before it is the open list; slicing on IndexOf relies on that layout.
            string closedToday = cut.Markup[cut.Markup.IndexOf("Fechados hoje")..];
            // EX A/2 is listed as closed today, but EX A/1 is not, so only documents closed today
            // appear.
            Assert.Contains("EX A/2", closedToday);
            Assert.DoesNotContain("EX A/1", closedToday);

            // A second context connects as PDA02 and takes the lease through the service directly.
            // The test never re-renders the first page, so the page has to pick up the change on
            // its own.
            await using var other = new ClientContext(_server);
            await other.ConnectAsync(PDA02);
            var exB1 = await other.Get<IDocumentService>().FindByBarcodeAsync("EXB000001");
            // A non-null result means the lease was granted, here for five minutes.
            Assert.NotNull(await other.Get<IDocumentLeaseStore>().AcquireAsync(exB1!.Id!.Value, PDA02, TimeSpan.FromMinutes(5)));
            cut.WaitForAssertion(() => Assert.Contains("PDA02", cut.FindAll(".mud-list-item").Single(e => e.TextContent.Contains("EX B/1")).TextContent), Wait);

            // A new EX document for the same customer is saved from the other terminal. Its
            // server-assigned code must then show up before the closed-today heading, meaning in
            // the open list.
            var id = await other.Get<IDocumentService>().SaveDocumentAsync(new Document { DocumentTypeId = DocumentType.EXId, CustomerId = exB1.CustomerId });
            var created = await other.Get<IDocumentService>().FindByIdAsync(id!.Value);
            cut.WaitForAssertion(() => Assert.Contains(created!.Code!, cut.Markup[..cut.Markup.IndexOf("Fechados hoje")]), Wait);
        }

        [Fact]
        public async Task A_new_shipment_from_a_customer_order_takes_its_customer_and_the_lines_not_yet_fulfilled_and_opens()
        {
            await using var context = new ClientContext(_server);
            var cut = RenderPage<DocumentNew>(context, PDA01, "DocTypeCode", "EX");
            cut.WaitForElement("button[aria-label='Procurar encomenda']", Wait);
            PickOrder(cut, "EC ERP/1");
            Assert.Contains(cut.FindAll("input"), i => i.GetAttribute("value") == "Supermercados Atlântico, SA");
            // Confirm saves the document and navigates to it. The last URL segment is its barcode,
            // which is then used for the lookup.
            Click(cut, "button", "Confirmar");

            var navigation = context.Get<NavigationManager>();
            cut.WaitForAssertion(() => Assert.Matches("/scan-terminal/Documents/EX/EXA\\d{6}$", navigation.Uri), Wait);
            var saved = await context.Get<IDocumentService>().FindByBarcodeAsync(navigation.Uri.Split('/').Last());
            // The new shipment is open and copies the order's customer and customer reference.
            Assert.Equal(DocumentStatus.OpenId, saved!.DocumentStatusId);
            Assert.Equal(new Guid("c5000000-0000-4000-8000-000000000001"), saved.CustomerId);
            Assert.Equal("PO-ATL-88231", saved.CustomerDocumentReference);
            // Lines 1 and 2 of the order are delivered by EX A/1 and EX A/2: only line 3 is left to ship.
            var line = Assert.Single(saved.DocumentLines);
            // The single line is renumbered to 1, orders the remaining 1440 and starts with
            // nothing counted.
            Assert.Equal((1, 1440m, 0m), (line.LineNumber, line.OrderedQuantity, line.Quantity));
            Assert.Equal(new Guid("d0010000-0000-4000-8000-000000000003"), line.OriginDocumentLineId);
            Assert.Equal(new Guid("d0000000-0000-4000-8000-000000000001"), line.OriginDocumentId);
        }

        [Fact]
        public async Task A_new_receipt_from_a_requisition_needs_a_destination_and_then_takes_the_supplier_and_all_lines()
        {
            await using var context = new ClientContext(_server);
            var cut = RenderPage<DocumentNew>(context, PDA02, "DocTypeCode", "RM");
            cut.WaitForElement("button[aria-label='Procurar encomenda']", Wait);
            PickOrder(cut, "RF ERP/3");
            var documents = context.Get<IDocumentService>();
            var receiptFilter = new DocumentFilter { DocumentTypeId = DocumentType.RMId };
            // The count is taken before the first confirm, so the equality below proves that the
            // rejected confirm saved nothing.
            int receipts = await documents.GetCountAsync(receiptFilter);

            Click(cut, "button", "Confirmar");
            cut.WaitForAssertion(() => Assert.Contains("Local de destino não definido", cut.Markup), Wait);
            Assert.Equal(receipts, await documents.GetCountAsync(receiptFilter));

            var destination = cut.FindComponent<LocationSelect>().Instance;
            // This sets the destination by invoking the LocationSelect's ValueChanged directly,
            // using the location found by name across all parent groups. Single fails the test if
            // that name is absent or duplicated.
            await cut.InvokeAsync(() => destination.ValueChanged.InvokeAsync(destination.LocationsByParent!.Values.SelectMany(l => l).Single(l => l.Name == "Câmara Frigorífica 2")));
            Click(cut, "button", "Confirmar");
            var navigation = context.Get<NavigationManager>();
            cut.WaitForAssertion(() => Assert.Matches("/scan-terminal/Documents/RM/RMB\\d{6}$", navigation.Uri), Wait);
            var saved = await documents.FindByBarcodeAsync(navigation.Uri.Split('/').Last());
            // The receipt takes the requisition's supplier and reference, and the destination
            // chosen above.
            Assert.Equal((new Guid("5e000000-0000-4000-8000-000000000003"), "REQ-LIS-7"), (saved!.SupplierId, saved.SupplierDocumentReference));
            Assert.Equal(new Guid("10c00000-0000-4000-8000-000000000003"), saved.DestinationLocationId);
            // All requisition lines are copied, in line-number order.
            Assert.Equal(new[] { (1, 5000m), (2, 300m) }, saved.DocumentLines.OrderBy(l => l.LineNumber).Select(l => (l.LineNumber, l.OrderedQuantity)));
        }

        [Fact]
        public async Task Printing_the_header_writes_the_report_to_the_terminals_printer_then_locks_the_terminal_and_goes_home()
        {
            // A unique temporary file acts as the printer target; the finally block deletes it.
            string printer = Path.Combine(Path.GetTempPath(), $"document-printer-{Guid.NewGuid():N}.txt");
            try
            {
                await using (var setup = new ClientContext(_server))
                {
                    // This connects with no terminal id only to update PDA03's stored printer
                    // before the page for PDA03 is rendered.
                    await setup.ConnectAsync(null);
                    var stored = await setup.Get<ITerminalService>().FindByIdAsync(PDA03);
                    stored!.DocumentPrinter = printer;
                    await setup.Get<ITerminalService>().UpdateAsync(stored, "test printer");
                }

                await using var context = new ClientContext(_server);
                var cut = RenderPage<DocumentNew>(context, PDA03, "DocTypeCode", "GT");
                // The print button becomes enabled only once the page has loaded, so the click
                // below is not lost.
                cut.WaitForAssertion(() => Assert.False(cut.Find("button[aria-label='Imprimir cabeçalho']").HasAttribute("disabled")), Wait);
                var visited = new List<string>();
                // The handler is subscribed before the click so the navigation is captured.
                // Assert.Single then proves it happened exactly once.
                context.Get<NavigationManager>().LocationChanged += (_, e) => visited.Add(e.Location);
                cut.Find("button[aria-label='Imprimir cabeçalho']").Click();

                // The timeout is longer because printing, locking and navigating home happen one
                // after another.
                cut.WaitForAssertion(() => Assert.EndsWith("/scan-terminal/", Assert.Single(visited)), TimeSpan.FromSeconds(15));
                var terminal = await context.Get<ITerminalService>().FindByIdAsync(PDA03);
                Assert.True(terminal!.Locked);
                Assert.False(terminal.Active);
                // The report is read from the file path that was stored as the terminal's printer.
                string report = await File.ReadAllTextAsync(printer);
                Assert.Contains("Terminal: PDA03 Centro de Classificação", report);
                Assert.Contains("Origem: Centro de Embalagem - Linha 1", report);
                Assert.Contains("Obrigado e boa compra.", report);
            }
            finally
            {
                // File.Delete does not throw when the file is absent, which covers a test that
                // failed before printing.
                File.Delete(printer);
            }
        }
    }
}
