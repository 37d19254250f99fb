using Shared.Common.Entities;

namespace Shared.Common.Models
{
    /// <summary>
    /// One unit a product can be counted in: a UOM of the product (or of one of its packagings) and how
    /// many base units one of it holds. Options are equal when UOM id, factor, auto-pack and packaging
    /// match, so a selected option finds its twin in another option list.
    /// </summary>
    public sealed class UomOption : IEquatable<UomOption>
    {
        public UomOption(UOM? uom, decimal toBaseFactor, bool autoPack = false, Guid? productPackagingId = null)
        {
            Uom = uom;
            ToBaseFactor = toBaseFactor;
            AutoPack = autoPack;
            ProductPackagingId = productPackagingId;
        }

        public UOM? Uom { get; }

        /// <summary>Base units in one of this unit: quantity in this unit × ToBaseFactor = base quantity.</summary>
        public decimal ToBaseFactor { get; }

        /// <summary>Each unit is a whole handling unit, so every unit is packed on its own.</summary>
        public bool AutoPack { get; }

        public Guid? ProductPackagingId { get; }

        public bool Equals(UomOption? other)
        {
            return other is not null
                && other.Uom?.Id == Uom?.Id
                && other.ToBaseFactor == ToBaseFactor
                && other.AutoPack == AutoPack
                && other.ProductPackagingId == ProductPackagingId;
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as UomOption);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Uom?.Id, ToBaseFactor, AutoPack, ProductPackagingId);
        }

        public override string ToString()
        {
            return Uom?.Name ?? Uom?.Code ?? string.Empty;
        }
    }
}
