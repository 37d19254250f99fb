/*
 * Wraps a Product entity for data binding and works out the units a document line can be counted
 * in. The constructor copies the product's units into a list of its own, wraps each packaging in a
 * ProductPackagingModel, and builds the unit options once from those. The default units are taken
 * from the entity's unit objects, or else looked up by id among the product's own units. GetEntity
 * builds a new Product from the wrapped entity, the copied unit list and the packaging models.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Shared.Common.Entities;

namespace Shared.Common.Models
{
    public class ProductModel : ObservableObject
    {
        private readonly Product _product;
        private decimal _currentStock;

        public ProductModel()
            : this(new Product())
        {
        }

        public ProductModel(Product product)
        {
            _product = product;
            // The spread makes a new list, so adding to or removing from ProductUoms later leaves
            // the entity's own collection unchanged.
            ProductUoms = product.ProductUoms is null ? [] : [.. product.ProductUoms];
            ProductPackagings = new ObservableCollection<ProductPackagingModel>(
                (product.ProductPackagings ?? []).Select(pp => new ProductPackagingModel(pp)));

            // The factories get a product holding only the unit fields, the copied unit list, and
            // an empty packaging list in place of a null one.
            var normalized = new Product
            {
                UOM = product.UOM,
                UOMId = product.UOMId,
                ProductUoms = ProductUoms,
                ProductPackagings = product.ProductPackagings ?? [],
            };
            UnitOptions = UomOptionFactory.BuildUnitOptions(normalized);
            // AllOptions begins with the same option objects as UnitOptions, so a purchase unit is
            // also found among the sales units. Both lists are built only here and do not follow
            // later changes to ProductUoms.
            AllOptions = [.. UnitOptions, .. UomOptionFactory.BuildPackagingOptions(normalized)];

            // These lines must stay below the assignment of ProductUoms, because ResolveUom
            // searches it.
            UomFrom = product.UOM ?? ResolveUom(product.UOMId);
            PurchaseUomFrom = product.PurchaseUOM ?? ResolveUom(product.PurchaseUOMId);
            SalesUomFrom = product.SalesUOM ?? ResolveUom(product.SalesUOMId);
            RequiresUomFrom = product.RequisitionUOM ?? ResolveUom(product.RequisitionUOMId);
        }

        public Guid? Id => _product.Id;

        public string? Code => _product.Code;

        public string? Name => _product.Name;

        /// <summary>The product's base unit.</summary>
        public UOM? UomFrom { get; }

        /// <summary>Default unit for purchases (incoming documents); null when the product has none.</summary>
        public UOM? PurchaseUomFrom { get; }

        /// <summary>Default unit for sales (outgoing documents); null when the product has none.</summary>
        public UOM? SalesUomFrom { get; }

        /// <summary>Unit the product is ordered in (requisitions); null when the product has none.</summary>
        public UOM? RequiresUomFrom { get; }

        public StockTrackingType? StockTrackingType => _product.StockTrackingType;

        public ProductType? ProductType => _product.ProductType;

        public ObservableCollection<ProductPackagingModel>? ProductPackagings { get; }

        public List<ProductUom> ProductUoms { get; }

        /// <summary>Stock shown in the product search, filled in by the page.</summary>
        public decimal CurrentStock
        {
            get => _currentStock;
            set => SetProperty(ref _currentStock, value);
        }

        /// <summary>Plain units: the base unit first, then the other ProductUoms.</summary>
        internal IReadOnlyList<UomOption> UnitOptions { get; }

        /// <summary>Plain units followed by one option per packaging.</summary>
        internal IReadOnlyList<UomOption> AllOptions { get; }

        /// <summary>
        /// Only the fields listed here are carried over; CurrentStock and the option lists are not.
        /// Packagings come from the current models, so edits made through them are kept.
        /// </summary>
        public Product GetEntity()
        {
            return new Product
            {
                Id = _product.Id,
                Code = _product.Code,
                Name = _product.Name,
                Barcode = _product.Barcode,
                UOMId = _product.UOMId,
                UOM = _product.UOM,
                PurchaseUOMId = _product.PurchaseUOMId,
                PurchaseUOM = _product.PurchaseUOM,
                SalesUOMId = _product.SalesUOMId,
                SalesUOM = _product.SalesUOM,
                RequisitionUOMId = _product.RequisitionUOMId,
                RequisitionUOM = _product.RequisitionUOM,
                ProductTypeId = _product.ProductTypeId,
                ProductType = _product.ProductType,
                StockTrackingTypeId = _product.StockTrackingTypeId,
                StockTrackingType = _product.StockTrackingType,
                EggProductionSystemId = _product.EggProductionSystemId,
                EggProductionSystem = _product.EggProductionSystem,
                ProductUoms = [.. ProductUoms],
                ProductPackagings = ProductPackagings is null ? [] : [.. ProductPackagings.Select(pp => pp.GetEntity())],
            };
        }

        /// <summary>A unit named only by id is looked up among the product's own units.</summary>
        private UOM? ResolveUom(Guid? uomId)
        {
            if (uomId is null)
            {
                return null;
            }
            if (_product.UOM?.Id == uomId)
            {
                return _product.UOM;
            }
            // An entry matches on its UOM's id, else on UOMId, but the UOM object is returned. So
            // an entry with UOMId set and UOM null matches and still yields null.
            return ProductUoms.FirstOrDefault(pu => (pu.UOM?.Id ?? pu.UOMId) == uomId)?.UOM;
        }
    }
}
