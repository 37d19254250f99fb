/*
 * Requires a customer and an origin location on an offline shipment, each present through either
 * its navigation or its Id.
 */
using Shared.Common.Entities;

namespace Shared.Common.Validators
{
    /// <summary>An offline shipment needs its customer and the location the goods leave from.</summary>
    public class OfflineShipmentValidator : ValidatorBase<OfflineShipment>
    {
        protected override IEnumerable<ValidationFailure> GetFailures(OfflineShipment offlineShipment)
        {
            if (offlineShipment.Customer is null && offlineShipment.CustomerId is null)
            {
                yield return new ValidationFailure(nameof(OfflineShipment.Customer), "Cliente não definido");
            }

            if (offlineShipment.OriginLocation is null && offlineShipment.OriginLocationId is null)
            {
                yield return new ValidationFailure(nameof(OfflineShipment.OriginLocation), "Local de origem não definido");
            }
        }
    }
}
