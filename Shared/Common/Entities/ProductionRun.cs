/*
 * Describes a numbered production run on a terminal and egg grader with its status, and the lists
 * of supplies and products that belong to it; both lists start empty.
 */
namespace Shared.Common.Entities
{
    public class ProductionRun
    {
        public Guid? Id { get; set; }
        public int Number { get; set; }
        public Guid? TerminalId { get; set; }
        public Guid? EggGraderId { get; set; }
        public EggGrader? EggGrader { get; set; }
        public Guid? ProductionRunStatusId { get; set; }
        public ProductionRunStatus? ProductionRunStatus { get; set; }
        public List<ProductionRunSupply> ProductionRunSupplies { get; set; } = [];
        public List<ProductionRunProduct> ProductionRunProducts { get; set; } = [];
    }
}
