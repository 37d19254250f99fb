/*
 * Carries optional product criteria: ids to exclude, product types and stock.
 */
namespace Shared.Common.Filters
{
    public class ProductFilter
    {
        public List<Guid>? ExcludedIds { get; set; }
        public List<Guid>? ProductTypeIds { get; set; }
        public bool? HasStock { get; set; }
    }
}
