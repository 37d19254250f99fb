/*
 * Company record with a name, GS1 company prefix and VAT number.
 */
namespace Shared.Common.Entities
{
    public class Company
    {
        public Guid? Id { get; set; }
        public string? Name { get; set; }
        public string? GS1CompanyPrefix { get; set; }
        public string? VatNumber { get; set; }
    }
}
