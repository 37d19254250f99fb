using Shared.Common.Entities;

namespace Shared.Interfaces
{
    /// <summary>Leases that give one terminal the right to edit a document for a while.</summary>
    public interface IDocumentLeaseStore
    {
        Task<List<DocumentLease>> GetActiveAsync();

        Task<DocumentLease?> FindByDocumentIdAsync(Guid documentId);

        /// <summary>Returns the new lease, or null when another terminal holds an active one.</summary>
        Task<DocumentLease?> AcquireAsync(Guid documentId, Guid terminalId, TimeSpan duration);

        /// <summary>Returns the extended lease, or null when it has expired or is held by another terminal.</summary>
        Task<DocumentLease?> RenewAsync(DocumentLease lease, TimeSpan duration);

        Task ReleaseAsync(DocumentLease lease);
    }
}
