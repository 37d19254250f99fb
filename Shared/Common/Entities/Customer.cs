/*
 * Customer record whose address list starts empty, never null.
 */
namespace Shared.Common.Entities
{
    public class Customer
    {
        public Guid? Id { get; set; }
        public string? Code { get; set; }
        public string? Name { get; set; }
        public List<CustomerAddress> CustomerAddresses { get; set; } = [];
    }
}
