/*
 * Carries an optional pending-orders criterion for customer queries.
 */
namespace Shared.Common.Filters
{
    public class CustomerFilter
    {
        public bool? HasPendingOrders { get; set; }
    }
}
