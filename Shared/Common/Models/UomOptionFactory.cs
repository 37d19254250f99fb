using Shared.Common.Entities;

namespace Shared.Common.Models
{
    /// <summary>Builds and searches the unit options of a product and converts line quantities.</summary>
    internal static class UomOptionFactory
    {
        /// <summary>
        /// Unit options: the product's base UOM (factor 1) first, then each ProductUom not already listed.
        /// </summary>
        public static List<UomOption> BuildUnitOptions(Product product)
        {
            var options = new List<UomOption>();
            var baseProductUom = product.ProductUoms.FirstOrDefault(pu => pu.UOMId != null && pu.UOMId == (product.UOM?.Id ?? product.UOMId));
            if (product.UOM is not null || baseProductUom?.UOM is not null)
            {
                options.Add(new UomOption(product.UOM ?? baseProductUom!.UOM, 1m, baseProductUom?.AutoPack ?? false));
            }

            foreach (var productUom in product.ProductUoms)
            {
                var uomId = productUom.UOM?.Id ?? productUom.UOMId;
                if (productUom.UOM is null || options.Any(o => o.Uom?.Id == uomId))
                {
                    continue;
                }
                options.Add(new UomOption(productUom.UOM, Factor(productUom.ToBaseFactor), productUom.AutoPack));
            }
            return options;
        }

        /// <summary>
        /// Packaging options: a packaging is counted in its base UOM (ProductPackaging.BaseUoMId names a
        /// ProductUom, or the UOM itself), with that unit's factor.
        /// </summary>
        public static List<UomOption> BuildPackagingOptions(Product product)
        {
            var options = new List<UomOption>();
            foreach (var packaging in product.ProductPackagings)
            {
                var productUom = product.ProductUoms.FirstOrDefault(pu => pu.Id != null && pu.Id == packaging.BaseUoMId)
                    ?? product.ProductUoms.FirstOrDefault(pu => pu.UOMId != null && pu.UOMId == packaging.BaseUoMId);
                if (productUom is not null)
                {
                    options.Add(new UomOption(productUom.UOM, Factor(productUom.ToBaseFactor), productUom.AutoPack, packaging.Id));
                }
                else if (product.UOM is not null)
                {
                    options.Add(new UomOption(product.UOM, 1m, false, packaging.Id));
                }
            }
            return options;
        }

        /// <summary>
        /// The option of a UOM: the one of the same packaging first, then the plain unit, then any.
        /// </summary>
        public static UomOption? Find(IEnumerable<UomOption> options, Guid? uomId, Guid? productPackagingId)
        {
            if (uomId is null)
            {
                return null;
            }
            var ofUom = options.Where(o => o.Uom?.Id == uomId).ToList();
            return ofUom.FirstOrDefault(o => o.ProductPackagingId == productPackagingId)
                ?? ofUom.FirstOrDefault(o => o.ProductPackagingId is null)
                ?? ofUom.FirstOrDefault();
        }

        /// <summary>A zero or negative factor would break the conversions; it counts as 1.</summary>
        public static decimal Factor(decimal factor)
        {
            return factor > 0 ? factor : 1m;
        }

        /// <summary>
        /// Line quantity from its allocations: each allocation quantity is taken to base units with its
        /// own option's factor (an allocation without an option counts in the line's unit) and divided by
        /// the line's factor, e.g. 2 allocations of 6 units (factor 1) on a dozen line (factor 12) give 1.
        /// </summary>
        public static decimal SumInLineUnit(decimal lineFactor, IEnumerable<(decimal Quantity, UomOption? Option)> allocations)
        {
            lineFactor = Factor(lineFactor);
            var baseQuantity = allocations.Sum(a => a.Quantity * (a.Option is null ? lineFactor : Factor(a.Option.ToBaseFactor)));
            return Math.Round(baseQuantity / lineFactor, 6);
        }
    }
}
