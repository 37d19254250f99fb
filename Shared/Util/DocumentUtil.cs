using Shared.Common.Entities;
using Shared.Common.Enums;
using Shared.Common.Models;
using Shared.Common.ValueObjects;
using Shared.Interfaces;

namespace Shared.Util
{
    /// <summary>Navigation paths to load with a document, and the handling units its lines are packed into.</summary>
    public static class DocumentUtil
    {
        /// <summary>What the document list shows.</summary>
        public static readonly string[] PdaListIncludes =
        [
            "DocumentType",
            "DocumentStatus",
            "Customer",
            "Supplier",
            "OriginLocation",
            "DestinationLocation",
        ];

        /// <summary>A document with its header and its lines' products and units (used to copy order lines).</summary>
        public static readonly string[] DocumentIncludes =
        [
            "DocumentType",
            "DocumentStatus",
            "Series",
            "Customer",
            "Customer.CustomerAddresses",
            "DeliveryCustomerAddress",
            "Supplier",
            "OriginLocation",
            "DestinationLocation",
            "Carrier",
            "Driver",
            "Vehicle",
            "DocumentLines",
            "DocumentLines.Product",
            "DocumentLines.UOM",
            "DocumentLines.MainUOM",
        ];

        /// <summary>The document being edited: as <see cref="DocumentIncludes"/> plus product details and the allocations.</summary>
        public static readonly string[] ExtendedIncludes =
        [
            .. DocumentIncludes,
            "Supplier.SupplierProductTypes",
            "Supplier.EggProducerSites",
            "DocumentLines.Product.UOM",
            "DocumentLines.Product.ProductType",
            "DocumentLines.Product.StockTrackingType",
            "DocumentLines.Product.EggProductionSystem",
            "DocumentLines.Product.ProductUoms",
            "DocumentLines.Product.ProductUoms.UOM",
            "DocumentLines.Product.ProductPackagings",
            "DocumentLines.DocumentLineAllocations",
            "DocumentLines.DocumentLineAllocations.Product",
            "DocumentLines.DocumentLineAllocations.Product.ProductType",
            "DocumentLines.DocumentLineAllocations.Product.StockTrackingType",
            "DocumentLines.DocumentLineAllocations.Product.EggProductionSystem",
            "DocumentLines.DocumentLineAllocations.Product.ProductUoms",
            "DocumentLines.DocumentLineAllocations.Product.ProductUoms.UOM",
            "DocumentLines.DocumentLineAllocations.Product.ProductPackagings",
            "DocumentLines.DocumentLineAllocations.UOM",
            "DocumentLines.DocumentLineAllocations.Lot",
            "DocumentLines.DocumentLineAllocations.Lot.LotType",
            "DocumentLines.DocumentLineAllocations.Lot.Series",
            "DocumentLines.DocumentLineAllocations.Lot.EggProductionSystem",
            "DocumentLines.DocumentLineAllocations.ProductPackaging",
            "DocumentLines.DocumentLineAllocations.OriginLocation",
            "DocumentLines.DocumentLineAllocations.DestinationLocation",
            "DocumentLines.DocumentLineAllocations.OriginHandlingUnit",
            "DocumentLines.DocumentLineAllocations.DestinationHandlingUnit",
            "DocumentLines.DocumentLineAllocations.DestinationHandlingUnit.HandlingUnitType",
            "DocumentLines.DocumentLineAllocations.DestinationHandlingUnit.PackSpec",
        ];

        /// <summary>
        /// Creates and saves a new handling unit of the given type for the document's lines. Its identifier is
        /// an SSCC (see <see cref="OfflineShipmentUtil.TryCreateSsccCodeAsync"/>) when the company has a GS1
        /// prefix, otherwise an LPN ("LPN" + the next LPN number, 10 digits). Documents whose goods leave the
        /// company (outgoing / external) must get an SSCC, so there a missing GS1 prefix is an error.
        /// </summary>
        public static async Task<OperationResult<HandlingUnit>> TryCreateHandlingUnitAsync(
            DocumentModel documentModel,
            Company company,
            Guid handlingUnitTypeId,
            ISequenceCounterService sequenceCounterService,
            IHandlingUnitService handlingUnitService)
        {
            OperationType? operationType = documentModel?.DocumentType?.OperationType;
            bool needsSscc = operationType == OperationType.Outgoing || operationType == OperationType.External;
            bool hasGs1Prefix = !string.IsNullOrWhiteSpace(company?.GS1CompanyPrefix);

            var handlingUnit = new HandlingUnit
            {
                HandlingUnitTypeId = handlingUnitTypeId,
                CreatedAt = DateTime.UtcNow,
            };

            if (hasGs1Prefix || needsSscc)
            {
                OperationResult<string> sscc = await OfflineShipmentUtil.TryCreateSsccCodeAsync(company!, sequenceCounterService);
                if (!sscc.Ok)
                {
                    return OperationResult<HandlingUnit>.Failure([.. sscc.Errors]);
                }

                handlingUnit.HandlingUnitIdentifier = sscc.Value;
                handlingUnit.HandlingUnitIdentifierScheme = HandlingUnitIdentifierScheme.Sscc;
            }

            try
            {
                if (handlingUnit.HandlingUnitIdentifier is null)
                {
                    long number = await sequenceCounterService.GetNextLpnNumberAsync();
                    handlingUnit.HandlingUnitIdentifier = CreateLpn(number);
                    handlingUnit.HandlingUnitIdentifierScheme = HandlingUnitIdentifierScheme.Lpn;
                }

                handlingUnit.Id = await handlingUnitService.SaveAsync(handlingUnit);
                return OperationResult<HandlingUnit>.Success(handlingUnit);
            }
            catch (Exception ex)
            {
                return OperationResult<HandlingUnit>.Failure($"Erro ao criar a palete: {ex.Message}");
            }
        }

        /// <summary>An LPN label code: "LPN" + the number padded to 10 digits, e.g. "LPN0000000042".</summary>
        private static string CreateLpn(long number) => $"LPN{number:D10}";
    }
}
