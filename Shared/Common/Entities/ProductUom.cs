namespace Shared.Common.Entities
{
    public class ProductUom
    {
        public Guid? Id { get; set; }
        public Guid? ProductId { get; set; }
        public Guid? UOMId { get; set; }
        public UOM? UOM { get; set; }
        public decimal ToBaseFactor { get; set; } = 1;
        /// <summary>One unit of this UOM is a whole handling unit (e.g. a pallet): each unit gets its own handling unit.</summary>
        public bool AutoPack { get; set; }
    }
}
