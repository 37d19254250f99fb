/*
 * Settings bar that hands barcode key presses and terminal-settings clicks to its parent through
 * callbacks. HandleBarcodeKeyDown logs the key with the current BarcodeText, then passes both
 * together to OnBarcodeKeyDown.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;

namespace Server.Client.Components
{
    public partial class SettingsComponent : ComponentBase
    {
        #region Properties

        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object>? AdditionalAttributes { get; set; }

        /// <summary>
        /// Not a parameter, so a parent can't set it through markup; its value at the moment of a
        /// key press is what the callback receives.
        /// </summary>
        public string? BarcodeText { get; set; }

        [Parameter, EditorRequired]
        public required EventCallback<(KeyboardEventArgs e, string? BarcodeText)> OnBarcodeKeyDown { get; set; }

        [Parameter, EditorRequired]
        public required EventCallback<MouseEventArgs> OnTerminalSettingsClick { get; set; }

        [Inject] private IJSRuntime JSRuntime { get; set; } = default!;
        [Inject] private IDialogService DialogService { get; set; } = default!;

        #endregion

        async Task HandleBarcodeKeyDown(KeyboardEventArgs e)
        {
            Console.WriteLine($"1 HandleBarcodeKeyDown: {e.Key}, BarcodeText: {BarcodeText}");
            // Awaited, so the parent's handler finishes before this method returns.
            await OnBarcodeKeyDown.InvokeAsync((e, BarcodeText));
        }

    }
}
