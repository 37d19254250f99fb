/*
 * Turns scanned barcode text into changes on the DocumentEdit page, picking a path from the
 * document type's operation type. For outgoing, external and internal documents it parses the text
 * with BarcodeProcessor.ProcessOutgoing. It then does one of three things: loads the stock of a
 * handling unit at the origin location, sets the lot and quantity on the selected line's last
 * allocation, or loads a product (with an optional lot) through LoadProductAsync. For incoming
 * documents it parses with ProcessIncoming and loads the product, passing a lot from
 * CreateLotForProduct when the code is GS1. Each applied scan ends with StateHasChanged so the
 * page re-renders. Any exception is caught, written to the console and shown in a snackbar.
 */
using Microsoft.AspNetCore.Components; 
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using Microsoft.JSInterop;
using MudBlazor; 
using Server.Client.Models;
using Server.Client.Services;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.Caching.Memory;
using Shared.Client.Interfaces;
using Shared.Client.Services;
using Shared.Common.Models;
using Shared.Common.Entities;
using Shared.Common.ValueObjects;
using Shared.Interfaces;
using Shared.Services;
using Shared.Common.Filters;
using Shared.Util;
using Shared.Client.Extensions;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Reflection.PortableExecutable;
using Shared.Common.Diagnostics;
using System.Diagnostics;

namespace Server.Client.Pages;

