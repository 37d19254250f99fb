/*
 * Carries optional location criteria: stock, parent, root and active flags, and ids to exclude.
 */
namespace Shared.Common.Filters
{
    public class LocationFilter
    {
        public bool? HasStock { get; set; }
        public Guid? ParentId { get; set; }
        public bool? IsRoot { get; set; }
        public bool? IsActive { get; set; }
        public List<Guid>? ExcludedIds { get; set; }
    }
}
