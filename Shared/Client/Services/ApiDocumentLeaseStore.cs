/*
 * Forwards document lease operations to the hub, with no local state: listing active leases,
 * finding one by document, and acquiring, renewing or releasing a lease. Acquire, renew and find
 * return null when the server gives no lease.
 */
using Shared.Client.Interfaces;
using Shared.Common.Entities;
using Shared.Interfaces;

namespace Shared.Client.Services
{
    public class ApiDocumentLeaseStore : ApiServiceBase, IDocumentLeaseStore
    {
        public ApiDocumentLeaseStore(IApiHubClient hub)
            : base(hub)
        {
        }

        public Task<List<DocumentLease>> GetActiveAsync() =>
            Hub.InvokeAsync<List<DocumentLease>>("DocumentLease_GetActiveAsync");

        public Task<DocumentLease?> FindByDocumentIdAsync(Guid documentId) =>
            Hub.InvokeAsync<DocumentLease?>("DocumentLease_FindByDocumentIdAsync", documentId);

        public Task<DocumentLease?> AcquireAsync(Guid documentId, Guid terminalId, TimeSpan duration) =>
            Hub.InvokeAsync<DocumentLease?>("DocumentLease_AcquireAsync", documentId, terminalId, duration);

        /// <summary>
        /// Renew and release send the whole lease object, not just its id.
        /// </summary>
        public Task<DocumentLease?> RenewAsync(DocumentLease lease, TimeSpan duration) =>
            Hub.InvokeAsync<DocumentLease?>("DocumentLease_RenewAsync", lease, duration);

        public Task ReleaseAsync(DocumentLease lease) =>
            Hub.InvokeAsync("DocumentLease_ReleaseAsync", lease);
    }
}
