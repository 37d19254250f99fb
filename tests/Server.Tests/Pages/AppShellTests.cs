/*
 * Renders the app layout with bUnit against a live test API server and drives it as a user would.
 * It picks and remembers a terminal, and edits terminal settings while another terminal changes
 * them. It also checks the home cards with their counts and navigation, and turns scanned text
 * into navigation. Data arrives over the real connection after rendering, so most waits allow up
 * to ten seconds. Each test opens its own client context, while the server and its data are shared
 * across the class.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor.Extensions;
using Server.Client.Layout;
using Server.Client.Pages;
using Server.Client.Services;
using Server.Tests.Harness;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Interfaces;
using Shared.Util;

namespace Server.Tests.Pages
{
    /// <summary>Start and connect, terminal settings, home, scanner input; the layout as the app mounts it, against the API server stand-in.</summary>
    public class AppShellTests : IClassFixture<ApiServerFixture>
    {
        /// <summary>
        /// Seed terminal ids that the tests store as the current terminal.
        /// </summary>
        private static readonly Guid PDA01 = new("7e000000-0000-4000-8000-000000000001");
        private static readonly Guid PrintStation = new("7e000000-0000-4000-8000-000000000004");
        private readonly ApiServerFixture _server;

        public AppShellTests(ApiServerFixture server) => _server = server;

        /// <summary>
        /// With no stored id, or with the print station stored, the picker must appear; in both
        /// cases PDA02 is chosen and must then be saved to local storage.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task A_terminal_is_picked_when_none_or_no_handheld_is_stored_and_then_remembered(bool storedPrintStation)
        {
            await using var context = new ClientContext(_server);

            // The child content is plain text, so its appearance shows that the layout has moved
            // past terminal selection.
            var cut = context.RenderApp(storedPrintStation ? PrintStation : null, b => b.AddContent(0, "página"));
            cut.WaitForAssertion(() => Assert.Contains("PDA02", cut.Markup), TimeSpan.FromSeconds(10));
            await cut.InvokeAsync(() => cut.FindAll(".mud-list-item").First(e => e.TextContent.Contains("PDA02")).Click());
            await cut.InvokeAsync(() => cut.FindAll("button").First(b => b.TextContent.Trim() == "OK").Click());

            cut.WaitForAssertion(() => Assert.Equal("PDA02", cut.Instance.CurrentTerminal?.Code), TimeSpan.FromSeconds(10));
            cut.WaitForAssertion(() => Assert.Contains("página", cut.Markup));
            // Single means the terminal id is written exactly once, under the key terminalId.
            var stored = context.JSInterop.Invocations.Single(i => i.Identifier == "localStorage.setItem");
            Assert.Equal("terminalId", stored.Arguments[0]);
            Assert.Contains("7e000000-0000-4000-8000-000000000002", stored.Arguments[1]!.ToString());
        }

        [Fact]
        public async Task Terminal_settings_are_saved_and_the_current_terminal_reloaded()
        {
            await using var context = new ClientContext(_server);
            var cut = context.RenderApp(PDA01, b => b.AddContent(0, "página"));
            cut.WaitForElement("button[aria-label='Definições do terminal']", TimeSpan.FromSeconds(10));
            await cut.InvokeAsync(() => cut.Find("button[aria-label='Definições do terminal']").Click());
            cut.WaitForAssertion(() => Assert.Contains("Definições do terminal PDA01", cut.Markup), TimeSpan.FromSeconds(10));

            // Another terminal changes PDA01 meanwhile: the open dialog reloads it and says so.
            await using (var other = new ClientContext(_server))
            {
                // Connects as the print station, so the change comes from a different terminal
                // than the one showing the dialog.
                await other.ConnectAsync(PrintStation);
                var terminal = (await other.Get<ITerminalService>().FindByIdAsync(PDA01, TerminalUtil.EditIncludes))!;
                terminal.PackagingLabelReport = "Etiqueta Caixa 180";
                await other.Get<ITerminalService>().SaveAsync(terminal);
            }
            cut.WaitForAssertion(() => Assert.Contains("O terminal foi alterado por outro utilizador!", cut.Markup), TimeSpan.FromSeconds(10));
            // Index 2 is the select holding the packaging label report; its value shows that the
            // dialog reloaded the terminal with the other terminal's change.
            cut.WaitForAssertion(() => Assert.Equal("Etiqueta Caixa 180", cut.FindComponents<MudBlazor.MudSelect<string>>()[2].Instance.GetState(x => x.Value)));

            var palletReport = cut.FindComponents<MudBlazor.MudSelect<string>>()[0].Instance;
            // ValueChanged is invoked directly, as a user pick would, to change the pallet label
            // report in the first select.
            await cut.InvokeAsync(() => palletReport.ValueChanged.InvokeAsync("Etiqueta Palete Exportação"));
            await cut.InvokeAsync(() => cut.FindAll("button").First(b => b.TextContent.Trim() == "Gravar").Click());

            cut.WaitForAssertion(() => Assert.DoesNotContain("Definições do terminal PDA01", cut.Markup), TimeSpan.FromSeconds(10));
            var saved = await context.Get<ITerminalService>().FindByIdAsync(PDA01);
            // Both values persist: the local edit, and the other terminal's change that the reload
            // kept.
            Assert.Equal(("Etiqueta Palete Exportação", "Etiqueta Caixa 180"), (saved!.PalletLabelReport, saved.PackagingLabelReport));
            cut.WaitForAssertion(() => Assert.Equal("Etiqueta Palete Exportação", cut.Instance.CurrentTerminal!.PalletLabelReport));
        }

        [Fact]
        public async Task Home_shows_a_card_per_operation_with_its_count()
        {
            await using var context = new ClientContext(_server);
            var cut = context.RenderApp(PDA01, b => { b.OpenComponent<Home>(0); b.CloseComponent(); });
            cut.WaitForAssertion(() => Assert.Contains("Transferências abertas", cut.Markup), TimeSpan.FromSeconds(10));
            // The count covers open GT documents and is read only after the card shows; the
            // assertion below is retried until the chip matches it.
            var openGTs = await context.Get<IDocumentService>().GetCountAsync(new DocumentFilter { DocumentTypeId = DocumentType.GTId, DocumentStatusIds = [DocumentStatus.OpenId] });

            cut.WaitForAssertion(() =>
            {
                var card = cut.FindAll(".mud-paper").First(e => e.TextContent.Contains("Transferências abertas"));
                Assert.Contains(openGTs.ToString(), card.QuerySelector(".mud-chip")!.TextContent);
            });
            // Clicking the Produção card navigates to the production runs list.
            await cut.InvokeAsync(() => cut.FindAll(".mud-paper").First(e => e.TextContent.Contains("Produção")).Click());
            Assert.EndsWith("/scan-terminal/ProductionRuns", context.Get<NavigationManager>().Uri);
        }

        [Fact]
        public async Task Scanned_text_reaches_the_page_from_the_key_listener_and_from_manual_entry()
        {
            await using var context = new ClientContext(_server);
            var cut = context.RenderApp(PDA01, b => { b.OpenComponent<DocumentList>(0); b.AddAttribute(1, "DocType", "GT"); b.CloseComponent(); });
            cut.WaitForAssertion(() => Assert.Contains("GT A/1", cut.Markup), TimeSpan.FromSeconds(10));
            var navigation = context.Get<NavigationManager>();

            // Calls the page's text handler directly, the way the key listener delivers text, with
            // no dialog involved.
            await cut.InvokeAsync(() => cut.Instance.OnTextInput("GTA000001"));
            cut.WaitForAssertion(() => Assert.EndsWith("/scan-terminal/Documents/GT/GTA000001", navigation.Uri), TimeSpan.FromSeconds(10));

            // The manual path: the read-code button opens an input inside a paper panel, and Enter
            // submits it.
            await cut.InvokeAsync(() => cut.Find("button[aria-label='Ler código']").Click());
            cut.WaitForElement(".mud-paper input", TimeSpan.FromSeconds(10));
            await cut.InvokeAsync(() => cut.Find(".mud-paper input").Input("GTA000002"));
            await cut.InvokeAsync(() => cut.Find(".mud-paper input").KeyDown(new KeyboardEventArgs { Key = "Enter", Code = "Enter" }));
            cut.WaitForAssertion(() => Assert.EndsWith("/scan-terminal/Documents/GT/GTA000002", navigation.Uri), TimeSpan.FromSeconds(10));
        }
    }
}
