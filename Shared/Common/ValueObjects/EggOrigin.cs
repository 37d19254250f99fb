namespace Shared.Common.ValueObjects
{
    /// <summary>Where the eggs of a production run supply come from.</summary>
    public class EggOrigin
    {
        public Guid? SupplierId { get; set; }
        public string? SupplierName { get; set; }
    }
}
