/*
 * Holds a lot type with its system flag and a pallet-or-container flag that may be unset.
 */
namespace Shared.Common.Entities
{
    public class LotType
    {
        public Guid? Id { get; set; }
        public string? Code { get; set; }
        public string? Name { get; set; }
        public bool IsSystemLotType { get; set; }
        public bool? PalletOrContainer { get; set; }
    }
}
