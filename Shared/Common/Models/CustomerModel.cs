/*
 * Wraps a customer entity for binding, exposing id and name read-only while keeping code and
 * addresses aside so GetEntity can rebuild the entity.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Shared.Common.Entities;

namespace Shared.Common.Models
{
    public class CustomerModel : ObservableObject
    {
        private readonly string? _code;
        private readonly List<CustomerAddress> _customerAddresses;

        public CustomerModel(Customer customer)
        {
            Id = customer.Id;
            Name = customer.Name;
            _code = customer.Code;
            // Copies the address list so later changes to the entity's list do not reach the
            // model; a null list becomes empty.
            _customerAddresses = customer.CustomerAddresses is null ? [] : [.. customer.CustomerAddresses];
        }

        public Guid? Id { get; }

        public string? Name { get; }

        public Customer GetEntity()
        {
            return new Customer
            {
                Id = Id,
                Code = _code,
                Name = Name,
                CustomerAddresses = [.. _customerAddresses],
            };
        }
    }
}
