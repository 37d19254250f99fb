/*
 * Describes a location that can sit under a parent location, with flags for default, active and
 * holding stock; new locations start active.
 */
namespace Shared.Common.Entities
{
    public class Location
    {
        public Guid? Id { get; set; }
        public string? Code { get; set; }
        public string? Name { get; set; }
        public Guid? ParentId { get; set; }
        public Location? Parent { get; set; }
        public bool IsDefault { get; set; }
        public bool IsActive { get; set; } = true;
        public bool HasStock { get; set; }
    }
}
