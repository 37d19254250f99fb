/*
 * Describes a handling unit: its identifier and the scheme it follows, its pack specification and
 * type, creation time and position.
 */
using Shared.Common.Enums;

namespace Shared.Common.Entities
{
    public class HandlingUnit
    {
        public Guid? Id { get; set; }
        public string? HandlingUnitIdentifier { get; set; }
        /// <summary>
        /// Defaults to Lpn, the enum's zero value, when not set.
        /// </summary>
        public HandlingUnitIdentifierScheme HandlingUnitIdentifierScheme { get; set; }
        public Guid? PackSpecId { get; set; }
        public PackSpec? PackSpec { get; set; }
        public DateTime CreatedAt { get; set; }
        public Guid? HandlingUnitTypeId { get; set; }
        public HandlingUnitType? HandlingUnitType { get; set; }
        public int Position { get; set; }
    }
}
