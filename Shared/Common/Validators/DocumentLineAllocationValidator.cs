using Shared.Common.Entities;

namespace Shared.Common.Validators
{
    /// <summary>
    /// An allocation needs its product, a unit and a quantity above zero, and a lot when the product is
    /// lot-tracked (unless lots are not required, as in offline mode, where they are created later).
    /// </summary>
    public class DocumentLineAllocationValidator : ValidatorBase<DocumentLineAllocation>
    {
        private readonly bool _requireLot;

        public DocumentLineAllocationValidator()
            : this(true)
        {
        }

        internal DocumentLineAllocationValidator(bool requireLot)
        {
            _requireLot = requireLot;
        }

        protected override IEnumerable<ValidationFailure> GetFailures(DocumentLineAllocation allocation)
        {
            if (allocation.Product is null && allocation.ProductId is null)
            {
                yield return new ValidationFailure(nameof(DocumentLineAllocation.Product), "Produto não definido");
            }

            if (allocation.UOM is null && allocation.UOMId is null)
            {
                yield return new ValidationFailure(nameof(DocumentLineAllocation.UOM), "Unidade não definida");
            }

            if (allocation.Quantity <= 0)
            {
                yield return new ValidationFailure(nameof(DocumentLineAllocation.Quantity), "A quantidade tem de ser maior que zero");
            }

            if (_requireLot && allocation.Product?.StockTrackingType?.Code == "lot" && allocation.Lot is null && allocation.LotId is null)
            {
                yield return new ValidationFailure(nameof(DocumentLineAllocation.Lot), "Lote não definido");
            }
        }
    }
}
