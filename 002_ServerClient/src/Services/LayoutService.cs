using Shared.Common.Models.Base;

namespace Server.Client.Services;

public partial class LayoutService
{
    #region Properties

    public event Action<string>? OnTextInputAction;  
    public event Func<Task>? Connected;
    public event Func<Task>? Disconnected;

    public bool IsConnected { get; set; }

    public event Action? OnStateChanged;
    #endregion

    #region Fields

    /// <summary>
    /// Counts overlapping busy periods; IsBusy stays true until every one has ended.
    /// </summary>
    private int _busyCount;

    #endregion

    public bool IsBusy => _busyCount > 0;
    
    
    private sealed partial class BusyHandle : IDisposable
    {
        private LayoutService? _svc;

    }
}
