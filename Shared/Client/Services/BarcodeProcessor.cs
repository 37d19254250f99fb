using System.Globalization;
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Interfaces;
using Shared.Util;

namespace Shared.Client.Services
{
    /// <summary>
    /// Recognises scanned codes and matches them to handling units and products. Formats, in the order they
    /// are tried (a leading symbology identifier such as "]C1", "]d2", "]Q3" and a leading FNC1/GS character
    /// are removed first):
    /// <list type="number">
    /// <item>SSCC: 18 digits with a valid GS1 check digit, or "00" + those 18 digits.</item>
    /// <item>GS1 element string: after a GS1 symbology identifier or FNC1, in brackets ("(01)..."), or starting
    /// with AI 01/02 + a GTIN-14 with a valid check digit (or AI 00 + SSCC followed by more AIs); read by
    /// <see cref="IGS1Encoder"/>.</item>
    /// <item>Box QR: "GTIN|LOT|YYMMDD" (GTIN with a valid check digit; lot and date may be empty).</item>
    /// <item>LPN label: "LPN" + digits.</item>
    /// <item>Anything else: a product code (GTIN of a packaging, product barcode or product reference).</item>
    /// </list>
    /// Outgoing codes are matched to the company's own handling units and products; incoming codes to the
    /// supplier's product GTINs / references first, then to the company's own products.
    /// </summary>
    public class BarcodeProcessor
    {
        private const char GroupSeparator = '\u001d';
        private static readonly string[] Gs1SymbologyIdentifiers = ["]C1", "]d2", "]Q3", "]e0", "]J1"];

        private readonly IGS1Encoder _gs1Encoder;
        private readonly IProductService _productService;
        private readonly IHandlingUnitService _handlingUnitService;
        private bool _initialized;

        public BarcodeProcessor(IGS1Encoder gs1Encoder, IProductService productService, IHandlingUnitService handlingUnitService)
        {
            _gs1Encoder = gs1Encoder;
            _productService = productService;
            _handlingUnitService = handlingUnitService;
        }

        /// <summary>Starts the GS1 encoder; called once before scanning (later calls do nothing).</summary>
        public async Task InitializeAsync()
        {
            if (_initialized)
            {
                return;
            }

            await _gs1Encoder.Init();
            _initialized = true;
        }

        /// <summary>A code scanned for stock leaving a location: handling unit labels, GS1, box QR, product codes.</summary>
        public async Task<BarcodeParseResult> ProcessOutgoing(string barcodeText)
        {
            string code = Normalize(barcodeText, out bool gs1Marked);
            var result = new BarcodeParseResult { BarcodeType = BarcodeType.Unknown };
            if (code.Length == 0)
            {
                return result;
            }

            if (TryReadSscc(code, out string sscc))
            {
                return await ResolveSsccAsync(result, sscc);
            }

            if (gs1Marked || LooksLikeGs1(code))
            {
                result.BarcodeType = BarcodeType.Gs1;
                result.Gs1Data = await ParseGs1Async(code);
                if (result.Gs1Data is null)
                {
                    return result;
                }

                if (result.Gs1Data.Sscc is not null && await FindHandlingUnitAsync(result.Gs1Data.Sscc) is { } handlingUnit)
                {
                    result.BarcodeType = BarcodeType.HandlingUnit;
                    result.HandlingUnitId = handlingUnit.Id;
                    return result;
                }

                await MatchOwnGtinAsync(result, result.Gs1Data.Gtin ?? result.Gs1Data.ContentGtin);
                return result;
            }

            if (TryReadBoxQr(code, out BarcodeBoxQrData? boxQr))
            {
                result.BarcodeType = BarcodeType.DraralixBoxQr;
                result.DraralixBoxQrData = boxQr;
                await MatchOwnGtinAsync(result, boxQr.Gtin);
                return result;
            }

            if (IsLpn(code) && await FindHandlingUnitAsync(code) is { } lpnHandlingUnit)
            {
                result.BarcodeType = BarcodeType.HandlingUnit;
                result.HandlingUnitId = lpnHandlingUnit.Id;
                return result;
            }

            await MatchOwnProductCodeAsync(result, code);
            return result;
        }

