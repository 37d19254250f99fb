/*
 * Carries optional supplier criteria: product types and pending requests.
 */
namespace Shared.Common.Filters
{
    public class SupplierFilter
    {
        public List<Guid>? ProductTypeIds { get; set; }
        public bool? HasPendingRequests { get; set; }
    }
}
