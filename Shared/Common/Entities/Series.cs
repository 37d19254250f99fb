/*
 * Holds a series' id, code and name.
 */
namespace Shared.Common.Entities
{
    public class Series
    {
        public Guid? Id { get; set; }
        public string? Code { get; set; }
        public string? Name { get; set; }
    }
}