        /// <summary>
        /// A code scanned for stock arriving from <paramref name="supplierId"/> (may be null): GS1, box QR and
        /// product codes, matched to the supplier's codes first. Handling units are not looked up.
        /// </summary>
        public async Task<BarcodeParseResult> ProcessIncoming(string barcodeText, Guid? supplierId)
        {
            string code = Normalize(barcodeText, out bool gs1Marked);
            var result = new BarcodeParseResult { BarcodeType = BarcodeType.Unknown };
            if (code.Length == 0)
            {
                return result;
            }

            if (TryReadSscc(code, out string sscc))
            {
                result.BarcodeType = BarcodeType.Gs1;
                result.Gs1Data = SsccOnly(sscc);
                return result;
            }

            if (gs1Marked || LooksLikeGs1(code))
            {
                result.BarcodeType = BarcodeType.Gs1;
                result.Gs1Data = await ParseGs1Async(code);
                string? gtin = result.Gs1Data?.Gtin ?? result.Gs1Data?.ContentGtin;
                if (gtin is not null && !await MatchSupplierGtinAsync(result, supplierId, gtin))
                {
                    await MatchOwnGtinAsync(result, gtin);
                }

                return result;
            }

            if (TryReadBoxQr(code, out BarcodeBoxQrData? boxQr))
            {
                result.BarcodeType = BarcodeType.DraralixBoxQr;
                result.DraralixBoxQrData = boxQr;
                if (!await MatchSupplierGtinAsync(result, supplierId, boxQr.Gtin))
                {
                    await MatchOwnGtinAsync(result, boxQr.Gtin);
                }

                return result;
            }

            if (supplierId is not null
                && ((IsGtin(code) && await MatchSupplierGtinAsync(result, supplierId, code))
                    || SetProduct(result, await _productService.FindBySupplierReferenceAsync(supplierId.Value, code))))
            {
                result.BarcodeType = BarcodeType.Product;
                return result;
            }

            await MatchOwnProductCodeAsync(result, code);
            return result;
        }

        /// <summary>Removes white space, a symbology identifier ("]C1"...) and leading FNC1 (GS) characters.</summary>
        private static string Normalize(string? text, out bool gs1Marked)
        {
            gs1Marked = false;
            string code = (text ?? string.Empty).Trim();
            if (code.Length >= 3 && code[0] == ']' && char.IsAsciiLetter(code[1]) && char.IsAsciiDigit(code[2]))
            {
                gs1Marked = Gs1SymbologyIdentifiers.Contains(code[..3], StringComparer.Ordinal);
                code = code[3..];
            }

            if (code.Length > 0 && code[0] == GroupSeparator)
            {
                gs1Marked = true;
                code = code.TrimStart(GroupSeparator);
            }

            return code.Trim();
        }

        private static bool TryReadSscc(string code, out string sscc)
        {
            sscc = string.Empty;
            if (code.Length == Gs1Util.SsccLength && Gs1Util.HasValidCheckDigit(code))
            {
                sscc = code;
            }
            else if (code.Length == Gs1Util.SsccLength + 2 && code.StartsWith("00", StringComparison.Ordinal) && Gs1Util.HasValidCheckDigit(code[2..]))
            {
                sscc = code[2..];
            }

            return sscc.Length > 0;
        }

        /// <summary>
        /// Bracketed AIs, or AI 01/02 followed by a GTIN-14 with a valid check digit, or AI 00 followed by an
        /// SSCC and more data.
        /// </summary>
        private static bool LooksLikeGs1(string code)
        {
            if (code.StartsWith('(') && code.Length > 3 && char.IsAsciiDigit(code[1]) && code.IndexOf(')') is > 2 and < 6)
            {
                return true;
            }

            if ((code.StartsWith("01", StringComparison.Ordinal) || code.StartsWith("02", StringComparison.Ordinal))
                && code.Length >= 16 && Gs1Util.HasValidCheckDigit(code[2..16]))
            {
                return true;
            }

            return code.StartsWith("00", StringComparison.Ordinal) && code.Length > 20 && Gs1Util.HasValidCheckDigit(code[2..20]);
        }

        private static bool TryReadBoxQr(string code, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out BarcodeBoxQrData? data)
        {
            data = null;
            string[] parts = code.Split('|');
            if (parts.Length != 3 || !IsGtin(parts[0].Trim()))
            {
                return false;
            }

            string date = parts[2].Trim();
            DateTime? bestBefore = Gs1Util.ParseDate(date);
            if (date.Length > 0 && bestBefore is null)
            {
                return false;
            }

            data = new BarcodeBoxQrData
            {
                Gtin = parts[0].Trim(),
                LotCode = string.IsNullOrWhiteSpace(parts[1]) ? null : parts[1].Trim(),
                BestBeforeDate = bestBefore,
            };
            return true;
        }

