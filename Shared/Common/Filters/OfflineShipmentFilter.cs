/*
 * Carries an optional list of offline shipment status codes to match.
 */
using Shared.Common.Enums;

namespace Shared.Common.Filters
{
    public class OfflineShipmentFilter
    {
        public List<OfflineShipmentStatusCode>? OfflineShipmentStatusCodes { get; set; }
    }
}
