// Stand-in for the report renderer/printer library, written for this project (not the real library):
// it renders the report as plain text and "prints" it by appending it to a file, or in the browser to its console.
using System.Globalization;
using System.Text;

namespace Reporting
{
    public static class ReportRunner
    {
        private static readonly CultureInfo Culture = CultureInfo.GetCultureInfo("pt-PT");

        /// <summary>
        /// Renders <paramref name="report"/> as text (header, lines, a quantity total when
        /// <paramref name="useAmountSummary"/> is set, and the footer text) and appends it to the file at
        /// <see cref="PrinterConfiguration.PrinterPath"/>, or writes it to the console when there is no printer or
        /// it runs in the browser, where a file would only land in the tab's memory.
        /// </summary>
        public static async Task RunReportAsync(DocumentReportCsharp report, bool useAmountSummary, PrinterConfiguration? printer)
        {
            ArgumentNullException.ThrowIfNull(report);
            string text = Render(report, useAmountSummary);

            if (string.IsNullOrWhiteSpace(printer?.PrinterPath) || OperatingSystem.IsBrowser())
            {
                Console.WriteLine(text);
                return;
            }

            string header = $"--- {DateTime.UtcNow:O} {printer.PrinterCommand} ---{Environment.NewLine}";
            await File.AppendAllTextAsync(printer.PrinterPath, header + text + Environment.NewLine);
        }

        private static string Render(DocumentReportCsharp report, bool useAmountSummary)
        {
            var text = new StringBuilder();
            foreach (DocumentReportData data in report.Data)
            {
                Shared.Common.Entities.Document? document = data.Document;
                text.AppendLine($"{document?.DocumentType?.Name ?? document?.DocumentTypeCode} {document?.Code}".Trim());
                text.AppendLine($"Data: {document?.DateCreated.ToString("dd/MM/yyyy HH:mm", Culture)}");
                text.AppendLine($"Terminal: {data.Terminal?.Code ?? data.Terminal?.Name} {data.Terminal?.Location?.Name}".TrimEnd());
                text.AppendLine($"Utilizador: {data.User}");
                AppendIfSet(text, "Cliente", document?.Customer?.Name);
                AppendIfSet(text, "Fornecedor", document?.Supplier?.Name);
                AppendIfSet(text, "Origem", document?.OriginLocation?.Name);
                AppendIfSet(text, "Destino", document?.DestinationLocation?.Name);
                text.AppendLine(new string('-', 40));

                foreach (Shared.Common.Entities.DocumentLine line in data.DocumentLines.OrderBy(l => l.LineNumber))
                {
                    string description = line.Product?.Name ?? line.Description ?? string.Empty;
                    text.AppendLine($"{line.LineNumber,3} {description} {line.Quantity.ToString("0.###", Culture)} {line.UOM?.Name}".TrimEnd());
                }

                text.AppendLine(new string('-', 40));
                if (useAmountSummary)
                {
                    text.AppendLine($"Total: {data.DocumentLines.Sum(l => l.Quantity).ToString("0.###", Culture)}");
                }

                if (!string.IsNullOrWhiteSpace(Shared.Entities.ReportRunner.footerText))
                {
                    text.AppendLine(Shared.Entities.ReportRunner.footerText);
                }

                text.AppendLine($"Cópia {report.Copy.Number}/{report.Copy.Total}");
                text.AppendLine();
            }

            return text.ToString();
        }

        private static void AppendIfSet(StringBuilder text, string label, string? value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                text.AppendLine($"{label}: {value}");
            }
        }
    }
}