public partial class DocumentEdit : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Returns true only when a product was loaded or an allocation was updated; every rejection,
    /// lookup miss or exception returns false, some with a snackbar or error sound and some
    /// silently.
    /// </summary>
    private async Task<bool> ProcessBarcodeAsync(string barcodeText)
    {
        // The trace is finished and sent to DiagnosticsService only on the incoming non-GS1
        // product path below.
        PerfTrace? trace = new("ProcessBarcodeAsync");
        try
        {
            // Without an operation type no branch can be chosen, so the scan stops with an error
            // snackbar.
            if (documentModel.DocumentType?.OperationType == null)
            {
                this.Snackbar.Add("OperationType is null", Severity.Error);
                return false;
            }
            // Null when no line is selected or the line has no allocations; the lot-label branches
            // need it because they fill in this existing allocation instead of loading a product.
            DocumentLineAllocationModel? allocation = this.selectedLine?.DocumentLineAllocations?.LastOrDefault();

            // These three operation types share one path, and all of them read stock from the
            // document's origin location.
            if (documentModel.DocumentType.OperationType == OperationType.Outgoing || documentModel.DocumentType.OperationType == OperationType.External || documentModel.DocumentType.OperationType == OperationType.Internal)
            {
                // The handling-unit lookup filters by this location, so without it the scan
                // returns false with no message.
                if (documentModel.OriginLocation == null)
                    return false;

                BarcodeParseResult parseResult = await this.BarcodeProcessor.ProcessOutgoing(barcodeText);

                // A code parsed as GS1 but with no GS1 data counts as an unknown code.
                if (parseResult.BarcodeType == BarcodeType.Gs1 && parseResult.Gs1Data == null)
                {
                    await this.ShowCodeNotFound();
                    return false;
                }

                System.Console.WriteLine($"parseResult.BarcodeType: {parseResult.BarcodeType}");

                if (parseResult.BarcodeType == BarcodeType.HandlingUnit)
                {

                    // The filter limits stock levels to this handling unit at the origin location
                    // only.
                    List<StockLevel> stockLevels = await this.InventoryService.GetStockLevelsAsync(new InventoryFilter { HandlingUnitId = parseResult.HandlingUnitId.Value, LocationIds = new List<Guid> { documentModel.OriginLocation.Id.Value } }, true, true);

                    // Only a single stock level is used, loaded with its product, packaging, lot,
                    // handling unit and full quantity; zero or several matches return false
                    // without a message.
                    if (stockLevels.Count == 1)
                    {
                        StockLevel? stockLevel = stockLevels.First();
                        await this.LoadProductAsync(stockLevel.Product.Id.Value, stockLevel.ProductPackaging?.Id, stockLevel.Lot, stockLevel.HandlingUnit, stockLevel.Quantity);
                        this.StateHasChanged();
                        return true;
                    }

                    return false;
                }

                // Se o codigo nao corresponde a resultado conhecido, mostrar erro
                if (parseResult.ProductId == null)
                {
                    // Se o codigo lido corresponde a uma etiqueta de lote tentar continuar
                    if (allocation == null)
                    {
                        await this.ShowCodeNotFound();
                        return false;
                    }

                    // A code with no product is accepted as a lot label only when the last
                    // allocation's product has the stock tracking code "lot".
                    if (allocation.Product.StockTrackingType.Code != "lot")
                    {
                        await this.ShowCodeNotFound();
                        return false;
                    }

                    System.Console.WriteLine($"parseResult.BarcodeType: {parseResult.BarcodeType}");

                    // For a GS1 label the lot code comes from its batch field and is looked up
                    // among the lots of the allocation's product.
                    if (parseResult.BarcodeType == BarcodeType.Gs1)
                    {
                        System.Console.WriteLine($"Processing GS1 for Lot. BatchOrLot: {parseResult.Gs1Data?.BatchOrLot}");
                        if (string.IsNullOrWhiteSpace(parseResult.Gs1Data?.BatchOrLot))
                        {
                            await this.ShowCodeNotFound();
                            return false;
                        }

                        LotFilter filter = new LotFilter { ProductId = allocation.Product.Id, Code = parseResult.Gs1Data.BatchOrLot };
                        var lots = await this.LotService.GetAllAsync(null, filter);

                        // The lookup must yield exactly one lot; none and more than one are both
                        // rejected with an error sound.
                        if (lots.Count == 0)
                        {
                            await this.ShowErrorWithSound("Lote não encontrado");
                            return false;
                        }
                        if (lots.Count > 1)
                        {
                            await this.ShowErrorWithSound("Mais do que um lote encontrado, contactar suporte tecnico");
                            return false;
                        }

                        Lot lot = lots.First();

                        // VariableCount gives the quantity when present; if it is missing or 0, a
                        // dialog asks with default 1, and a null dialog result also gives 1.
                        // Example: VariableCount 12 sets 12 with no dialog.
                        decimal quantity = parseResult.Gs1Data.VariableCount ?? 0;
                        if (quantity == 0) quantity = await this.ShowQuantityDialog(1m) ?? 1m;

                        // The existing last allocation is overwritten rather than a new one added;
                        // selectedLine is non-null here because allocation was taken from it.
                        allocation.Lot = lot;
                        allocation.Quantity = quantity;
                        this.selectedLine!.RecalculateQuantity();
                        this.StateHasChanged();
                        return true;
                    }

                    // Barcode is just a lot
                    LotFilter filter2 = new LotFilter { ProductId = allocation.Product.Id, Code = barcodeText };
                    // For a non-GS1 code the whole raw barcode text is used as the lot code.
                    var lots2 = await this.LotService.GetAllAsync(null, filter2);

                    if (lots2.Count == 0)
                    {
                        await this.ShowErrorWithSound("Lote não encontrado");
                        return false;
                    }
                    if (lots2.Count > 1)
                    {
                        await this.ShowErrorWithSound("Mais do que um lote encontrado, contactar suporte tecnico");
                        return false;
                    }

                    Lot lot2 = lots2.First();

                    // Plain lot labels carry no count, so the quantity always comes from the
                    // dialog, with 1 when it returns null.
                    decimal quantity2 = await this.ShowQuantityDialog(1m) ?? 1m;

                    allocation.Lot = lot2;
                    allocation.Quantity = quantity2;
                    this.selectedLine!.RecalculateQuantity();
                    this.StateHasChanged();
                    return true;
                }

                // A GS1 code with a known product loads that product; a lot is attached only when
                // the batch field is filled.
                if (parseResult.BarcodeType == BarcodeType.Gs1)
                {
                    if (parseResult.Gs1Data == null)
                        return false;

                    Lot? lot = null;
                    if (!string.IsNullOrWhiteSpace(parseResult.Gs1Data.BatchOrLot))
                    {
                        LotFilter filter = new LotFilter { ProductId = parseResult.ProductId, Code = parseResult.Gs1Data.BatchOrLot };
                        var lots = await this.LotService.GetAllAsync(null, filter);
                        if (lots.Count == 0)
                        {
                            await this.ShowErrorWithSound("Lote não encontrado");
                            return false;
                        }
                        if (lots.Count > 1)
                        {
                            await this.ShowErrorWithSound("Mais do que um lote encontrado, contactar suporte tecnico");
                            return false;
                        }

                        lot = lots.First();
                    }
                    // The quantity is fixed at 1 here; the GS1 count fields are not read on this
                    // branch.
                    decimal quantity = 1;
                    await this.LoadProductAsync(parseResult.ProductId.Value, parseResult.ProductPackagingId, lot, null, quantity);
                    this.StateHasChanged();
                    return true;
                }

                // This QR type carries LotCode and BestBeforeDate, and it follows the same lot
                // rules as the GS1 branch except for offline mode.
                if (parseResult.BarcodeType == BarcodeType.DraralixBoxQr)
                {
                    if (parseResult.DraralixBoxQrData == null)
                        return false;

                    Lot? lot = null;
                    // A lot is looked up only when the box label has a lot code; otherwise the
                    // product loads without a lot.
                    if (!string.IsNullOrWhiteSpace(parseResult.DraralixBoxQrData.LotCode))
                    {
                        LotFilter filter = new LotFilter { ProductId = parseResult.ProductId, Code = parseResult.DraralixBoxQrData.LotCode };
                        var lots = await this.LotService.GetAllAsync(null, filter);
                        if (lots.Count == 0)
                        {
                            // In offline mode an unknown lot is created from the
                            // best-before date, so scanning can go on. The list then holds one lot
                            // and passes the count checks.
                            if (this._offlineMode)
                            {
                                // The new lot is built from the product id and BestBeforeDate
                                // only; the scanned LotCode is not passed to this call.
                                lots.Add(await CreateLotForProduct(parseResult.ProductId.Value, parseResult.DraralixBoxQrData.BestBeforeDate));
                            }
                            else
                            {
                                await this.ShowErrorWithSound("Lote não encontrado");
                                return false;
                            }
                        }
                        if (lots.Count > 1)
                        {
                            await this.ShowErrorWithSound("Mais do que um lote encontrado, contactar suporte tecnico");
                            return false;
                        }

                        lot = lots.First();
                    }
                    decimal quantity = 1;
                    await this.LoadProductAsync(parseResult.ProductId.Value, parseResult.ProductPackagingId, lot, null, quantity);
                    this.StateHasChanged();
                    return true;
                }

                // Any other code with a product id loads that product with its packaging; no lot
                // or quantity is passed.
                await this.LoadProductAsync(parseResult.ProductId.Value, parseResult.ProductPackagingId); // This is most likely a Product Barcode
                this.StateHasChanged();

                return true;
            }

            // Incoming documents take a separate parser that also receives the supplier id, which
            // is null when the document has no supplier.
            if (documentModel.DocumentType.OperationType == OperationType.Incoming)
            {
                System.Console.WriteLine($"Processing Incoming Barcode: {barcodeText}");
                trace.Mark("Before ProcessIncoming");
                BarcodeParseResult parseResult = await this.BarcodeProcessor.ProcessIncoming(barcodeText, documentModel.Supplier?.Id);
                trace.Mark("After ProcessIncoming");
                System.Console.WriteLine($"parseResult.BarcodeType: {parseResult.BarcodeType}");


                // On incoming documents a code without a product is never applied. A GS1 batch is
                // only shown as an info snackbar, and the result is still false.
                if (parseResult.ProductId == null)
                {
                    if (allocation == null)
                    {
                        await this.ShowCodeNotFound();
                        return false;
                    }
                    // Se o codigo lido corresponde a uma etiqueta de lote, tentar continuar
                    if (parseResult.BarcodeType == BarcodeType.Gs1 && !String.IsNullOrWhiteSpace(parseResult.Gs1Data?.BatchOrLot))
                    {
                        this.Snackbar.Add(parseResult.Gs1Data.BatchOrLot, Severity.Info);
                    }

                    return false;
                }
                trace.Mark("Before LoadProductAsync");

                if (parseResult.BarcodeType == BarcodeType.Gs1)
                {
                    // TradeItemCount takes priority, then VariableCount, then 1. Example:
                    // TradeItemCount null and VariableCount 6 give 6.
                    int quantityToLoad = parseResult.Gs1Data?.TradeItemCount ?? parseResult.Gs1Data?.VariableCount ?? 1;
                    System.Console.WriteLine($"quantityToLoad: {quantityToLoad}");
                    // The product entity is fetched with minimal includes because the
                    // CreateLotForProduct overload used below takes a Product and the batch text.
                    Product product = await this.ProductService.FindByIdAsync(parseResult.ProductId.Value, ProductUtil.MinimalIncludes);

                    // No packaging is passed on incoming loads; the lot comes from
                    // CreateLotForProduct, not from a lookup as on the outgoing path.
                    await this.LoadProductAsync(parseResult.ProductId.Value, null, await this.CreateLotForProduct(product, parseResult.Gs1Data.BatchOrLot), null, quantityToLoad);
                    this.StateHasChanged();
                    return true;
                }
                // Non-GS1 incoming codes load only the product, with no packaging, lot or
                // quantity.
                await this.LoadProductAsync(parseResult.ProductId.Value, null);

                trace.Mark("After LoadProductAsync");
                // The trace marks from ProcessIncoming and LoadProductAsync are closed here and
                // logged through DiagnosticsService.
                PerfTrace.PerfTraceResult result = trace.Finish();
                await this.DiagnosticsService.LogPerfTraceAsync(result);

                // The parse result is also written to the browser console through JS interop.
                await this.JSRuntime.InvokeVoidAsync("console.log", parseResult);
                this.StateHasChanged();
                return true;
            }
            // Operation types not handled above return false with no message.
            return false;
        }
        catch (Exception ex)
        {
            // The exception is written to the console twice, once whole and once as message plus
            // stack trace, before its message appears in the snackbar.
            System.Console.WriteLine($"Exception in ProcessBarcodeAsync: {ex}");
            System.Console.WriteLine($"Error processing barcode: {ex.Message}\n{ex.StackTrace}");
            this.Snackbar.Add($"Erro interno ao ler codigo barras: {ex.Message}", Severity.Error);
            return false;
        }
    }
}
