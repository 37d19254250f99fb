/*
 * Connects the client to the API, makes sure a handheld terminal is selected, and keeps the
 * connection state and terminal data current. On start-up it registers a script key listener,
 * subscribes to layout-service and terminal-change events, reads a saved terminal id from local
 * storage and connects using the page's host and port. When the API client raises Connected, the
 * runtime version is compared with the server's. An older runtime reloads the page; otherwise the
 * terminal is loaded, or picked in a dialog and saved. Disconnects and app-resume signals update
 * isConnected and notify the layout service.
 */
using MudBlazor;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using NuGet.Versioning;
using Server.Client.Dialogs;
using Server.Client.Services;
using Shared.Client.Interfaces;
using Shared.Client.Services;
using Shared.Common.Entities;
using Shared.Common.Models;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Util;

namespace Server.Client.Layout {
    public partial class MainLayout : LayoutComponentBase {
        private string buffer { get; set; }
        /// <summary>
        /// Passed to the script key listener so that it can call OnTextInput and OnAppResumed;
        /// created in OnInitializedAsync.
        /// </summary>
        private DotNetObjectReference<MainLayout> _objRef = null;

        [Inject] private ISnackbar snackbar { get; set; }
        [Inject] private ITerminalService terminalService { get; set; }
        [Inject] private ApiReleaseService releaseService { get; set; }
        [Inject] private IAppHelperService appHelperService { get; set; }
        [Inject] private ILocalStorageService localStorage { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private LayoutService layoutService { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private IEntityEventStore EntityEventStore { get; set; }
        [Inject] private IDiagnosticsService DiagnosticsService { get; set; }
        [Inject] private IDialogService DialogService { get; set; }
        [Inject] private IApiClient ApiClient { get; set; }

        string menuBarClass => "d-flex flex-wrap justify-space-between align-center";

        bool LoaderVisible {get;set;}

        private bool isConnected {get;set;}
       bool isInitializing = false;
        bool isTerminalSelected = false;
        public TerminalModel CurrentTerminal;
        /// <summary>
        /// Set when the app resumes while connected; a disconnect arriving while it is set leads to
        /// a reconnect attempt instead of showing the layout as disconnected.
        /// </summary>
        private bool isReturningToApp = false;

        EventCallback<MouseEventArgs> TerminalSettingsClickCallback =>
        EventCallback.Factory.Create<MouseEventArgs>(this, TerminalSettingsClick);

        /// <summary>
        /// Requires CurrentTerminal to be set with a non-null Id, because of the cast to Guid.
        /// </summary>
        async Task TerminalSettingsClick()
        {
            var options = new DialogOptions
            {
                FullScreen = true
            };
            var parameters = new DialogParameters<TerminalSettingsDialog>
            {
                {
                    x => x.TerminalId, (Guid)CurrentTerminal.Id
                }
            };
            var dialog = await DialogService.ShowAsync<TerminalSettingsDialog>(null, parameters, options);
            var result = await dialog.Result;
            if (result != null && result.Data != null){
                var terminal = result.Data as Terminal;
                if (terminal != null){
                    // Reloads the terminal by id with PdaIncludes instead of using the dialog's
                    // object, so the model holds the same related data that
                    // CheckVersionAndLoadTerminal loads.
                    var t=await terminalService.FindByIdAsync((Guid)terminal.Id,TerminalUtil.PdaIncludes);
                    CurrentTerminal=new TerminalModel(t);
                }
            }
        }

        /// <summary>
        /// Raised by layoutService, for example via OnAppResumed. When connected, it opens a 500 ms
        /// window in which a disconnect triggers a reconnect; otherwise it tries to reconnect at
        /// once and re-renders.
        /// </summary>
        async void HandleStateChanged(){
            if (isConnected){
                isReturningToApp=true;
                // Not awaited, so the window closes after the delay whether or not a disconnect
                // arrived.
                _ = Task.Run(WaitForStateContext);
            }
            else{
                isConnected = await ApiClient.TryConnectAsync(true);
                StateHasChanged();
            }
        }

        private async Task WaitForStateContext()
    {
        await Task.Delay(500);
        isReturningToApp = false;
    }

        /// <summary>
        /// Returns true without reconnecting if already connected for the same terminal id.
        /// Otherwise it disconnects first and removes the handlers before adding them again, so
        /// switching terminals does not attach them twice.
        /// </summary>
        async Task<bool> Connect(String apiHost, int apiPort, Guid? terminalId)
        {
            try
            {
                if (ApiClient.IsConnected) {
                    var id=ApiClient.TerminalId;
                    // Nullable Guid comparison: a null id on both sides also counts as a match.
                    if (id == terminalId) {
                        return true;
                    }
                    await ApiClient.DisconnectAsync();
                    ApiClient.Connected -= OnConnected;
                    ApiClient.Disconnected -= OnDisconnected;
                }
                ApiClient.Connected += OnConnected;
                ApiClient.Disconnected += OnDisconnected;
                await ApiClient.InitAsync(apiHost,  apiPort, terminalId);
                return await ApiClient.TryConnectAsync(false);
            }
            catch (Exception ex)
            {
                // Any failure in disconnecting, initialising or connecting is shown in a message
                // box, and the method reports false.
                await DialogService.ShowMessageBoxAsync("Erro", ex.Message, "OK");
                return false;
            }
        }

        async Task CheckVersionAndLoadTerminal() {
            var runtimeVersion = appHelperService.RuntimeVersion;
            var serverVersion = await releaseService.GetServerVersionAsync();
            // Example: runtime 1.2.0 against server 1.3.0 forces a full reload of the current URI,
            // and nothing else in this method runs.
            if (runtimeVersion < serverVersion) {
                NavigationManager.NavigateTo(NavigationManager.Uri, true);
                return;
            }

            isConnected = true;

            Terminal? terminal = null;
            if (ApiClient.TerminalId != null) {
                terminal = await terminalService.FindByIdAsync((Guid)ApiClient.TerminalId, TerminalUtil.PdaIncludes);
            }
            // The terminal must exist, have a type and have the type code "handheld"; otherwise
            // the user must choose one. The choice is saved under "terminalId", the same key
            // OnInitializedAsync reads, and the method reconnects and returns without setting
            // CurrentTerminal.
            if ((terminal == null) || (terminal.TerminalType == null) ||
             (terminal.TerminalType.Code != "handheld")) {
                terminal=await ShowSelectTerminalDialog();
                await localStorage.SetItemAsync("terminalId", terminal.Id);
                await Connect(ApiClient.Domain, ApiClient.Port, terminal.Id);
                return;
            }
            CurrentTerminal=new TerminalModel(terminal);
            isTerminalSelected = true;
            isInitializing = false;
            return;
        }

        /// <summary>
        /// During the resume window, one reconnect is tried and the flag is cleared; any other
        /// disconnect just marks the layout disconnected. Either way the layout service gets the
        /// new state.
        /// </summary>
        async Task OnDisconnected()
        {
            if (isReturningToApp)
            {
                isReturningToApp = false;
                isConnected = await ApiClient.TryConnectAsync(true);
            }
            else
            {
                isConnected = false;
            }
            await layoutService.SetConnectedAsync(isConnected);
            StateHasChanged();
            await Task.CompletedTask;
        }

        /// <summary>
        /// Reopens the dialog until it returns a Terminal; backdrop clicks cannot close it, and
        /// empty or non-Terminal results start the loop again.
        /// </summary>
        private async Task<Terminal> ShowSelectTerminalDialog() 
        {
            var options = new DialogOptions()
            {
                Position = DialogPosition.Center,
                BackdropClick = false,
                NoHeader = false,
                FullWidth = true,
            };
            do
            {
                var dialog = await DialogService.ShowAsync<SelectTerminalDialog>(null, new DialogParameters(), options);
                var result = await dialog.Result;
                if (result != null && result.Data != null)
                {
                    var terminal = result.Data as Terminal;
                    if (terminal != null)
                    {
                        Console.WriteLine("ShowSelectTerminalDialog.return: " + terminal.Name);
                        return terminal;
                    }
                }
            } while (true);
        }

        /// <summary>
        /// Handlers are registered before Connect runs, so Connected and Disconnected events from
        /// the first connection reach this component.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _objRef = DotNetObjectReference.Create(this);
            await JSRuntime.InvokeVoidAsync("globalKeyListener.init", _objRef);
            var uri = new Uri(NavigationManager.Uri);
            EntityEventStore.RegisterHandler<EntityChangedEvent<Terminal, Guid>>(OnTerminalChanged);
            layoutService.OnStateChanged += HandleStateChanged;
            layoutService.OnLayoutChanged += () => InvokeAsync(StateHasChanged);
            var terminalId = await localStorage.GetItemAsync<Guid?>("terminalId");
            await Connect(uri.Host,  uri.Port, terminalId);
        }

        Action<bool>? _changeLoaderVisibility;
        /// <summary>
        /// Created lazily and cached, so every read returns the same delegate instance; InvokeAsync
        /// lets it be called from off the renderer's context.
        /// </summary>
        Action<bool> ChangeLoaderVisibility => _changeLoaderVisibility ??= visible =>
        {
            LoaderVisible = visible;
            InvokeAsync(StateHasChanged);
        };

        async Task OnConnected()
        {
            await CheckVersionAndLoadTerminal();
            await layoutService.SetConnectedAsync(true);
            await InvokeAsync(StateHasChanged);
        }

        void OnTerminalChanged(EntityChangedEvent<Terminal, Guid> e)
        {
            // Only changes to the current terminal matter; the refresh is dispatched through
            // InvokeAsync onto the component's context.
            if (CurrentTerminal != null && e.Id == CurrentTerminal.Id)
                InvokeAsync(RefreshCurrentTerminal);
        }

        /// <summary>Called by the global key listener with the text typed before Enter.</summary>
        [JSInvokable]
        public void OnTextInput(string text) => layoutService.RaiseTextInput(text);

        /// <summary>Called by the page script when the app becomes visible again.</summary>
        [JSInvokable]
        public void OnAppResumed() => layoutService.RaiseStateChanged();

        /// <summary>
        /// Refetches the current terminal with the same includes as elsewhere and re-renders; does
        /// nothing while no terminal is loaded.
        /// </summary>
        async Task RefreshCurrentTerminal()
        {
            if (CurrentTerminal?.Id != null)
            {
                System.Console.WriteLine("MainLayout - Refreshing terminal data...");
                var t=await terminalService.FindByIdAsync((Guid)CurrentTerminal.Id,TerminalUtil.PdaIncludes);
                CurrentTerminal=new TerminalModel(t);
                StateHasChanged();
            }
        }
    }
}
