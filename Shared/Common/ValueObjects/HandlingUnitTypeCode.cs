/*
 * Holds the code string for the pallet-box handling unit type.
 */
namespace Shared.Common.ValueObjects
{
    public static class HandlingUnitTypeCode
    {
        public const string PalletBox = "pallet-box";
    }
}
