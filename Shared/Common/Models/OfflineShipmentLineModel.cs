/*
 * Wraps an OfflineShipmentLine entity and its allocations for editing. The entity constructor
 * copies the line, wraps each allocation, and resolves the line's unit either as the product's
 * matching option or as an option built from the stored numerator over denominator. The line's
 * Quantity is a plain property that RecalculateQuantity overwrites with the allocations' total,
 * converted into the line's unit through LineFactor. GetEntity writes everything back and derives
 * the main unit and the conversion from the product and the selected option when these exist,
 * falling back to the stored values otherwise.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Shared.Common.Entities;

namespace Shared.Common.Models
{
    public class OfflineShipmentLineModel : ObservableObject
    {
        /// <summary>
        /// These fields come only from the entity and are written back unchanged. The exception is
        /// the main unit and the conversion, which GetEntity may replace with values derived from
        /// the product and the selected option.
        /// </summary>
        private readonly Guid? _id;
        private readonly Guid? _offlineShipmentId;
        private readonly short _lineNumber;
        private readonly string? _description;
        private readonly Guid? _mainUomId;
        private readonly UOM? _mainUom;
        /// <summary>
        /// The 1/1 default means a model built with the parameterless constructor gets a
        /// StoredFactor computed from 1 / 1, with no division by zero.
        /// </summary>
        private readonly decimal _uomToMainNumerator = 1;
        private readonly decimal _uomToMainDenominator = 1;
        private readonly Guid? _originDocumentId;
        private readonly Guid? _originDocumentLineId;
        private ProductModel? _product;
        private Guid? _productId;
        private decimal _orderedQuantity;
        private decimal _quantity;
        private UOM? _uom;
        private Guid? _uomId;
        private UomOption? _selectedUomOption;

        public OfflineShipmentLineModel()
        {
        }

        public OfflineShipmentLineModel(OfflineShipmentLine offlineShipmentLine)
        {
            _id = offlineShipmentLine.Id;
            _offlineShipmentId = offlineShipmentLine.OfflineShipmentId;
            _lineNumber = offlineShipmentLine.LineNumber;
            _description = offlineShipmentLine.Description;
            _mainUomId = offlineShipmentLine.MainUOMId;
            _mainUom = offlineShipmentLine.MainUOM;
            _uomToMainNumerator = offlineShipmentLine.UOMToMainNumerator;
            _uomToMainDenominator = offlineShipmentLine.UOMToMainDenominator;
            _originDocumentId = offlineShipmentLine.OriginDocumentId;
            _originDocumentLineId = offlineShipmentLine.OriginDocumentLineId;
            _product = offlineShipmentLine.Product is null ? null : new ProductModel(offlineShipmentLine.Product);
            _productId = offlineShipmentLine.ProductId ?? offlineShipmentLine.Product?.Id;
            _orderedQuantity = offlineShipmentLine.OrderedQuantity;
            _quantity = offlineShipmentLine.Quantity;
            _uom = offlineShipmentLine.UOM;
            _uomId = offlineShipmentLine.UOMId ?? offlineShipmentLine.UOM?.Id;
            // The line's unit is its product's option of that UOM; without one the line keeps its own
            // stored conversion.
            _selectedUomOption = UomOptionFactory.Find(SalesUomOptions, _uomId, null)
                ?? (_uom is null ? null : new UomOption(_uom, StoredFactor));

            // A null allocation list becomes an empty collection. This replaces the collection
            // created by the property initializer.
            OfflineShipmentLineAllocations = new ObservableCollection<OfflineShipmentLineAllocationModel>(
                (offlineShipmentLine.OfflineShipmentLineAllocations ?? []).Select(a => new OfflineShipmentLineAllocationModel(a)));
        }

        /// <summary>Setting the product also refreshes the unit options.</summary>
        public ProductModel? Product
        {
            get => _product;
            set
            {
                // Only a real change refreshes the id and announces SalesUomOptions; the selected
                // option and UOM are kept as they are.
                if (SetProperty(ref _product, value))
                {
                    _productId = value?.Id;
                    OnPropertyChanged(nameof(SalesUomOptions));
                }
            }
        }

        public UOM? UOM
        {
            get => _uom;
            // The setter is private, so UOM changes only through SelectedUomOption or the
            // constructor.
            private set
            {
                if (SetProperty(ref _uom, value))
                {
                    _uomId = value?.Id;
                }
            }
        }

        /// <summary>Units a sale is counted in: plain units (base unit first), then one per packaging.</summary>
        public IReadOnlyList<UomOption> SalesUomOptions => _product?.AllOptions ?? [];

        /// <summary>The line's unit; choosing one also sets UOM (null keeps the current UOM).</summary>
        public UomOption? SelectedUomOption
        {
            get => _selectedUomOption;
            set
            {
                // No guard against the current UOM is needed here, because the UOM setter never
                // sets the option back. SetProperty also ignores an equal value.
                if (SetProperty(ref _selectedUomOption, value) && value?.Uom is not null)
                {
                    UOM = value.Uom;
                }
            }
        }

        /// <summary>
        /// The initializer gives models built without an entity an empty collection, so it is never
        /// null.
        /// </summary>
        public ObservableCollection<OfflineShipmentLineAllocationModel> OfflineShipmentLineAllocations { get; } = [];

        public decimal OrderedQuantity
        {
            get => _orderedQuantity;
            set => SetProperty(ref _orderedQuantity, value);
        }

        /// <summary>Quantity shipped, in the line's unit: the sum of the allocations (RecalculateQuantity).</summary>
        public decimal Quantity
        {
            get => _quantity;
            set => SetProperty(ref _quantity, value);
        }

        /// <summary>
        /// Sets Quantity to the sum of the allocation quantities in the line's unit: each allocation is
        /// taken to base units with its own unit's ToBaseFactor and divided by the line's factor; an
        /// allocation without a unit counts in the line's unit.
        /// </summary>
        public void RecalculateQuantity()
        {
            // Nothing in this model calls this when an allocation changes, so callers must run it
            // after editing allocations. Example: with a line factor of 12, allocations of 24 in a
            // factor-1 unit and 1 in a factor-12 unit give (24×1 + 1×12) / 12 = 3.
            Quantity = UomOptionFactory.SumInLineUnit(LineFactor, OfflineShipmentLineAllocations.Select(a => (a.Quantity, a.SelectedUomOption)));
        }

        /// <summary>
        /// Description falls back to the product's name. The main unit comes from the product's
        /// UomFrom, or the stored one when there is no product. With a selected option, the
        /// conversion is written as LineFactor over 1: an option factor of 6 gives 6/1. Without an
        /// option, the stored pair is kept as is, for example 1 and 3.
        /// </summary>
        public OfflineShipmentLine GetEntity()
        {
            return new OfflineShipmentLine
            {
                Id = _id,
                OfflineShipmentId = _offlineShipmentId,
                LineNumber = _lineNumber,
                ProductId = _productId,
                Product = _product?.GetEntity(),
                Description = _description ?? _product?.Name,
                OrderedQuantity = _orderedQuantity,
                Quantity = _quantity,
                UOMId = _uomId,
                UOM = _uom,
                MainUOMId = _product?.UomFrom?.Id ?? _mainUomId,
                MainUOM = _product?.UomFrom ?? _mainUom,
                UOMToMainNumerator = _selectedUomOption is null ? _uomToMainNumerator : LineFactor,
                UOMToMainDenominator = _selectedUomOption is null ? _uomToMainDenominator : 1,
                OriginDocumentId = _originDocumentId,
                OriginDocumentLineId = _originDocumentLineId,
                OfflineShipmentLineAllocations = [.. OfflineShipmentLineAllocations.Select(a => a.GetEntity())],
            };
        }

        /// <summary>
        /// A zero denominator is treated as a factor of 1, because decimal division by zero throws.
        /// Example: stored 5 and 2 give Factor(2.5).
        /// </summary>
        private decimal StoredFactor => _uomToMainDenominator == 0 ? 1 : UomOptionFactory.Factor(_uomToMainNumerator / _uomToMainDenominator);

        /// <summary>
        /// The selected option's ToBaseFactor takes precedence. The stored conversion is used only
        /// when no option was resolved.
        /// </summary>
        private decimal LineFactor => _selectedUomOption is null ? StoredFactor : UomOptionFactory.Factor(_selectedUomOption.ToBaseFactor);
    }
}