        private static bool IsLpn(string code) =>
            code.Length > 3 && code.StartsWith("LPN", StringComparison.OrdinalIgnoreCase) && code[3..].All(char.IsAsciiDigit);

        /// <summary>GTIN-8, -12, -13 or -14 with a valid check digit.</summary>
        private static bool IsGtin(string code) => code.Length is 8 or 12 or 13 or 14 && Gs1Util.HasValidCheckDigit(code);

        private static bool SameGtin(string? a, string? b) =>
            !string.IsNullOrWhiteSpace(a) && !string.IsNullOrWhiteSpace(b) && a.Trim().PadLeft(14, '0') == b.Trim().PadLeft(14, '0');

        private static BarcodeGs1Data SsccOnly(string sscc) => new() { Sscc = sscc };

        private async Task<BarcodeParseResult> ResolveSsccAsync(BarcodeParseResult result, string sscc)
        {
            if (await FindHandlingUnitAsync(sscc) is { } handlingUnit)
            {
                result.BarcodeType = BarcodeType.HandlingUnit;
                result.HandlingUnitId = handlingUnit.Id;
                return result;
            }

            result.BarcodeType = BarcodeType.Gs1;
            result.Gs1Data = SsccOnly(sscc);
            return result;
        }

        private async Task<HandlingUnit?> FindHandlingUnitAsync(string labelCode)
        {
            HandlingUnit? handlingUnit = await _handlingUnitService.FindByLabelCodeAsync(labelCode);
            return handlingUnit?.Id is null ? null : handlingUnit;
        }

        /// <summary>The AI values of a GS1 element string; null when the encoder cannot read it.</summary>
        private async Task<BarcodeGs1Data?> ParseGs1Async(string code)
        {
            await InitializeAsync();
            Dictionary<string, string> elements = await _gs1Encoder.TryParseDataStr(code);
            if (elements is null || elements.Count == 0)
            {
                return null;
            }

            string? Get(string ai) => elements.TryGetValue(ai, out string? value) && !string.IsNullOrWhiteSpace(value) ? value.Trim() : null;
            int? GetInt(string ai) => int.TryParse(Get(ai), NumberStyles.None, CultureInfo.InvariantCulture, out int value) ? value : null;

            return new BarcodeGs1Data
            {
                Sscc = Get("00"),
                Gtin = Get("01"),
                ContentGtin = Get("02"),
                BatchOrLot = Get("10"),
                BestBeforeDate = Gs1Util.ParseDate(Get("15")) ?? Gs1Util.ParseDate(Get("17")),
                VariableCount = GetInt("30"),
                TradeItemCount = GetInt("37"),
            };
        }

        /// <summary>Matches a GTIN to a packaging of the company's products, else to a product barcode.</summary>
        private async Task<bool> MatchOwnGtinAsync(BarcodeParseResult result, string? gtin)
        {
            if (string.IsNullOrWhiteSpace(gtin))
            {
                return false;
            }

            return await MatchPackagingGtinAsync(result, gtin) || SetProduct(result, await _productService.FindByBarcodeAsync(gtin));
        }

        private async Task<bool> MatchPackagingGtinAsync(BarcodeParseResult result, string gtin)
        {
            Product? product = await _productService.FindByPackagingGTINAsync(gtin);
            if (!SetProduct(result, product))
            {
                return false;
            }

            result.ProductPackagingId = product!.ProductPackagings.FirstOrDefault(p => SameGtin(p.GTIN, gtin))?.Id;
            return true;
        }

        private static bool SetProduct(BarcodeParseResult result, Product? product)
        {
            if (product?.Id is null)
            {
                return false;
            }

            result.ProductId = product.Id;
            return true;
        }

        private async Task<bool> MatchSupplierGtinAsync(BarcodeParseResult result, Guid? supplierId, string gtin) =>
            supplierId is not null && SetProduct(result, await _productService.FindBySupplierGTINAsync(supplierId.Value, gtin));

        /// <summary>A plain code: a packaging GTIN, a product barcode or a product reference (code).</summary>
        private async Task MatchOwnProductCodeAsync(BarcodeParseResult result, string code)
        {
            bool found = (IsGtin(code) && await MatchPackagingGtinAsync(result, code))
                || SetProduct(result, await _productService.FindByBarcodeAsync(code))
                || SetProduct(result, await _productService.FindByReferenceAsync(code));
            result.BarcodeType = found ? BarcodeType.Product : BarcodeType.Unknown;
        }
    }
}
