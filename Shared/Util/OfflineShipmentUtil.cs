using Shared.Common.Entities;
using Shared.Interfaces;

namespace Shared.Util
{
    /// <summary>Navigation paths to load with an offline shipment, and its SSCC codes.</summary>
    public static class OfflineShipmentUtil
    {
        /// <summary>What the offline shipment list shows: customer and origin.</summary>
        public static readonly string[] PdaListIncludes =
        [
            "Customer",
            "OriginLocation",
        ];

        /// <summary>The offline shipment being edited: header, lines and allocations with their products.</summary>
        public static readonly string[] Includes =
        [
            "Customer",
            "OriginLocation",
            "Carrier",
            "OriginDocument",
            "OfflineShipmentLines",
            "OfflineShipmentLines.Product",
            "OfflineShipmentLines.Product.UOM",
            "OfflineShipmentLines.Product.ProductType",
            "OfflineShipmentLines.Product.StockTrackingType",
            "OfflineShipmentLines.Product.EggProductionSystem",
            "OfflineShipmentLines.Product.ProductUoms",
            "OfflineShipmentLines.Product.ProductUoms.UOM",
            "OfflineShipmentLines.Product.ProductPackagings",
            "OfflineShipmentLines.UOM",
            "OfflineShipmentLines.MainUOM",
            "OfflineShipmentLines.OfflineShipmentLineAllocations",
            "OfflineShipmentLines.OfflineShipmentLineAllocations.Product",
            "OfflineShipmentLines.OfflineShipmentLineAllocations.Product.ProductType",
            "OfflineShipmentLines.OfflineShipmentLineAllocations.Product.StockTrackingType",
            "OfflineShipmentLines.OfflineShipmentLineAllocations.Product.ProductPackagings",
            "OfflineShipmentLines.OfflineShipmentLineAllocations.UOM",
            "OfflineShipmentLines.OfflineShipmentLineAllocations.ProductPackaging",
        ];

        /// <summary>
        /// A new SSCC from the company's GS1 prefix and the next SSCC serial of the sequence counter (see
        /// <see cref="Gs1Util.CreateSscc"/>, extension digit <see cref="Gs1Util.SsccExtensionDigit"/>).
        /// </summary>
        public static async Task<OperationResult<string>> TryCreateSsccCodeAsync(Company company, ISequenceCounterService sequenceCounterService)
        {
            if (string.IsNullOrWhiteSpace(company?.GS1CompanyPrefix))
            {
                return OperationResult<string>.Failure("A empresa não tem prefixo GS1 definido: não é possível criar o SSCC");
            }

            try
            {
                long serial = await sequenceCounterService.GetNextSsccNumberAsync();
                return OperationResult<string>.Success(Gs1Util.CreateSscc(Gs1Util.SsccExtensionDigit, company.GS1CompanyPrefix, serial));
            }
            catch (Exception ex)
            {
                return OperationResult<string>.Failure($"Erro ao criar o SSCC: {ex.Message}");
            }
        }
    }
}
