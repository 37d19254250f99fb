/*
 * Wraps an OfflineShipmentLineAllocation entity as an observable model for editing and binding.
 * The entity constructor copies every field, takes each foreign-key id from its navigation object
 * when the id itself is absent, wraps the product in a ProductModel, and then looks up the
 * matching unit option. UOM and SelectedUomOption keep each other in step, and setting a
 * navigation object always refreshes its paired id. GetEntity builds a new entity from the current
 * field values, so edits reach storage only through that call.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Shared.Common.Entities;

namespace Shared.Common.Models
{
    public class OfflineShipmentLineAllocationModel : ObservableObject
    {
        /// <summary>
        /// Both ids are readonly: only the entity constructor sets them, they stay null for a model
        /// built with the parameterless constructor, and GetEntity passes them back unchanged.
        /// </summary>
        private readonly Guid? _id;
        private readonly Guid? _offlineShipmentLineId;
        /// <summary>
        /// Each navigation field is paired with an id field; the setters keep the id equal to the
        /// object's Id, and GetEntity writes both.
        /// </summary>
        private ProductModel? _product;
        private Guid? _productId;
        private UOM? _uom;
        private Guid? _uomId;
        private UomOption? _selectedUomOption;
        private ProductPackaging? _productPackaging;
        private Guid? _productPackagingId;
        private string? _lotCode;
        private DateTime? _bestBeforeDate;
        private decimal _quantity;
        private Guid? _handlingUnitId;
        private string? _handlingUnitIdentifier;

        /// <summary>
        /// Leaves every field null and Quantity at zero, with no selected unit option and an empty
        /// UomOptions list until a Product is set.
        /// </summary>
        public OfflineShipmentLineAllocationModel()
        {
        }

        public OfflineShipmentLineAllocationModel(OfflineShipmentLineAllocation offlineShipmentLineAllocation)
        {
            _id = offlineShipmentLineAllocation.Id;
            _offlineShipmentLineId = offlineShipmentLineAllocation.OfflineShipmentLineId;
            _product = offlineShipmentLineAllocation.Product is null ? null : new ProductModel(offlineShipmentLineAllocation.Product);
            // The id falls back to the navigation object's Id, so an entity that carries only the
            // Product still returns a ProductId from GetEntity; the UOM and packaging ids follow
            // the same rule.
            _productId = offlineShipmentLineAllocation.ProductId ?? offlineShipmentLineAllocation.Product?.Id;
            _uom = offlineShipmentLineAllocation.UOM;
            _uomId = offlineShipmentLineAllocation.UOMId ?? offlineShipmentLineAllocation.UOM?.Id;
            _productPackaging = offlineShipmentLineAllocation.ProductPackaging;
            _productPackagingId = offlineShipmentLineAllocation.ProductPackagingId ?? offlineShipmentLineAllocation.ProductPackaging?.Id;
            _lotCode = offlineShipmentLineAllocation.LotCode;
            _bestBeforeDate = offlineShipmentLineAllocation.BestBeforeDate;
            _quantity = offlineShipmentLineAllocation.Quantity;
            _handlingUnitId = offlineShipmentLineAllocation.HandlingUnitId;
            _handlingUnitIdentifier = offlineShipmentLineAllocation.HandlingUnitIdentifier;
            // UomOptions reads _product, and the lookup uses the UOM and packaging ids, so this
            // step has to stay after those three fields are filled.
            _selectedUomOption = UomOptionFactory.Find(UomOptions, _uomId, _productPackagingId);
        }

        public ProductModel? Product
        {
            get => _product;
            set
            {
                // SetProperty returns true only when the value actually changes, so the id update
                // and the UomOptions notification follow only real changes.
                if (SetProperty(ref _product, value))
                {
                    _productId = value?.Id;
                    // UomOptions is computed from _product and has no setter, so its change has to
                    // be announced here.
                    OnPropertyChanged(nameof(UomOptions));
                }
            }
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
                if (SetProperty(ref _uom, value))
                {
                    _uomId = value?.Id;
                    // Stops the loop with SelectedUomOption: when that setter pushes its option's
                    // Uom here, the ids already match and no new lookup runs. Example: choosing an
                    // option whose Uom is X sets UOM to X, the ids are equal, and the chain ends.
                    if (_selectedUomOption?.Uom?.Id != value?.Id)
                    {
                        // The lookup uses the current packaging id, so the same UOM can resolve to
                        // a different option when the packaging differs.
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
                // Only a non-null option whose unit differs from the held UOM pushes a new UOM;
                // choosing null leaves UOM and its id as they were.
                if (SetProperty(ref _selectedUomOption, value) && value?.Uom is not null && value.Uom.Id != _uom?.Id)
                {
                    UOM = value.Uom;
                }
            }
        }

        /// <summary>Units of the allocation's product: plain units, then one per packaging.</summary>
        public IReadOnlyList<UomOption> UomOptions => _product?.AllOptions ?? [];

        public ProductPackaging? ProductPackaging
        {
            get => _productPackaging;
            set
            {
                // Changing the packaging updates only its id; the selected unit option and UOM
                // keep their values.
                if (SetProperty(ref _productPackaging, value))
                {
                    _productPackagingId = value?.Id;
                }
            }
        }

        public string? LotCode
        {
            get => _lotCode;
            set => SetProperty(ref _lotCode, value);
        }

        public DateTime? BestBeforeDate
        {
            get => _bestBeforeDate;
            set => SetProperty(ref _bestBeforeDate, value);
        }

        /// <summary>Quantity in this allocation's unit (see SelectedUomOption).</summary>
        public decimal Quantity
        {
            get => _quantity;
            set => SetProperty(ref _quantity, value);
        }

        /// <summary>The handling unit the goods were taken from / packed into.</summary>
        public Guid? HandlingUnitId
        {
            get => _handlingUnitId;
            set => SetProperty(ref _handlingUnitId, value);
        }

        /// <summary>SSCC (or LPN) of the pallet the allocation is packed on.</summary>
        public string? HandlingUnitIdentifier
        {
            get => _handlingUnitIdentifier;
            set => SetProperty(ref _handlingUnitIdentifier, value);
        }

        /// <summary>
        /// The Product is rebuilt through ProductModel.GetEntity, while the UOM and
        /// ProductPackaging objects held by the model are placed into the new entity directly.
        /// </summary>
        public OfflineShipmentLineAllocation GetEntity()
        {
            return new OfflineShipmentLineAllocation
            {
                Id = _id,
                OfflineShipmentLineId = _offlineShipmentLineId,
                ProductId = _productId,
                Product = _product?.GetEntity(),
                UOMId = _uomId,
                UOM = _uom,
                ProductPackagingId = _productPackagingId,
                ProductPackaging = _productPackaging,
                LotCode = _lotCode,
                BestBeforeDate = _bestBeforeDate,
                Quantity = _quantity,
                HandlingUnitId = _handlingUnitId,
                HandlingUnitIdentifier = _handlingUnitIdentifier,
            };
        }
    }
}
