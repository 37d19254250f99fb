/*
 * Holds a production run status's id, code and name.
 */
namespace Shared.Common.Entities
{
    public class ProductionRunStatus
    {
        public Guid? Id { get; set; }
        public string? Code { get; set; }
        public string? Name { get; set; }
    }
}
