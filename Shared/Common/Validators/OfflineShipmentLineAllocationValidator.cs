/*
 * Checks one offline shipment allocation for its product, unit, a positive quantity and, for a
 * lot-tracked product, a lot code; each reference is present through either its navigation or its
 * Id.
 */
using Shared.Common.Entities;

namespace Shared.Common.Validators
{
    /// <summary>An allocation needs its product, a unit, a quantity above zero and, for a lot-tracked product, a lot code.</summary>
    public class OfflineShipmentLineAllocationValidator : ValidatorBase<OfflineShipmentLineAllocation>
    {
        protected override IEnumerable<ValidationFailure> GetFailures(OfflineShipmentLineAllocation allocation)
        {
            if (allocation.Product is null && allocation.ProductId is null)
            {
                yield return new ValidationFailure(nameof(OfflineShipmentLineAllocation.Product), "Produto não definido");
            }

            if (allocation.UOM is null && allocation.UOMId is null)
            {
                yield return new ValidationFailure(nameof(OfflineShipmentLineAllocation.UOM), "Unidade não definida");
            }

            // Zero and negative quantities both fail.
            if (allocation.Quantity <= 0)
            {
                yield return new ValidationFailure(nameof(OfflineShipmentLineAllocation.Quantity), "A quantidade tem de ser maior que zero");
            }

            // The lot rule needs the Product navigation with its StockTrackingType loaded; with
            // only ProductId set it is skipped. The code match is exact and case-sensitive.
            if (allocation.Product?.StockTrackingType?.Code == "lot" && string.IsNullOrWhiteSpace(allocation.LotCode))
            {
                yield return new ValidationFailure(nameof(OfflineShipmentLineAllocation.LotCode), "Lote não definido");
            }
        }
    }
}
