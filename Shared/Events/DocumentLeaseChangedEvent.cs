using Shared.Common.Entities;

namespace Shared.Events
{
    /// <summary>A document lease was acquired, renewed or released (then <see cref="DocumentLease"/> is null).</summary>
    public class DocumentLeaseChangedEvent
    {
        public Guid? SyncId { get; set; }
        public Guid? DocumentId { get; set; }
        public DocumentLease? DocumentLease { get; set; }
    }
}
