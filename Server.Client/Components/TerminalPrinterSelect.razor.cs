/*
 * Builds the option list of a printer picker grouped by terminal. For each terminal in
 * PrintersByTerminal it emits a group with a header naming the terminal and its connection state.
 * The header is followed by one selectable item per printer, whose value is the TerminalPrinter
 * entity and whose text is the printer's description. Value and ValueChanged form Blazor's two-way
 * binding pair, and StickyGroups is passed to both the group and its header.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudExtensions;
using Shared.Common.Entities;

namespace Server.Client.Components
{
    public partial class TerminalPrinterSelect : ComponentBase
    {
        #region Properties

        [Parameter] public Shared.Common.Entities.TerminalPrinter? Value { get; set; }
        [Parameter] public EventCallback<Shared.Common.Entities.TerminalPrinter?> ValueChanged { get; set; }
        [Parameter] public Dictionary<Shared.Common.Models.TerminalModel, List<Shared.Common.Entities.TerminalPrinter>>? PrintersByTerminal { get; set; }
        [Parameter] public bool Modal { get; set; }
        [Parameter] public bool Dense { get; set; }
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public bool StickyGroups { get; set; } = false;

        #endregion

        #region Fields

        private MudExtensions.MudSelectExtended<Shared.Common.Entities.TerminalPrinter>? _select;

        #endregion

        private void RenderPrinterGroups(RenderTreeBuilder builder)
        {
            // With no dictionary, no groups are rendered.
            if (PrintersByTerminal is null)
                return;

            foreach (var (terminal, printers) in PrintersByTerminal)
            {
                // Each pass gets its own terminal and printers variables, so every fragment
                // captured here renders its own group even though it runs later, when the group
                // renders.
                RenderFragment groupContent = group =>
                {
                    // Reads the connection flag when the header renders; for example, a connected
                    // terminal described "T1" shows "T1 (ligado)".
                    RenderFragment headerContent = header => header.AddContent(17, $"{terminal.Description} ({(terminal.IsConnected ? "ligado" : "desligado")})");

                    group.OpenComponent<MudListSubheaderExtended<Terminal>>(14);
                    group.AddComponentParameter(15, "Sticky", StickyGroups);
                    group.AddAttribute(16, "ChildContent", headerContent);
                    group.CloseComponent();

                    foreach (var printer in printers)
                    {
                        // A printer entry whose Printer is null gives null content, which renders
                        // as empty text.
                        RenderFragment itemContent = item => item.AddContent(24, printer.Printer?.Description);

                        group.OpenComponent<MudSelectItemExtended<TerminalPrinter>>(21);
                        group.AddComponentParameter(22, "Value", printer);
                        group.AddAttribute(23, "ChildContent", itemContent);
                        group.CloseComponent();
                    }
                };

                builder.OpenComponent<MudSelectItemGroupExtended<Terminal>>(10);
                builder.AddComponentParameter(11, "Sticky", StickyGroups);
                builder.AddAttribute(13, "ChildContent", groupContent);
                builder.CloseComponent();
            }
        }
    }
}
