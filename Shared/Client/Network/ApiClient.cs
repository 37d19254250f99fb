/*
 * Owns the one SignalR connection to the server's api hub and turns its lifecycle into paired
 * Connected and Disconnected events. InitAsync builds a connection for a host, port and terminal,
 * disposing any earlier one. It then announces the new connection through ConnectionCreated, so
 * listeners can add handlers before it starts. TryConnectAsync starts the connection or waits for
 * an attempt already under way. The _connectedRaised flag and an identity check against
 * _connection allow at most one Disconnected per Connected and ignore events from a replaced
 * connection.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Shared.Client.Interfaces;

namespace Shared.Client.Network
{
    public class ApiClient : IApiClient
    {
        private HubConnection? _connection;
        /// <summary>
        /// True between raising Connected and raising Disconnected, so overlapping signals such as
        /// Reconnecting followed by Closed raise each event once.
        /// </summary>
        private bool _connectedRaised;

        public bool IsConnected => _connection?.State == HubConnectionState.Connected;

        public Guid? TerminalId { get; private set; }

        /// <summary>
        /// Fixed per instance and reused by every InitAsync, so each connection this client builds
        /// sends the same syncId.
        /// </summary>
        public Guid SyncId { get; } = Guid.NewGuid();

        public string Domain { get; private set; } = string.Empty;

        public int Port { get; private set; }

        public HubConnection? Connection => _connection;

        public event Action<HubConnection>? ConnectionCreated;

        public event Func<Task>? Connected;

        public event Func<Task>? Disconnected;

        public async Task InitAsync(string host, int port, Guid? terminalId)
        {
            if (_connection is not null)
            {
                HubConnection old = _connection;
                // Cleared before disposal, so callbacks fired by the old connection fail the
                // identity check and raise nothing.
                _connection = null;
                await old.DisposeAsync();
            }
            Domain = host;
            Port = port;
            TerminalId = terminalId;
            _connectedRaised = false;

            string scheme = port == 443 ? "https" : "http";
            string url = $"{scheme}://{host}:{port}/hubs/api?terminalId={terminalId?.ToString() ?? string.Empty}&syncId={SyncId}";
            HubConnection connection = new HubConnectionBuilder()
                .WithUrl(url)
                .AddJsonProtocol(o => HubJson.Configure(o.PayloadSerializerOptions))
                .WithAutomaticReconnect()
                .Build();
            // Each handler captures this connection instead of reading _connection, which lets the
            // guards tell the current connection from a replaced one.
            connection.Reconnecting += _ => OnLostAsync(connection);
            connection.Closed += _ => OnLostAsync(connection);
            connection.Reconnected += _ => OnUpAsync(connection);
            // Assigned before ConnectionCreated fires, so subscribers reading Connection see the
            // new connection and can attach handlers before any StartAsync.
            _connection = connection;
            ConnectionCreated?.Invoke(connection);
        }

        public async Task<bool> TryConnectAsync(bool isReconnect = false)
        {
            HubConnection? connection = _connection;
            if (connection is null)
            {
                return false;
            }
            // A reconnect gets a few attempts; a first connect reports failure at once.
            int attempts = isReconnect ? 3 : 1;
            for (int i = 0; i < attempts; i++)
            {
                if (i > 0)
                {
                    await Task.Delay(1000);
                }
                try
                {
                    switch (connection.State)
                    {
                        case HubConnectionState.Connected:
                            return true;
                        case HubConnectionState.Disconnected:
                            await connection.StartAsync();
                            break;
                        default:
                            // Starting or reconnecting already: wait for the outcome.
                            for (int w = 0; w < 300 && connection.State is HubConnectionState.Connecting or HubConnectionState.Reconnecting; w++)
                            {
                                // Up to 300 polls of 100 ms, about 30 seconds, then the state
                                // check below decides.
                                await Task.Delay(100);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Logged, not rethrown; continue skips the state check and goes to the next
                    // attempt, or returns false after the last one.
                    Console.WriteLine($"ApiClient: connection failed: {ex.Message}");
                    continue;
                }
                if (connection.State == HubConnectionState.Connected)
                {
                    await OnUpAsync(connection);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Stops but keeps the connection, so TryConnectAsync can start it again.
        /// </summary>
        public async Task DisconnectAsync()
        {
            if (_connection is not null)
            {
                await _connection.StopAsync();
            }
        }

        private async Task OnUpAsync(HubConnection connection)
        {
            if (connection != _connection || _connectedRaised)
            {
                return;
            }
            _connectedRaised = true;
            await RaiseAsync(Connected);
        }

        /// <summary>
        /// Mirrors OnUpAsync, so a start that never reached Connected never reports a disconnect.
        /// </summary>
        private async Task OnLostAsync(HubConnection connection)
        {
            if (connection != _connection || !_connectedRaised)
            {
                return;
            }
            _connectedRaised = false;
            await RaiseAsync(Disconnected);
        }

        /// <summary>Calls every handler in turn; one that fails does not stop the others.</summary>
        private static async Task RaiseAsync(Func<Task>? handlers)
        {
            if (handlers is null)
            {
                return;
            }
            foreach (Func<Task> handler in handlers.GetInvocationList())
            {
                try
                {
                    await handler();
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"ApiClient: event handler failed: {ex}");
                }
            }
        }
    }
}
