using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Server.Client.Components.Tables;
using Server.Client.Components.UI;
using Server.Client.Services;
using Shared.Client.Parameters;
using Shared.Client.Services;
using Shared.Common.Dtos.Print;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Common.ValueObjects;
using Shared.Events.Messages;
using Shared.Util;
using System.Linq;

namespace Server.Client.Pages
{
    public partial class DocumentEdit : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Busy flag for barcode handling: 0 means idle and 1 means a barcode is being processed.
        /// It is an int so that Interlocked.Exchange can swap it atomically.
        /// </summary>
        private int _isProcessingBarcode;
        private async Task PrintDocumentAsync(Guid documentId)
        {
            // The busy scope is disposed on every path, including after a caught exception.
            using (LayoutService.BeginBusy())
            {
                try
                {
                    // Only outgoing and external documents are printed. For other types, or when
                    // the terminal's print options are not valid, nothing is printed and no
                    // message is shown.
                    if (DocumentType.OperationType == OperationType.Outgoing ||
                        DocumentType.OperationType == OperationType.External)
                    {
                        var options = CurrentTerminal.GetDocumentPrintOptions(DocumentType.Id!.Value);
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
                    await JSRuntime.InvokeVoidAsync("console.error", $"[Print Error] {e.Message}\n{e.StackTrace}");
                }
            }
        }

        private async Task PrintLabelHandlingUnit(HandlingUnit handlingUnit)
        {
            using (LayoutService.BeginBusy())
            {
                try
                {
                    // The incoming and outgoing branches are independent. External documents print
                    // no pallet labels.
                    if (DocumentType.OperationType == OperationType.Incoming)
                    {
                        if (CurrentTerminal.PalletLabelPrinterTerminalId != null &&
                            !string.IsNullOrWhiteSpace(CurrentTerminal.PalletLabelPrinter) &&
                            !string.IsNullOrWhiteSpace(CurrentTerminal.PalletLabelReport))
                        {
                            Console.WriteLine($"PalletLabelPrinter: {CurrentTerminal.PalletLabelPrinter} | PalletLabelReport: {CurrentTerminal.PalletLabelReport}");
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
                    // Unlike the incoming branch, a missing configuration here is skipped without
                    // a log line.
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
                // With no handling units, the user gets a warning and nothing is printed.
                if (HandlingUnits.Count == 0)
                {
                    Snackbar.Add("Nenhum volume paletizado para imprimir", Severity.Warning);
                    return;
                }

                // Picks the most recently created unit by CreatedAt.
                var handlingUnit = HandlingUnits.OrderByDescending(hu => hu.CreatedAt).First();
                Snackbar.Add($"A imprimir {handlingUnit.HandlingUnitIdentifier}", Severity.Warning);
                await TryPrintHandlingUnit(handlingUnit);
            }
        }

        /// <summary>
        /// Returns false without doing anything when another barcode is still in progress. That
        /// barcode is dropped, not queued, so only one scan is handled at a time.
        /// </summary>
        async Task<bool> HandleBarcodeAsync(string barcode)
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
                // The reset sits in finally so that an exception, including one from the quantity
                // dialog, cannot leave the flag stuck at 1 and block every later scan.
                Volatile.Write(ref _isProcessingBarcode, 0);
            }
        }

        /// <summary>
        /// Only lines whose product is tracked by "lot" take a barcode. For any other line, or when
        /// no line is selected, this returns false and nothing changes.
        /// </summary>
        async Task<bool> ProcessBarcodeAsync(string barcodeText)
        {
            if (selectedLine is not null && selectedLine.Product is not null && selectedLine.Product.StockTrackingType.Code == "lot")
            {
                // An allocation whose lot already has this supplier lot code is reused, so
                // scanning the same lot again adds to its quantity.
                var documentLineAllocation = selectedLine.DocumentLineAllocations.FirstOrDefault(a => a.Lot?.SupplierLotCode == barcodeText);
                if (documentLineAllocation is null)
                {
                    // When no allocation matches, the last one is reused if its lot code equals
                    // the barcode or is blank. Otherwise a new allocation with quantity 0 is
                    // appended.
                    documentLineAllocation = selectedLine.DocumentLineAllocations.LastOrDefault();
                    if (documentLineAllocation is not null && (documentLineAllocation.Lot?.SupplierLotCode == barcodeText || string.IsNullOrWhiteSpace(documentLineAllocation.Lot?.SupplierLotCode)))
                    {
                        // last is OK....
                    }
                    else
                    {
                        // need new
                        documentLineAllocation = new DocumentLineAllocationModel { Product = selectedLine.Product, Quantity = 0, UOM = selectedLine.UOM };
                        selectedLine.DocumentLineAllocations.Add(documentLineAllocation);
                    }
                }

                // A lot is created only when the allocation has none, so an existing lot object is
                // kept.
                if (documentLineAllocation.Lot is null)
                {
                    documentLineAllocation.Lot = CreateLotForProduct(selectedLine.Product.GetEntity(), barcodeText);
                }
                // The supplier lot code is overwritten only while the lot has no Code of its own.
                if (string.IsNullOrWhiteSpace(documentLineAllocation.Lot.Code))
                {
                    documentLineAllocation.Lot.SupplierLotCode = barcodeText;
                }

                // If the dialog returns null, the quantity stays 0. The sound still plays and the
                // method still returns true, and any newly added allocation remains with quantity
                // 0.
                decimal quantity = 0;
                var res = await ShowQuantityDialog(1);
                if (res != null)
                {
                    quantity = res.Value;
                }

                await JSRuntime.InvokeVoidAsync("playAudio", "audio/ping-82822.mp3");
                // Adds to the existing quantity: 5 already allocated plus 3 entered gives 8. The
                // line total is recalculated afterwards, so it reflects this change.
                documentLineAllocation.Quantity += quantity;
                selectedLine.RecalculateQuantity();
                StateHasChanged();
                return true;
            }
            return false;
        }

        private async Task<Document?> FindForCurrentTerminal(Guid id)
        {
            return await DocumentService.FindByIdAsync(id, DocumentUtil.DocumentIncludes);
        }

        private async Task<Document?> FindForCurrentTerminal(string barcode)
        {
            return await DocumentService.FindByBarcodeAsync(barcode, DocumentUtil.DocumentIncludes);
        }
    }
}
