/*
 * Sends hub method calls over the connection owned by IApiClient and hands server pushes to the
 * entity event store. Before each call it waits up to 15 seconds for a connection that is starting
 * or reconnecting. It fails at once when there is no connection or the connection is disconnected.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Shared.Client.Interfaces;
using Shared.Events.Interfaces;

namespace Shared.Client.Network
{
    public class ApiHubClient : IApiHubClient
    {
        /// <summary>How long a call waits for a connection that is starting or reconnecting.</summary>
        private static readonly TimeSpan ConnectWait = TimeSpan.FromSeconds(15);

        private readonly IApiClient _apiClient;
        private readonly IEntityEventStore _eventStore;

        public ApiHubClient(IApiClient apiClient, IEntityEventStore eventStore)
        {
            _apiClient = apiClient;
            _eventStore = eventStore;
            // Subscribing covers connections created later, and attaching here covers one made
            // before this constructor ran, so every connection gets the OnEvent handler.
            _apiClient.ConnectionCreated += Attach;
            if (_apiClient.Connection is not null)
            {
                Attach(_apiClient.Connection);
            }
        }

        public async Task<T> InvokeAsync<T>(string method, params object?[] args)
        {
            HubConnection connection = await GetConnectionAsync();
            return await connection.InvokeCoreAsync<T>(method, args);
        }

        public async Task InvokeAsync(string method, params object?[] args)
        {
            HubConnection connection = await GetConnectionAsync();
            await connection.InvokeCoreAsync(method, args);
        }

        /// <summary>Server events arrive as "OnEvent"(eventKey, json).</summary>
        private void Attach(HubConnection connection)
        {
            connection.On<string, string>("OnEvent", (eventKey, json) => _eventStore.Publish(eventKey, json));
        }

        private async Task<HubConnection> GetConnectionAsync()
        {
            DateTime until = DateTime.UtcNow + ConnectWait;
            while (true)
            {
                HubConnection? connection = _apiClient.Connection;
                if (connection?.State == HubConnectionState.Connected)
                {
                    return connection;
                }
                // Re-read on each pass, so a connection replaced by InitAsync is picked up. Null
                // or Disconnected throws at once, while Connecting or Reconnecting is polled every
                // 100 ms until the deadline.
                bool pending = connection?.State is HubConnectionState.Connecting or HubConnectionState.Reconnecting;
                if (!pending || DateTime.UtcNow >= until)
                {
                    throw new InvalidOperationException("Sem ligação ao servidor.");
                }
                await Task.Delay(100);
            }
        }
    }
}
