using Microsoft.AspNetCore.SignalR.Client;

namespace Shared.Client.Interfaces
{
    /// <summary>The app's one SignalR connection to the API server.</summary>
    public interface IApiClient
    {
        bool IsConnected { get; }

        Guid? TerminalId { get; }

        /// <summary>New per instance; sent to the server, which stamps it on the events this connection causes.</summary>
        Guid SyncId { get; }

        string Domain { get; }

        int Port { get; }

        /// <summary>The current hub connection (null before <see cref="InitAsync"/>).</summary>
        HubConnection? Connection { get; }

        /// <summary>Raised when <see cref="InitAsync"/> has built a new hub connection.</summary>
        event Action<HubConnection>? ConnectionCreated;

        /// <summary>Raised after a successful start and after an automatic reconnect.</summary>
        event Func<Task>? Connected;

        /// <summary>Raised when the connection is lost or closed.</summary>
        event Func<Task>? Disconnected;

        /// <summary>Builds a new connection for the host, port and terminal (stopping the previous one); does not start it.</summary>
        Task InitAsync(string host, int port, Guid? terminalId);

        /// <summary>Starts the connection; returns false instead of throwing when it cannot.</summary>
        Task<bool> TryConnectAsync(bool isReconnect = false);

        Task DisconnectAsync();
    }
}
