/*
 * Holds an egg grader's id, code, name and its packing-centre location.
 */
namespace Shared.Common.Entities
{
    public class EggGrader
    {
        public Guid? Id { get; set; }
        public string? Code { get; set; }
        public string? Name { get; set; }
        public Guid? PackingCenterLocationId { get; set; }
        public Location? PackingCenterLocation { get; set; }
    }
}
