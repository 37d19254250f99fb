/*
 * Part of the document edit page that prints documents and pallet labels and handles barcode
 * scans. Each print method reads the printer, report and printer-terminal settings from
 * CurrentTerminal, sends the job through ApiPrintServerService, and stays inside a LayoutService
 * busy scope while it runs. Print failures appear as Snackbar messages, and exceptions are also
 * written to the browser console. The _isProcessingBarcode flag lets only one barcode be processed
 * at a time, and both document lookups load the same DocumentUtil.DocumentIncludes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Server.Client.Services;
using Shared.Client.Services;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Common.ValueObjects;
using Shared.Util;
using System.Linq;

namespace Server.Client.Pages
{
    public partial class DocumentEdit : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Holds 0 when idle and 1 while a barcode is being processed; it is an int so that
        /// Interlocked can swap it atomically.
        /// </summary>
        private int _isProcessingBarcode;
        private async Task TryPrintDocument(Guid documentId)
        {
            using (LayoutService.BeginBusy())
            {
                try
                {
                    // Only Outgoing and External document types print a document; any other type
                    // returns without a message.
                    if (DocumentType.OperationType == OperationType.Outgoing ||
                        DocumentType.OperationType == OperationType.External)
                    {
                        // A null DocumentType.Id makes .Value throw, and the catch below turns
                        // that into an error Snackbar.
                        var options = CurrentTerminal.GetDocumentPrintOptions(DocumentType.Id!.Value);
                        // Options that fail IsValid skip printing silently, with no message to the
                        // user.
                        if (options.IsValid())
                        {
                            var success = await ApiPrintServerService.PrintDocumentAsync(options.PrinterTerminalId!.Value,
                                documentId, options.Printer!, options.ReportFileId!, options.NumCopies);

                            if (!success)
                            {
                                Snackbar.Add("Ocorreu um erro ao imprimir o documento", Severity.Error);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Snackbar.Add($"Erro impressão: {e.Message}", Severity.Error);
                    // The console call is awaited inside the catch, so if that interop call
                    // throws, the exception leaves this method.
                    await JSRuntime.InvokeVoidAsync("console.error", $"[Print Error] {e.Message}\n{e.StackTrace}");
                }
            }
        }

        private async Task TryPrintHandlingUnit(HandlingUnit handlingUnit)
        {
            using (LayoutService.BeginBusy())
            {
                try
                {
                    if (DocumentType.OperationType == OperationType.Incoming)
                    {
                        // Incoming documents use the PalletLabel settings, and all three must be
                        // present; otherwise only a console line is written.
                        if (CurrentTerminal.PalletLabelPrinterTerminalId != null &&
                            !string.IsNullOrWhiteSpace(CurrentTerminal.PalletLabelPrinter) &&
                            !string.IsNullOrWhiteSpace(CurrentTerminal.PalletLabelReport))
                        {
                            Console.WriteLine($"PalletLabelPrinter: {CurrentTerminal.PalletLabelPrinter} | PalletLabelReport: {CurrentTerminal.PalletLabelReport}");
                            // Prints one copy, and passes a one-element identifier list, or null
                            // when the handling unit or its identifier is null.
                            var success = await ApiPrintServerService.PrintPalletLabelsAsync(CurrentTerminal.PalletLabelPrinterTerminalId!.Value,
                                documentModel.Id!.Value, CurrentTerminal.PalletLabelPrinter, CurrentTerminal.PalletLabelReport,
                                1, handlingUnit?.HandlingUnitIdentifier == null ? null : [handlingUnit.HandlingUnitIdentifier]);
                            if (!success)
                            {
                                Snackbar.Add("Ocorreu um erro ao imprimir a etiqueta", Severity.Error);
                            }
                        }
                        else
                        {
                            Console.WriteLine("Terminal não tem impressora de etiquetas de palete configurada.");
                        }
                    }
                    // This check is separate from the Incoming one and uses the Exp settings; when
                    // those are not configured, nothing is logged or shown.
                    if (DocumentType.OperationType == OperationType.Outgoing)
                    {
                        if (CurrentTerminal.ExpPalletLabelPrinterTerminalId != null &&
                            !string.IsNullOrWhiteSpace(CurrentTerminal.ExpPalletLabelPrinter) &&
                            !string.IsNullOrWhiteSpace(CurrentTerminal.ExpPalletLabelReport))
                        {
                            Console.WriteLine($"PalletLabelPrinter: {CurrentTerminal.ExpPalletLabelPrinter} | PalletLabelReport: {CurrentTerminal.ExpPalletLabelReport} | HandlingUnitIdentifier: {handlingUnit?.HandlingUnitIdentifier}");

                            var success = await ApiPrintServerService.PrintPalletLabelsAsync(CurrentTerminal.ExpPalletLabelPrinterTerminalId!.Value,
                                documentModel.Id!.Value, CurrentTerminal.ExpPalletLabelPrinter, CurrentTerminal.ExpPalletLabelReport,
                                1, handlingUnit?.HandlingUnitIdentifier == null ? null : [handlingUnit.HandlingUnitIdentifier]);
                            if (!success)
                            {
                                Snackbar.Add("Ocorreu um erro ao imprimir as etiquetas", Severity.Error);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Snackbar.Add($"Erro impressão: {e.Message}", Severity.Error);
                    await JSRuntime.InvokeVoidAsync("console.error", $"[Print Error] {e.Message}\n{e.StackTrace}");
                }
            }
        }

        /// <summary>
        /// Imprime a etiqueta de palete da unidade de paletização mais recente do documento
        /// </summary>
        private async Task PrintPalletLabelAsync()
        {
            using (LayoutService.BeginBusy())
            {
                // The early return still disposes the busy scope, because it sits inside the using
                // block.
                if (HandlingUnits.Count == 0)
                {
                    Snackbar.Add("Nenhum volume paletizado para imprimir", Severity.Warning);
                    return;
                }

                // Picks the newest unit by CreatedAt; for example, units created at 10:00 and
                // 10:05 give the 10:05 one, and on equal timestamps the stable sort keeps list
                // order, so the earlier entry wins.
                var handlingUnit = HandlingUnits.OrderByDescending(hu => hu.CreatedAt).First();
                Snackbar.Add($"A imprimir {handlingUnit.HandlingUnitIdentifier}", Severity.Warning);
                await TryPrintHandlingUnit(handlingUnit);
            }
        }

        /// <summary>
        /// Exchange writes 1 and returns the previous value, so a scan that arrives while another
        /// is running gets false at once and is dropped, not queued.
        /// </summary>
        async Task<bool> TryProcessBarcodeAsync(string barcode)
        {
            // Evita processamento simultâneo de múltiplos códigos
            // (por exemplo: múltiplos POSTs ou eventos GOSs simultâneos)
            if (Interlocked.Exchange(ref _isProcessingBarcode, 1) == 1)
                return false;

            try
            {
                return await ProcessBarcodeAsync(barcode);
            }
            finally
            {
                // Reset in finally so that an exception thrown by ProcessBarcodeAsync cannot leave
                // the flag set and block every later scan.
                Volatile.Write(ref _isProcessingBarcode, 0);
            }
        }

        /// <summary>
        /// Looks up the document by id with the shared includes; the result can be null.
        /// </summary>
        private async Task<Document?> FindForCurrentTerminal(Guid id)
        {
            return await DocumentService.FindByIdAsync(id, DocumentUtil.DocumentIncludes);
        }

        /// <summary>
        /// The barcode overload loads the same includes as the id lookup, so either path returns a
        /// document with the same related data loaded.
        /// </summary>
        private async Task<Document?> FindForCurrentTerminal(string barcode)
        {
            return await DocumentService.FindByBarcodeAsync(barcode, DocumentUtil.DocumentIncludes);
        }
    }
}
