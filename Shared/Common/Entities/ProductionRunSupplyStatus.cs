/*
 * Holds a status for production run supplies by id, code and name.
 */
namespace Shared.Common.Entities
{
    public class ProductionRunSupplyStatus
    {
        public Guid? Id { get; set; }
        public string? Code { get; set; }
        public string? Name { get; set; }
    }
}
