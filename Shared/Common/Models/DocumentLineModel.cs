using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Shared.Common.Entities;

namespace Shared.Common.Models
{
    public class DocumentLineModel : ObservableObject
    {
        private readonly Guid? _id;
        private readonly Guid? _documentId;
        private readonly int _lineNumber;
        private readonly string? _description;
        private readonly Guid? _mainUomId;
        private readonly UOM? _mainUom;
        private readonly decimal _uomToMainNumerator = 1;
        private readonly decimal _uomToMainDenominator = 1;
        private readonly Guid? _originDocumentId;
        private readonly int? _originDocumentLineNumber;
        private readonly Guid? _originDocumentLineId;
        private readonly long _linkedDocumentLineId;
        private ProductModel? _product;
        private Guid? _productId;
        private decimal _quantity;
        private decimal _orderedQuantity;
        private UOM? _uom;
        private Guid? _uomId;
        private UomOption? _selectedUomOption;

        public DocumentLineModel()
        {
        }

        public DocumentLineModel(DocumentLine documentLine)
        {
            _id = documentLine.Id;
            _documentId = documentLine.DocumentId;
            _lineNumber = documentLine.LineNumber;
            _description = documentLine.Description;
            _mainUomId = documentLine.MainUOMId;
            _mainUom = documentLine.MainUOM;
            _uomToMainNumerator = documentLine.UOMToMainNumerator;
            _uomToMainDenominator = documentLine.UOMToMainDenominator;
            _originDocumentId = documentLine.OriginDocumentId;
            _originDocumentLineNumber = documentLine.OriginDocumentLineNumber;
            _originDocumentLineId = documentLine.OriginDocumentLineId;
            _linkedDocumentLineId = documentLine.LinkedDocumentLineId;
            _product = documentLine.Product is null ? null : new ProductModel(documentLine.Product);
            _productId = documentLine.ProductId ?? documentLine.Product?.Id;
            _quantity = documentLine.Quantity;
            _orderedQuantity = documentLine.OrderedQuantity;
            _uom = documentLine.UOM;
            _uomId = documentLine.UOMId ?? documentLine.UOM?.Id;
            // The line's unit is its product's option of that UOM; without one the line keeps its own
            // stored conversion.
            _selectedUomOption = UomOptionFactory.Find(UomOptions, _uomId, null)
                ?? (_uom is null ? null : new UomOption(_uom, StoredFactor));

            DocumentLineAllocations = new ObservableCollection<DocumentLineAllocationModel>(
                (documentLine.DocumentLineAllocations ?? []).Select(a => new DocumentLineAllocationModel(a)));
        }

        /// <summary>Setting the product also sets ProductId and refreshes the unit options.</summary>
        public ProductModel? Product
        {
            get => _product;
            set
            {
                if (SetProperty(ref _product, value))
                {
                    ProductId = value?.Id;
                    OnPropertyChanged(nameof(UomOptions));
                    OnPropertyChanged(nameof(PurchaseUomOptions));
                    OnPropertyChanged(nameof(SalesUomOptions));
                }
            }
        }

        public Guid? ProductId
        {
            get => _productId;
            private set => SetProperty(ref _productId, value);
        }

        public UOM? UOM
        {
            get => _uom;
            private set
            {
                if (SetProperty(ref _uom, value))
                {
                    _uomId = value?.Id;
                }
            }
        }

        /// <summary>All units of the product: plain units, then one per packaging.</summary>
        public IReadOnlyList<UomOption> UomOptions => _product?.AllOptions ?? [];

        /// <summary>Units a purchase is counted in: the plain units (packagings are sold, not bought).</summary>
        public IReadOnlyList<UomOption> PurchaseUomOptions => _product?.UnitOptions ?? [];

        /// <summary>Units a sale is counted in: plain units and packagings.</summary>
        public IReadOnlyList<UomOption> SalesUomOptions => _product?.AllOptions ?? [];

        /// <summary>The line's unit; choosing one also sets UOM (null keeps the current UOM).</summary>
        public UomOption? SelectedUomOption
        {
            get => _selectedUomOption;
            set
            {
                if (SetProperty(ref _selectedUomOption, value) && value?.Uom is not null)
                {
                    UOM = value.Uom;
                }
            }
        }

        public ObservableCollection<DocumentLineAllocationModel> DocumentLineAllocations { get; } = [];

        public decimal OrderedQuantity
        {
            get => _orderedQuantity;
            set
            {
                if (SetProperty(ref _orderedQuantity, value))
                {
                    OnPropertyChanged(nameof(RequestedQuantity));
                }
            }
        }

        /// <summary>Quantity delivered, in the line's unit: the sum of the allocations (RecalculateQuantity).</summary>
        public decimal Quantity
        {
            get => _quantity;
            set
            {
                if (SetProperty(ref _quantity, value))
                {
                    OnPropertyChanged(nameof(SatisfiedQuantity));
                }
            }
        }

        /// <summary>What has been delivered so far (Quantity).</summary>
        public decimal SatisfiedQuantity => Quantity;

        /// <summary>What was ordered (OrderedQuantity); 0 for a line with no order, which is always satisfied.</summary>
        public decimal RequestedQuantity => OrderedQuantity;

        /// <summary>
        /// Sets Quantity to the sum of the allocation quantities in the line's unit: each allocation is
        /// taken to base units with its own unit's ToBaseFactor and divided by the line's factor; an
        /// allocation without a unit counts in the line's unit.
        /// </summary>
        public void RecalculateQuantity()
        {
            Quantity = UomOptionFactory.SumInLineUnit(LineFactor, DocumentLineAllocations.Select(a => (a.Quantity, a.SelectedUomOption)));
        }

        public DocumentLine GetEntity()
        {
            return new DocumentLine
            {
                Id = _id,
                DocumentId = _documentId,
                LineNumber = _lineNumber,
                ProductId = _productId,
                Product = _product?.GetEntity(),
                Description = _description ?? _product?.Name,
                Quantity = _quantity,
                OrderedQuantity = _orderedQuantity,
                UOMId = _uomId,
                UOM = _uom,
                MainUOMId = _product?.UomFrom?.Id ?? _mainUomId,
                MainUOM = _product?.UomFrom ?? _mainUom,
                UOMToMainNumerator = _selectedUomOption is null ? _uomToMainNumerator : LineFactor,
                UOMToMainDenominator = _selectedUomOption is null ? _uomToMainDenominator : 1,
                OriginDocumentId = _originDocumentId,
                OriginDocumentLineNumber = _originDocumentLineNumber,
                OriginDocumentLineId = _originDocumentLineId,
                LinkedDocumentLineId = _linkedDocumentLineId,
                DocumentLineAllocations = [.. DocumentLineAllocations.Select(a => a.GetEntity())],
            };
        }

        private decimal StoredFactor => _uomToMainDenominator == 0 ? 1 : UomOptionFactory.Factor(_uomToMainNumerator / _uomToMainDenominator);

        private decimal LineFactor => _selectedUomOption is null ? StoredFactor : UomOptionFactory.Factor(_selectedUomOption.ToBaseFactor);
    }
}
