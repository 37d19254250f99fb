/*
 * Carries optional lot criteria: product and code.
 */
namespace Shared.Common.Filters
{
    public class LotFilter
    {
        public Guid? ProductId { get; set; }
        public string? Code { get; set; }
    }
}
