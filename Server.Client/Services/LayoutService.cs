/*
 * Holds shared layout state and notifications for the client. Pages change the PageLayout flags
 * through SetPageLayout or its shorthand setters, and each change raises OnLayoutChanged so the
 * layout re-renders. BeginBusy returns a disposable handle that holds up a busy counter until
 * disposed, so overlapping operations keep IsBusy true until the last one ends. SetConnectedAsync
 * records the connection state and awaits the matching handlers in turn. The Raise methods relay
 * text input and state changes to their subscribers.
 */
using Shared.Client.Interfaces;

namespace Server.Client.Services;

public partial class LayoutService
{
    private readonly IApiClient _apiClient;

    public LayoutService(IApiClient apiClient) => _apiClient = apiClient;

    #region Properties

    public event Action<string>? OnTextInputAction;  
    public event Func<Task>? Connected;
    public event Func<Task>? Disconnected;

    public bool IsConnected { get; set; }

    public event Action? OnStateChanged;

    /// <summary>Raised when a page changes the layout flags, so the layout renders them.</summary>
    public event Action? OnLayoutChanged;

    /// <summary>Events caused by this session's own saves carry this id.</summary>
    public Guid SyncId => _apiClient.SyncId;

    public bool IsViewMode { get; set; }

    public PageLayout Layout { get; } = new();
    #endregion

    #region Fields

    /// <summary>
    /// A counter rather than a flag so overlapping operations nest: two BeginBusy calls then one
    /// Dispose leave 1, and IsBusy stays true.
    /// </summary>
    private int _busyCount;

    #endregion

    public bool IsBusy => _busyCount > 0;

    public IDisposable BeginBusy()
    {
        // Incremented before OnLayoutChanged fires, so handlers already see IsBusy as true.
        Interlocked.Increment(ref _busyCount);
        OnLayoutChanged?.Invoke();
        return new BusyHandle(this);
    }

    private sealed partial class BusyHandle : IDisposable
    {
        private LayoutService? _svc;

        public BusyHandle(LayoutService svc) => _svc = svc;

        /// <summary>Ends this busy period once, however often it is disposed.</summary>
        public void Dispose()
        {
            // Exchange swaps in null and returns the previous value atomically, so only the first
            // Dispose gets the service back and decrements.
            if (Interlocked.Exchange(ref _svc, null) is { } svc)
            {
                Interlocked.Decrement(ref svc._busyCount);
                svc.OnLayoutChanged?.Invoke();
            }
        }
    }

    public void RaiseTextInput(string text) => OnTextInputAction?.Invoke(text);

    public void RaiseStateChanged() => OnStateChanged?.Invoke();

    public async Task SetConnectedAsync(bool connected)
    {
        // Set before the handlers run, so they read the new state.
        IsConnected = connected;
        var handlers = connected ? Connected : Disconnected;
        // Invoking a multicast Func<Task> directly would return only the last handler's task, so
        // each handler is awaited in turn; an exception in one stops the rest.
        if (handlers != null)
            foreach (Func<Task> handler in handlers.GetInvocationList())
                await handler();
    }

    public void SetPageLayout(Action<PageLayout> change)
    {
        // Layout has no setter, so every change lands on the one shared instance that all readers
        // see.
        change(Layout);
        OnLayoutChanged?.Invoke();
    }

    public void SetBarcodeReaderVisibility(bool visible) => SetPageLayout(x => x.ShowBarcodeReader = visible);

    public void SetBarcodeReaderBufferVisibility(bool visible) => SetPageLayout(x => x.ShowBarcodeReaderBuffer = visible);

    public void SetTerminalSettingsClickAction(Func<Task>? action) => SetPageLayout(x => x.TerminalSettingsClickAction = action);

    /// <summary>What the layout shows around the current page.</summary>
    public class PageLayout
    {
        public bool ShowSettingsButton { get; set; } = true;
        public bool ShowBarcodeReader { get; set; }
        public bool ShowBarcodeReaderBuffer { get; set; }
        public Func<Task>? TerminalSettingsClickAction { get; set; }
    }
}
