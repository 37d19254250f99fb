// Stand-in for the scan terminal's API server: announces document leases that ran out.
using Microsoft.AspNetCore.SignalR;
using Shared.Common.Entities;
using Shared.Events;

namespace ApiServer
{
    /// <summary>Every second drops the expired document leases and sends a DocumentLeaseChangedEvent (no lease) for each.</summary>
    public class LeaseExpiryService : BackgroundService
    {
        private readonly ApiStore _store;
        private readonly IHubContext<ApiHub> _hub;

        public LeaseExpiryService(ApiStore store, IHubContext<ApiHub> hub)
        {
            _store = store;
            _hub = hub;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            using var timer = new PeriodicTimer(TimeSpan.FromSeconds(1));
            while (await timer.WaitForNextTickAsync(stoppingToken))
            {
                List<DocumentLease> expired;
                lock (_store.Sync)
                {
                    expired = _store.PurgeExpiredLeases();
                }

                foreach (DocumentLease lease in expired)
                {
                    await ApiHub.SendEventAsync(_hub.Clients.All, new DocumentLeaseChangedEvent { DocumentId = lease.DocumentId, DocumentLease = null });
                }
            }
        }
    }
}
