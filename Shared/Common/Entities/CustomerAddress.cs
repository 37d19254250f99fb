/*
 * Single customer address linked to its customer by CustomerId.
 */
namespace Shared.Common.Entities
{
    public class CustomerAddress
    {
        public Guid? Id { get; set; }
        public Guid? CustomerId { get; set; }
        public string? Address { get; set; }
    }
}
