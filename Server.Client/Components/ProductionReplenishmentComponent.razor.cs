/*
 * Renders the body of a production replenishment card from its model. It writes a header with the
 * item name and a stock/quantity figure, whose colour class comes from GetStatusClass. Below that
 * it writes either an empty-state message or one row per moved line, each with its name and
 * quantity. RenderCardContent writes the elements straight into the RenderTreeBuilder and reads
 * the model parameter afresh on every call, so a new model shows on the next render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Server.Client.Components
{
    public partial class ProductionReplenishmentComponent : ComponentBase
    {
        #region Properties

        [Parameter, EditorRequired]
        public required Shared.Common.Models.ProductionReplenishmentModel ProductionReplenishmentModel { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object>? AdditionalAttributes { get; set; }

        [Inject] private IDialogService DialogService { get; set; } = default!;

        #endregion

        private void RenderCardContent(RenderTreeBuilder builder)
        {
            var model = ProductionReplenishmentModel;

            // Each sequence number names a fixed position in the output so Blazor's diff can match
            // frames across renders; the numbers inside the loop repeat on each pass because every
            // line occupies the same position.
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "item-header");

            builder.OpenElement(8, "p");
            builder.AddAttribute(9, "class", "m-0");
            builder.AddContent(10, model.Name);
            builder.CloseElement();

            builder.AddMarkupContent(11, "\r\n            ");

            builder.OpenElement(12, "span");
            builder.AddAttribute(13, "class", "qty-status " + GetStatusClass());
            // The "0.######" format shows up to six decimals and drops trailing zeros, so a stock
            // of 2.50 against a quantity of 10 reads "2.5/10".
            builder.AddContent(14, $"{model.Stock.ToString("0.######")}/{model.Quantity.ToString("0.######")}");
            builder.CloseElement();

            builder.CloseElement();

            builder.AddMarkupContent(15, "\r\n       \r\n        ");

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "ml-1 mt-2");

            if (model.Lines.Count == 0)
            {
                // Markup content is inserted as raw HTML rather than as escaped text.
                builder.AddMarkupContent(18, "<div class=\"empty-state\">\r\n                    Ainda não existem itens movimentados\r\n                </div>");
            }
            else
            {
                foreach (var line in model.Lines)
                {
                    builder.OpenElement(19, "div");
                    builder.AddAttribute(20, "class", "line-batch");

                    builder.OpenElement(21, "div");
                    builder.AddAttribute(22, "style", "font-weight: bold");
                    builder.AddContent(23, line.Name);
                    builder.CloseElement();

                    builder.AddMarkupContent(24, "\r\n\r\n                        ");

                    builder.OpenElement(25, "div");
                    builder.AddAttribute(26, "style", "font-weight: bold");
                    builder.AddContent(27, line.Quantity.ToString("0.######"));
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Colour class of the stock/quantity figure: complete once the stock reaches the quantity,
        /// partial while some stock has been moved, empty before any.
        /// </summary>
        private string GetStatusClass()
        {
            // Checked first, so stock 0 against a quantity of 0 counts as complete; stock 3 of 10
            // is partial, and zero or negative stock against a positive quantity is empty.
            if (ProductionReplenishmentModel.Stock >= ProductionReplenishmentModel.Quantity)
                return "status-complete";

            if (ProductionReplenishmentModel.Stock > 0)
                return "status-partial";

            return "status-empty";
        }
    }
}
