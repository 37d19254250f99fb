/*
 * Holds a read-only view of a production run: its id, number, grader, and list copies of its
 * supplies and products, with a null list becoming empty. PackagingProduct picks the run product
 * whose state code is "inProgress", otherwise the first product, and null when there are none.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Shared.Common.Entities;

namespace Shared.Common.Models
{
    public class ProductionRunModel : ObservableObject
    {
        public ProductionRunModel(ProductionRun productionRun)
        {
            Id = productionRun.Id;
            Number = productionRun.Number;
            EggGrader = productionRun.EggGrader;
            // The spread builds a new list, so adding or removing items here leaves the entity's
            // collection untouched; the item objects are shared.
            ProductionRunSupplies = productionRun.ProductionRunSupplies is null ? [] : [.. productionRun.ProductionRunSupplies];
            ProductionRunProducts = productionRun.ProductionRunProducts is null ? [] : [.. productionRun.ProductionRunProducts];
        }

        public Guid? Id { get; }

        public int Number { get; }

        public EggGrader? EggGrader { get; }

        public List<ProductionRunSupply> ProductionRunSupplies { get; }

        public List<ProductionRunProduct> ProductionRunProducts { get; }

        /// <summary>The product the run is packing: the one in progress, else the first of the run.</summary>
        public ProductionRunProduct? PackagingProduct =>
            ProductionRunProducts.FirstOrDefault(p => p.ProductionState?.Code == "inProgress")
            ?? ProductionRunProducts.FirstOrDefault();
    }
}
