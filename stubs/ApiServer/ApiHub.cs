// Stand-in for the scan terminal's API server: the SignalR hub (connection, events, small lookups, printing).
using System.Text.Json;
using Microsoft.AspNetCore.SignalR;
using Reporting.Entities;
using Shared.Client.Network;
using Shared.Common.Diagnostics;
using Shared.Common.Entities;
using Shared.Events;

namespace ApiServer
{
    /// <summary>
    /// The hub the client's Api*Service classes call (<c>Entity_MethodAsync</c>). Clients connect with the query
    /// <c>terminalId</c> and <c>syncId</c>; events go to every client as "OnEvent"(eventKey, json) stamped with the
    /// calling connection's syncId.
    /// </summary>
    public partial class ApiHub : Hub
    {
        private readonly ApiStore _store;
        private readonly ILogger<ApiHub> _logger;

        public ApiHub(ApiStore store, ILogger<ApiHub> logger)
        {
            _store = store;
            _logger = logger;
        }

        private Guid? TerminalId => _store.Connections.TryGetValue(Context.ConnectionId, out var connection) ? connection.TerminalId : null;

        private Guid SyncId => _store.Connections.TryGetValue(Context.ConnectionId, out var connection) ? connection.SyncId : Guid.Empty;

        public override async Task OnConnectedAsync()
        {
            IQueryCollection? query = Context.GetHttpContext()?.Request.Query;
            Guid? terminalId = Guid.TryParse(query?["terminalId"], out Guid t) ? t : null;
            Guid syncId = Guid.TryParse(query?["syncId"], out Guid s) ? s : Guid.Empty;
            _store.Connections[Context.ConnectionId] = (terminalId, syncId);
            if (terminalId is not null)
            {
                await SendEventAsync(Clients.All, new TerminalConnectedEvent { SyncId = syncId, TerminalId = terminalId });
            }

            await base.OnConnectedAsync();
        }

        public override async Task OnDisconnectedAsync(Exception? exception)
        {
            if (_store.Connections.TryRemove(Context.ConnectionId, out var connection) && connection.TerminalId is not null
                && !_store.Connections.Values.Any(c => c.TerminalId == connection.TerminalId))
            {
                await SendEventAsync(Clients.All, new TerminalDisconnectedEvent { SyncId = connection.SyncId, TerminalId = connection.TerminalId });
            }

            await base.OnDisconnectedAsync(exception);
        }

        /// <summary>Sends an event to every client under its key (e.g. "EntityChangedEvent&lt;Document,Guid&gt;").</summary>
        internal static Task SendEventAsync<TEvent>(IClientProxy clients, TEvent evt)
        {
            return clients.SendAsync("OnEvent", EventKeys.Of(typeof(TEvent)), JsonSerializer.Serialize(evt, HubJson.Options));
        }

        /// <summary>Runs a read or a change of the store under its lock.</summary>
        private T Locked<T>(Func<T> action)
        {
            lock (_store.Sync)
            {
                return action();
            }
        }

        private List<T> All<T>()
            where T : class
        {
            return Locked(() => _store.CopyAll(_store.Set<T>(), null));
        }

        private static bool Contains(string? value, string? search)
        {
            return value is not null && value.Contains(search!, StringComparison.OrdinalIgnoreCase);
        }

        private static bool Matches(string? search, params string?[] values)
        {
            return string.IsNullOrWhiteSpace(search) || values.Any(v => Contains(v, search.Trim()));
        }

        private static List<T> Page<T>(IEnumerable<T> items, int page, int pageSize, out int total)
        {
            List<T> list = items.ToList();
            total = list.Count;
            return pageSize <= 0 ? list : list.Skip(Math.Max(page - 1, 0) * pageSize).Take(pageSize).ToList();
        }

        public Task<List<Carrier>> Carrier_GetAllAsync() => Task.FromResult(All<Carrier>());

        public Task<List<Driver>> Driver_GetAllAsync() => Task.FromResult(All<Driver>());

        public Task<List<Vehicle>> Vehicle_GetAllAsync() => Task.FromResult(All<Vehicle>());

        public Task<List<ProductType>> ProductType_GetAllAsync() => Task.FromResult(All<ProductType>());

        public Task<List<DocumentStatus>> DocumentStatus_GetAllAsync() => Task.FromResult(All<DocumentStatus>());

        public Task<List<LotType>> LotType_GetAllAsync() => Task.FromResult(All<LotType>());

        public Task<List<HandlingUnitType>> HandlingUnitType_GetAllAsync() => Task.FromResult(All<HandlingUnitType>());

        public Task<Company> Company_GetAsync() => Task.FromResult(Locked(() => _store.Copy(_store.Set<Company>().First(), null)));

