/*
 * Tests exercise the offline shipment list, the new-shipment page, the edit page and Home, all
 * inside MainLayout for one fixed terminal, through a ClientContext on the shared
 * ApiServerFixture. Scans are simulated by calling the page instance's OnTextInput. Dialogs are
 * driven through Click and Field. Results are read back with ReadBackAsync, which loads lines and
 * allocations. Printing is checked through lines appended to the fixture's PrintLog file, which is
 * shared across tests, so log assertions filter by kind, shipment code and label value. Each test
 * works on its own shipment barcode, or on one it creates, because changes persist in the fixture.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Server.Client.Layout;
using Server.Client.Pages;
using Server.Tests.Harness;
using Shared.Common.Entities;
using Shared.Common.Enums;
using Shared.Interfaces;
using Shared.Util;

namespace Server.Tests.Pages
{
    /// <summary>Offline shipment list, new offline shipment, editing one; pages in the layout against the API server stand-in.</summary>
    public class OfflineShipmentTests : IClassFixture<ApiServerFixture>
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
        private readonly ApiServerFixture _server;

        public OfflineShipmentTests(ApiServerFixture server) => _server = server;

        private static IRenderedComponent<MainLayout> RenderPage<TPage>(ClientContext context, string? barcode = null) where TPage : IComponent
        {
            // Every page in this class renders as the same terminal.
            return context.RenderApp(new Guid("7e000000-0000-4000-8000-000000000001"), Page<TPage>(barcode));
        }

        /// <summary>
        /// The Barcode attribute is added only when it is given, so the list and new pages render
        /// without it. The same fragment is also used to swap the layout's body to an edit page.
        /// </summary>
        private static RenderFragment Page<TPage>(string? barcode) where TPage : IComponent => b =>
        {
            b.OpenComponent<TPage>(0);
            if (barcode is not null)
            {
                b.AddAttribute(1, "Barcode", barcode);
            }

            b.CloseComponent();
        };

        /// <summary>Waits for the last element matching the selector whose text is (a button) or contains (other elements) the text, and clicks it.</summary>
        private static void Click(IRenderedComponent<MainLayout> cut, string text, string selector = "button")
        {
            // Buttons match on exact trimmed text, so "Gravar" does not also match "Gravar e
            // fechar"; other elements match by substring.
            bool Matches(IElement e) => selector == "button" ? e.TextContent.Trim() == text : e.TextContent.Contains(text);
            cut.WaitForAssertion(() => Assert.Contains(cut.FindAll(selector), Matches), Wait);
            // The click runs on the renderer's dispatcher and Wait blocks until it has been
            // dispatched. Taking the last match picks the element later in the markup when several
            // share the text.
            cut.InvokeAsync(() => cut.FindAll(selector).Last(Matches).Click()).Wait();
        }

        private static IElement Field(IRenderedComponent<MainLayout> cut, string label)
        {
            // This looks only inside dialogs and matches the label text exactly. Single fails if
            // no control, or more than one, carries that label.
            return cut.FindAll(".mud-dialog .mud-input-control").Single(e => e.QuerySelector("label")?.TextContent == label).QuerySelector("input")!;
        }

        private static async Task<OfflineShipment> ReadBackAsync(ClientContext context, string barcode)
        {
            // Includes loads lines and allocations. A missing shipment surfaces as a null
            // dereference in the caller.
            return (await context.Get<IOfflineShipmentService>().FindByBarcodeAsync(barcode, OfflineShipmentUtil.Includes))!;
        }

        [Fact]
        public async Task Open_and_earlier_shipments_are_listed_newest_first_and_one_opens_by_scanning()
        {
            await using var context = new ClientContext(_server);
            var cut = RenderPage<OfflineShipmentList>(context);
            // Waiting for the last expected card ensures the whole list has rendered before the
            // order is read.
            cut.WaitForAssertion(() => Assert.Contains("OE B/2", cut.Markup), Wait);

            var codes = cut.FindAll(".mud-card .mud-typography-subtitle1").Select(e => e.TextContent).ToList();
            Assert.Equal(["OE A/2", "OE A/1", "OE B/1", "OE B/2"], codes);

            var navigation = context.Get<NavigationManager>();
            // A scan of a known barcode navigates straight to that shipment.
            await cut.InvokeAsync(() => cut.Instance.OnTextInput("OEC000001"));
            cut.WaitForAssertion(() => Assert.EndsWith("/scan-terminal/offline-shipments/OEC000001", navigation.Uri), Wait);

            // The read-code button opens a manual input. Typing a barcode and pressing Enter
            // navigates, and the input then disappears.
            await cut.InvokeAsync(() => cut.Find("button[aria-label='Ler código']").Click());
            cut.WaitForElement(".mud-paper input", Wait);
            await cut.InvokeAsync(() => cut.Find(".mud-paper input").Input("OEB000002"));
            await cut.InvokeAsync(() => cut.Find(".mud-paper input").KeyDown(new KeyboardEventArgs { Key = "Enter", Code = "Enter" }));
            cut.WaitForAssertion(() => Assert.EndsWith("/scan-terminal/offline-shipments/OEB000002", navigation.Uri), Wait);
            Assert.Empty(cut.FindAll(".mud-paper input"));

            // An unknown barcode shows a not-found message and leaves the current URL unchanged.
            await cut.InvokeAsync(() => cut.Instance.OnTextInput("OEZ999999"));
            cut.WaitForAssertion(() => Assert.Contains("Documento não encontrado", cut.Markup), Wait);
            Assert.EndsWith("/offline-shipments/OEB000002", navigation.Uri);
        }

        [Fact]
        public async Task A_new_shipment_takes_the_order_s_customer_and_only_its_unfulfilled_lines()
        {
            await using var context = new ClientContext(_server);
            var cut = RenderPage<OfflineShipmentNew>(context);
            cut.WaitForElement("button[aria-label='Procurar encomenda']", Wait);
            // Confirm stays disabled until an order has been chosen.
            Assert.True(cut.FindAll("button").Single(b => b.TextContent.Trim() == "Confirmar").HasAttribute("disabled"));

            cut.Find("button[aria-label='Procurar encomenda']").Click();
            Click(cut, "EC ERP/1", ".mud-dialog tbody tr");
            Click(cut, "Selecionar");
            cut.WaitForAssertion(() => Assert.Contains("Supermercados Atlântico, SA", cut.FindAll("input").Select(i => i.GetAttribute("value"))), Wait);
            Click(cut, "Confirmar");

            var navigation = context.Get<NavigationManager>();
            cut.WaitForAssertion(() => Assert.Matches("/scan-terminal/offline-shipments/OEA\\d{6}$", navigation.Uri), Wait);
            var saved = await ReadBackAsync(context, navigation.Uri.Split('/').Last());
            // A new shipment starts in Detachment status.
            Assert.Equal(OfflineShipmentStatusCode.Detachment, saved.OfflineShipmentStatusCode);
            Assert.Equal(new Guid("c5000000-0000-4000-8000-000000000001"), saved.CustomerId);
            Assert.Equal("PO-ATL-88231", saved.CustomerDocumentReference);
            // EC ERP/1's first two lines are fully shipped by EX A/1 and EX A/2: only the third is left to ship.
            var line = Assert.Single(saved.OfflineShipmentLines);
            Assert.Equal((new Guid("d0010000-0000-4000-8000-000000000003"), 1440m, 0m), (line.OriginDocumentLineId!.Value, line.OrderedQuantity, line.Quantity));
        }

        [Fact]
        public async Task Scanned_allocations_are_packed_into_a_new_sscc_per_pallet_number_saved_and_their_labels_printed()
        {
            await using var context = new ClientContext(_server);
            var cut = RenderPage<OfflineShipmentEdit>(context, "OEA000002");
            cut.WaitForAssertion(() => Assert.Contains("Ovos Classe M - Embalagem 12", cut.Markup), Wait);

            // The pallet holds 3600 units of the line's product at the origin: the allocation is capped at the 1440 ordered.
            await cut.InvokeAsync(() => cut.Instance.OnTextInput("056012340000000030"));
            cut.WaitForAssertion(() => Assert.Contains("Palete", cut.Markup), Wait);
            // Scanning the pallet opens a dialog that asks for a pallet number. This allocation
            // goes on pallet 1.
            Field(cut, "Palete").Change("1");
            Click(cut, "OK");
            // The test waits for the dialog to close before the next scan, so the next dialog's
            // fields are not confused with this one's.
            cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".mud-dialog")), Wait);
            // The product's code adds one more unit, put on pallet 2.
            await cut.InvokeAsync(() => cut.Instance.OnTextInput("5601234000122"));
            cut.WaitForAssertion(() => Assert.Contains("Palete", cut.Markup), Wait);
            // The product scan asks for a lot and a pallet. Pallet 2 gives a second pallet number,
            // so packing should create two SSCCs.
            Field(cut, "Lote").Change("L000102");
            Field(cut, "Palete").Change("2");
            Click(cut, "OK");
            cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".mud-dialog")), Wait);
            cut.Find("button[aria-label='Acondicionar']").Click();

            // The second label prints after the page's last render: the log is polled.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(_server.PrintLog) && File.ReadAllLines(_server.PrintLog).Count(l => l.Contains("offline-pallet-labels")) == 2, Wait));
            var allocations = (await ReadBackAsync(context, "OEA000002")).OfflineShipmentLines.Single(l => l.ProductId == new Guid("9d000000-0000-4000-8000-000000000001")).OfflineShipmentLineAllocations;
            // The allocations hold 1440 from the pallet scan and 1 from the product scan, in that
            // order.
            Assert.Equal([1440m, 1m], allocations.Select(a => a.Quantity));
            Assert.Equal(2, allocations.Select(a => a.HandlingUnitIdentifier).Distinct().Count());
            foreach (var packed in allocations)
            {
                // Each identifier has 18 digits with a fixed eight-digit start. Gs1Util checks the
                // GS1 check digit, and each SSCC has its own label line in the log.
                Assert.Matches("^05601234\\d{10}$", packed.HandlingUnitIdentifier);
                Assert.True(Gs1Util.HasValidCheckDigit(packed.HandlingUnitIdentifier));
                Assert.Contains(File.ReadAllLines(_server.PrintLog), l => l.Contains("offline-pallet-labels") && l.EndsWith($"labels={packed.HandlingUnitIdentifier}"));
            }

            // The print button prints the last (highest) SSCC again.
            var last = allocations.Max(a => a.HandlingUnitIdentifier);
            cut.Find("button[aria-label='Imprimir etiqueta']").Click();
            // Exactly two lines for OE A/2 end with the highest SSCC: one printed by packing and
            // one by the reprint.
            cut.WaitForAssertion(() => Assert.Equal(2, File.ReadAllLines(_server.PrintLog).Count(l => l.Contains("of=OE A/2") && l.EndsWith($"labels={last}"))), Wait);
        }

        [Fact]
        public async Task A_lot_tracked_allocation_is_saved_only_once_a_scanned_lot_and_its_quantity_complete_it()
        {
            await using var context = new ClientContext(_server);
            var cut = RenderPage<OfflineShipmentEdit>(context, "OEA000003");
            cut.WaitForAssertion(() => Assert.Contains("L000102", cut.Markup), Wait);

            // The product scan is accepted with no lot. Saving then fails with a lot-not-defined
            // message, and the stored line still has only its seeded single allocation.
            await cut.InvokeAsync(() => cut.Instance.OnTextInput("5601234000122"));
            Click(cut, "OK");
            Click(cut, "Gravar");
            cut.WaitForAssertion(() => Assert.Contains("Lote não definido", cut.Markup), Wait);
            Assert.Single((await ReadBackAsync(context, "OEA000003")).OfflineShipmentLines.Single().OfflineShipmentLineAllocations);

            // A code that names no product is the lot of the selected line's last allocation; its quantity is asked.
            await cut.InvokeAsync(() => cut.Instance.OnTextInput("LOTE-T1"));
            cut.WaitForAssertion(() => Assert.Contains("Quantidade", cut.Find(".mud-dialog").TextContent), Wait);
            // 5 goes into the quantity dialog. After saving, the second allocation holds LOTE-T1
            // with 5 and the line quantity reads 365.
            cut.Find(".mud-dialog input").Change("5");
            Click(cut, "OK");
            Click(cut, "Gravar");

            cut.WaitForAssertion(() => Assert.Contains("Documento Atualizado!", cut.Markup), Wait);
            var line = (await ReadBackAsync(context, "OEA000003")).OfflineShipmentLines.Single();
            Assert.Equal(365m, line.Quantity);
            Assert.Equal(("LOTE-T1", 5m), (line.OfflineShipmentLineAllocations[1].LotCode, line.OfflineShipmentLineAllocations[1].Quantity));
        }

        [Fact]
        public async Task Closing_a_short_shipment_asks_first_then_closes_it_and_prints_it()
        {
            await using var context = new ClientContext(_server);
            var cut = RenderPage<OfflineShipmentEdit>(context, "OEC000001");
            cut.WaitForAssertion(() => Assert.Contains("L000103", cut.Markup), Wait);
            // This clicks the last button whose inline style contains that colour. The assertions
            // after closing expect the line to have no allocations left.
            await cut.InvokeAsync(() => cut.FindAll("button").Last(b => b.GetAttribute("style")?.Contains("#a50d0d") == true).Click());

            Click(cut, "Gravar e fechar");
            // Answering "Não" cancels the close. The status check after the second "Gravar e
            // fechar", before "Sim", proves the refusal left it in GoodsReceipt.
            Click(cut, "Não");
            Click(cut, "Gravar e fechar");
            Assert.Equal(OfflineShipmentStatusCode.GoodsReceipt, (await ReadBackAsync(context, "OEC000001")).OfflineShipmentStatusCode);
            Click(cut, "Sim");

            var navigation = context.Get<NavigationManager>();
            cut.WaitForAssertion(() => Assert.EndsWith("/scan-terminal/offline-shipments", navigation.Uri), Wait);
            var closed = await ReadBackAsync(context, "OEC000001");
            Assert.Equal(OfflineShipmentStatusCode.CL, closed.OfflineShipmentStatusCode);
            Assert.Empty(closed.OfflineShipmentLines.Single().OfflineShipmentLineAllocations);
            // The closed shipment is printed; its log line carries the tab-delimited
            // offline-shipment kind and the shipment code.
            Assert.Contains(File.ReadAllLines(_server.PrintLog), l => l.Contains("\toffline-shipment\t") && l.Contains("of=OE C/1"));
        }

        [Fact]
        public async Task A_product_added_from_the_search_is_an_extra_line_saved_with_the_shipment_and_cancel_cancels()
        {
            await using var context = new ClientContext(_server);
            // Home renders first. The shipment is created through the service, and then the
            // layout's body is swapped to its edit page while the layout instance is kept.
            var cut = RenderPage<Home>(context);
            cut.WaitForAssertion(() => Assert.Contains("Expedições offline", cut.Markup), Wait);
            var service = context.Get<IOfflineShipmentService>();
            // The test creates its own shipment with one ordered line of 12, so adding and
            // cancelling do not touch seeded shipments.
            var id = await service.SaveAsync(new OfflineShipment
            {
                OfflineShipmentStatusCode = OfflineShipmentStatusCode.Detachment,
                CustomerId = new Guid("c5000000-0000-4000-8000-000000000003"),
                OriginLocationId = new Guid("10c00000-0000-4000-8000-000000000004"),
                OfflineShipmentLines = [new OfflineShipmentLine { ProductId = new Guid("9d000000-0000-4000-8000-000000000001"), OrderedQuantity = 12, UOMId = new Guid("0a000000-0000-4000-8000-000000000001") }],
            });
            var barcode = (await service.FindByIdAsync(id, null))!.Barcode!;

            cut.Render(p => p.Add(x => x.Body, Page<OfflineShipmentEdit>(barcode)));
            cut.WaitForElement("button[aria-label='Adicionar produto']", Wait).Click();
            // This picks the product in the search, confirms adding it as an extra line with
            // "Sim", and accepts the quantity dialog with "OK".
            Click(cut, "OVL6", ".mud-dialog tbody tr");
            Click(cut, "Selecionar");
            Click(cut, "Sim");
            Click(cut, "OK");
            cut.WaitForAssertion(() => Assert.Contains("Ovos Classe L - Embalagem 6", cut.Markup), Wait);
            Click(cut, "Gravar");
            cut.WaitForAssertion(() => Assert.Contains("Documento Atualizado!", cut.Markup), Wait);
            var extra = Assert.Single((await ReadBackAsync(context, barcode)).OfflineShipmentLines, l => l.ProductId == new Guid("9d000000-0000-4000-8000-000000000002"));
            // The extra line has nothing ordered, quantity 1 and one allocation.
            Assert.Equal((0m, 1m, 1), (extra.OrderedQuantity, extra.Quantity, extra.OfflineShipmentLineAllocations.Count));

            Click(cut, "Cancelar documento");
            Click(cut, "Sim");
            cut.WaitForAssertion(() => Assert.EndsWith("/scan-terminal/offline-shipments", context.Get<NavigationManager>().Uri), Wait);
            var cancelled = await ReadBackAsync(context, barcode);
            // Cancelling sets status CA but keeps both lines.
            Assert.Equal(OfflineShipmentStatusCode.CA, cancelled.OfflineShipmentStatusCode);
            Assert.Equal(2, cancelled.OfflineShipmentLines.Count);
        }
    }
}
