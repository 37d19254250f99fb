/*
 * Wraps a document line allocation for editing with change notification: the constructor copies
 * the entity's fields, setters keep each loaded object and its id in step, and GetEntity builds a
 * new entity from the current fields. Unit choice runs through UOM and SelectedUomOption, each
 * updating the other when their units differ, with the options taken from the product. Destination
 * location and the allocation's own ids never change after construction. Lot, packaging, locations
 * and handling units are held as the same instances handed in.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Shared.Common.Entities;

namespace Shared.Common.Models
{
    public class DocumentLineAllocationModel : ObservableObject
    {
        /// <summary>
        /// Set only by the entity constructor; the parameterless one leaves them null, so GetEntity
        /// then returns null ids.
        /// </summary>
        private readonly Guid? _id;
        private readonly Guid? _documentLineId;
        private ProductModel? _product;
        private Guid? _productId;
        private decimal _quantity;
        private UOM? _uom;
        private Guid? _uomId;
        private UomOption? _selectedUomOption;
        private Lot? _lot;
        private Guid? _lotId;
        private ProductPackaging? _productPackaging;
        private Guid? _productPackagingId;
        private Location? _originLocation;
        private Guid? _originLocationId;
        /// <summary>
        /// Read-only: no property edits the destination location, so it leaves GetEntity as it came
        /// in.
        /// </summary>
        private readonly Location? _destinationLocation;
        private readonly Guid? _destinationLocationId;
        private HandlingUnit? _originHandlingUnit;
        private Guid? _originHandlingUnitId;
        private HandlingUnit? _destinationHandlingUnit;
        private Guid? _destinationHandlingUnitId;
        private bool _isLocked;

        /// <summary>
        /// Starts with every field at its default: no product, so UomOptions is empty, quantity 0
        /// and no option selected.
        /// </summary>
        public DocumentLineAllocationModel()
        {
        }

        public DocumentLineAllocationModel(DocumentLineAllocation documentLineAllocation)
        {
            _id = documentLineAllocation.Id;
            _documentLineId = documentLineAllocation.DocumentLineId;
            _product = documentLineAllocation.Product is null ? null : new ProductModel(documentLineAllocation.Product);
            // An explicit id wins; the loaded object's id fills in when the id is missing, so
            // either form of input yields a usable id.
            _productId = documentLineAllocation.ProductId ?? documentLineAllocation.Product?.Id;
            _quantity = documentLineAllocation.Quantity;
            _uom = documentLineAllocation.UOM;
            _uomId = documentLineAllocation.UOMId ?? documentLineAllocation.UOM?.Id;
            _lot = documentLineAllocation.Lot;
            _lotId = documentLineAllocation.LotId ?? documentLineAllocation.Lot?.Id;
            _productPackaging = documentLineAllocation.ProductPackaging;
            _productPackagingId = documentLineAllocation.ProductPackagingId ?? documentLineAllocation.ProductPackaging?.Id;
            _originLocation = documentLineAllocation.OriginLocation;
            _originLocationId = documentLineAllocation.OriginLocationId ?? documentLineAllocation.OriginLocation?.Id;
            _destinationLocation = documentLineAllocation.DestinationLocation;
            _destinationLocationId = documentLineAllocation.DestinationLocationId ?? documentLineAllocation.DestinationLocation?.Id;
            _originHandlingUnit = documentLineAllocation.OriginHandlingUnit;
            _originHandlingUnitId = documentLineAllocation.OriginHandlingUnitId ?? documentLineAllocation.OriginHandlingUnit?.Id;
            _destinationHandlingUnit = documentLineAllocation.DestinationHandlingUnit;
            _destinationHandlingUnitId = documentLineAllocation.DestinationHandlingUnitId ?? documentLineAllocation.DestinationHandlingUnit?.Id;
            // Runs last because UomOptions reads _product, set above; the field is written
            // directly, so no change notification or UOM sync fires during construction.
            _selectedUomOption = UomOptionFactory.Find(UomOptions, _uomId, _productPackagingId);
        }

        public ProductModel? Product
        {
            get => _product;
            set
            {
                // Only a real change reaches this block; it refreshes ProductId and tells
                // listeners the option list changed, but the selected option and UOM stay as they
                // were.
                if (SetProperty(ref _product, value))
                {
                    ProductId = value?.Id;
                    OnPropertyChanged(nameof(UomOptions));
                }
            }
        }

        public Guid? ProductId
        {
            get => _productId;
            private set => SetProperty(ref _productId, value);
        }

        /// <summary>Quantity in this allocation's unit (see SelectedUomOption).</summary>
        public decimal Quantity
        {
            get => _quantity;
            set => SetProperty(ref _quantity, value);
        }

        /// <summary>
        /// Setting a UOM that differs from the selected option's picks the product's option of that UOM
        /// (of the current packaging if it has one), or none.
        /// </summary>
        public UOM? UOM
        {
            get => _uom;
            set
            {
                // Setting the same instance again does nothing; a different instance with the same
                // id still passes and re-syncs the id.
                if (SetProperty(ref _uom, value))
                {
                    _uomId = value?.Id;
                    // This check stops the two setters from feeding each other: when
                    // SelectedUomOption has just set this UOM, its unit already matches and the
                    // chosen option, possibly a packaging one, is kept.
                    if (_selectedUomOption?.Uom?.Id != value?.Id)
                    {
                        // The new option's setter then sees its unit equal to _uom and does not
                        // set UOM again, so the exchange ends after one round.
                        SelectedUomOption = UomOptionFactory.Find(UomOptions, value?.Id, _productPackagingId);
                    }
                }
            }
        }

        /// <summary>The unit the quantity is counted in; choosing one also sets UOM.</summary>
        public UomOption? SelectedUomOption
        {
            get => _selectedUomOption;
            set
            {
                // UOM is pushed only when the option changed, has a unit, and that unit's id
                // differs from the current one; clearing the option leaves UOM as it is, and the
                // option never changes ProductPackaging.
                if (SetProperty(ref _selectedUomOption, value) && value?.Uom is not null && value.Uom.Id != _uom?.Id)
                {
                    UOM = value.Uom;
                }
            }
        }

        /// <summary>Units of the allocation's product: plain units, then one per packaging.</summary>
        public IReadOnlyList<UomOption> UomOptions => _product?.AllOptions ?? [];

        public Lot? Lot
        {
            get => _lot;
            set
            {
                if (SetProperty(ref _lot, value))
                {
                    // As with the other link setters, the id follows the object: setting null
                    // clears the id too.
                    _lotId = value?.Id;
                }
            }
        }

        public ProductPackaging? ProductPackaging
        {
            get => _productPackaging;
            set
            {
                if (SetProperty(ref _productPackaging, value))
                {
                    // Changing packaging does not reselect SelectedUomOption; the packaging id is
                    // used again only when UOM next changes.
                    _productPackagingId = value?.Id;
                }
            }
        }

        public Location? OriginLocation
        {
            get => _originLocation;
            set
            {
                if (SetProperty(ref _originLocation, value))
                {
                    _originLocationId = value?.Id;
                }
            }
        }

        public HandlingUnit? OriginHandlingUnit
        {
            get => _originHandlingUnit;
            set
            {
                if (SetProperty(ref _originHandlingUnit, value))
                {
                    _originHandlingUnitId = value?.Id;
                }
            }
        }

        public HandlingUnit? DestinationHandlingUnit
        {
            get => _destinationHandlingUnit;
            set
            {
                if (SetProperty(ref _destinationHandlingUnit, value))
                {
                    // Unlike the origin handling unit, the destination id has its own change
                    // notification, so it goes through the private setter.
                    DestinationHandlingUnitId = value?.Id;
                }
            }
        }

        public Guid? DestinationHandlingUnitId
        {
            get => _destinationHandlingUnitId;
            private set => SetProperty(ref _destinationHandlingUnitId, value);
        }

        /// <summary>A locked allocation is left alone when lines are packed.</summary>
        public bool IsLocked
        {
            get => _isLocked;
            set => SetProperty(ref _isLocked, value);
        }

        /// <summary>
        /// Builds a new entity with ids and objects together; the product is converted back through
        /// ProductModel.GetEntity, the other links are the held instances. IsLocked and the
        /// selected option are not stored; on reload the option is found again from unit and
        /// packaging ids.
        /// </summary>
        public DocumentLineAllocation GetEntity()
        {
            return new DocumentLineAllocation
            {
                Id = _id,
                DocumentLineId = _documentLineId,
                ProductId = _productId,
                Product = _product?.GetEntity(),
                UOMId = _uomId,
                UOM = _uom,
                LotId = _lotId,
                Lot = _lot,
                Quantity = _quantity,
                ProductPackagingId = _productPackagingId,
                ProductPackaging = _productPackaging,
                OriginLocationId = _originLocationId,
                OriginLocation = _originLocation,
                DestinationLocationId = _destinationLocationId,
                DestinationLocation = _destinationLocation,
                OriginHandlingUnitId = _originHandlingUnitId,
                OriginHandlingUnit = _originHandlingUnit,
                DestinationHandlingUnitId = _destinationHandlingUnitId,
                DestinationHandlingUnit = _destinationHandlingUnit,
            };
        }
    }
}