        public Task<List<ReportFile>> ReportFile_GetByTypeIdAsync(string typeId)
        {
            return Task.FromResult(Locked(() => _store.CopyAll(_store.Set<ReportFile>().Where(r => string.Equals(r.ReportFileTypeId, typeId, StringComparison.OrdinalIgnoreCase)), null)));
        }

        public Task<string> Release_GetServerVersionAsync() => Task.FromResult("1.0.0");

        public Task<List<Guid>> Hub_GetConnectedTerminalIdsAsync()
        {
            return Task.FromResult(_store.Connections.Values.Where(c => c.TerminalId is not null).Select(c => c.TerminalId!.Value).Distinct().ToList());
        }

        public Task Diagnostics_LogPerfTraceAsync(PerfTrace.PerfTraceResult result)
        {
            _logger.LogInformation("PerfTrace {Name}: {Total:0.0} ms ({Marks})", result.Name, result.TotalMilliseconds,
                string.Join(", ", result.Marks.Select(m => $"{m.Label}={m.ElapsedMilliseconds:0.0}")));
            return Task.CompletedTask;
        }

        public Task<long> SequenceCounter_GetNextSsccNumberAsync() => Task.FromResult(Locked(() => _store.Next("sscc")));

        public Task<long> SequenceCounter_GetNextLpnNumberAsync() => Task.FromResult(Locked(() => _store.Next("lpn")));

        public Task<bool> PrintServer_PrintDocumentAsync(Guid printerTerminalId, Guid documentId, string printer, Guid? reportFileId, int numCopies)
        {
            return Print("document", printerTerminalId, printer, numCopies, () => (ReportName(reportFileId), _store.Get<Document>(documentId)?.Code ?? documentId.ToString(), null));
        }

        public Task<bool> PrintServer_PrintPalletLabelsAsync(Guid printerTerminalId, Guid documentId, string printer, string report, int numCopies, List<string>? ssccCodes)
        {
            return Print("pallet-labels", printerTerminalId, printer, numCopies, () =>
            {
                Document? document = _store.Get<Document>(documentId);
                return (report, document?.Code ?? documentId.ToString(), ssccCodes ?? document?.DocumentLines.SelectMany(l => l.DocumentLineAllocations)
                    .Select(a => _store.Get<HandlingUnit>(a.DestinationHandlingUnitId)?.HandlingUnitIdentifier).OfType<string>().Distinct().ToList());
            });
        }

        public Task<bool> PrintServer_PrintOfflineShipmentAsync(Guid printerTerminalId, Guid offlineShipmentId, string printer, Guid? reportFileId, int numCopies)
        {
            return Print("offline-shipment", printerTerminalId, printer, numCopies, () => (ReportName(reportFileId), _store.Get<OfflineShipment>(offlineShipmentId)?.Code ?? offlineShipmentId.ToString(), null));
        }

        public Task<bool> PrintServer_PrintOfflinePalletLabelsAsync(Guid printerTerminalId, Guid offlineShipmentId, string printer, string report, int numCopies, List<string>? ssccCodes)
        {
            return Print("offline-pallet-labels", printerTerminalId, printer, numCopies, () =>
            {
                OfflineShipment? shipment = _store.Get<OfflineShipment>(offlineShipmentId);
                return (report, shipment?.Code ?? offlineShipmentId.ToString(), ssccCodes ?? shipment?.OfflineShipmentLines.SelectMany(l => l.OfflineShipmentLineAllocations)
                    .Select(a => a.HandlingUnitIdentifier).OfType<string>().Distinct().ToList());
            });
        }

        private string? ReportName(Guid? reportFileId) => _store.Get<ReportFile>(reportFileId)?.Name ?? reportFileId?.ToString();

        /// <summary>Records the print job (what: report, document or shipment code, labels; all labels of it when none are named) as one line of the print log.</summary>
        private Task<bool> Print(string kind, Guid printerTerminalId, string printer, int numCopies, Func<(string? Report, string Of, List<string>? Labels)> what)
        {
            lock (_store.Sync)
            {
                (string? report, string of, List<string>? labels) = what();
                string terminal = _store.Get<Terminal>(printerTerminalId)?.Code ?? printerTerminalId.ToString();
                string from = _store.Get<Terminal>(TerminalId)?.Code ?? "-";
                _store.LogPrintJob($"{kind}\tfrom={from}\tprinterTerminal={terminal}\tprinter={printer}\treport={report}\tcopies={numCopies}\tof={of}"
                    + (labels is null ? string.Empty : $"\tlabels={string.Join(",", labels)}"));
            }

            return Task.FromResult(true);
        }
    }
}
