/*
 * Holds a product type's id, code and name, plus the fixed id of the packaged-egg type.
 */
namespace Shared.Common.Entities
{
    public class ProductType
    {
        public static readonly Guid PackagedEggId = new("a7000000-0000-4000-8000-000000000001");

        public Guid? Id { get; set; }
        public string? Code { get; set; }
        public string? Name { get; set; }
    }
}
