/*
 * Holds a producer site's code and its supplier's id.
 */
namespace Shared.Common.Entities
{
    public class EggProducerSite
    {
        public Guid? Id { get; set; }
        public Guid? SupplierId { get; set; }
        public string? Code { get; set; }
    }
}
