/*
 * Collects text from the layout's text input as multi-part QR payloads and, once every part has
 * arrived, stores each document they carry that is not already present. Subscribing in
 * OnInitializedAsync routes each input through HandleTextInputAction into ParseText. ParseText
 * feeds the one QRCodeSeries that every call shares and deserializes it when it reports
 * completeness. Any exception shows its innermost message in a snackbar and closes the dialog.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Shared.Common.Entities;
using Shared.Interfaces;
using Shared.QR;
using Shared.Services;
using Server.Client.Services;

namespace Server.Client.Dialogs
{
    public partial class DocumentIntegrationDialog : ComponentBase, IDisposable
    {
        [CascadingParameter] private IMudDialogInstance? MudDialog { get; set; }
        [Inject] private IDialogService dialogService { get; set; } = null!;
        [Inject] private ISnackbar snackbar { get; set; } = null!;
        [Inject] private IDocumentService documentService { get; set; } = null!;
        [Inject] private LayoutService LayoutService { get; set; } = null!;
        
        /// <summary>
        /// Parts build up here across calls for as long as this dialog lives, so a series may
        /// arrive over several separate inputs.
        /// </summary>
        private readonly QRCodeSeries _qrCodeSeries = new(MaxPartSizeDefs.Client);

        protected override async Task OnInitializedAsync()
        {
            // Dispose removes this handler again, so the service stops calling into the dialog
            // once it is gone.
            LayoutService.OnTextInputAction += HandleTextInputAction;
            await Task.CompletedTask;
        }

        private async void HandleTextInputAction(string text)
        {
            await ParseText(text);
        }

        private async Task ParseText(string text)
        {
            try
            {
                // Text without this prefix is ignored, with no message.
                if (text.StartsWith("mpQR"))
                {
                    //Extrair Apenas o Necessário Ex: 'mpQR,1,2=Data', Extrair '1', Extrair '2' e Extrair 
                    var equalIndex = text.IndexOf('=');

                    // IndexOf finds the first '=', so data may itself contain '='. With no '=' the
                    // index is -1 and this range throws, which the catch reports as an error.
                    var header = text[..equalIndex];
                    
                    // The counts are the header's comma-separated fields: for "mpQR,1,12=Data"
                    // the part is 1 of 12.
                    var headerFields = header.Split(',');
                    // Fields that are missing or not numeric throw here and reach the catch.
                    var partNumber = int.Parse(headerFields[1]);
                    var totalPartsNumber = int.Parse(headerFields[2]);
                    
                    var data = text[(equalIndex + 1)..];
                    
                    var qrCodePart = new QRCodePart(partNumber, totalPartsNumber, data);

                    // Parts numbered 0, with a total of 0 or with empty data are dropped, so
                    // "mpQR,0,3=x" adds nothing.
                    if (qrCodePart.PartNumber != 0 && qrCodePart.TotalParts != 0 && qrCodePart.Data.Length != 0)
                    {
                        _qrCodeSeries.AddPart(qrCodePart);

                        if (_qrCodeSeries.IsComplete())
                        {
                            var documents = new DocumentQRService().DeserializeDocuments(_qrCodeSeries);

                            foreach (var document in documents)
                            {
                                if (document.DocumentTypeCode == "GT")
                                {
                                    // A null Id makes .Value throw, which ends the loop and closes
                                    // the dialog.
                                    var integratedDocument =
                                        await documentService.FindByIdAsync(document.Id!.Value);

                                    if (integratedDocument != null)
                                    {
                                        // An existing record with the same Id is kept and only a
                                        // warning is shown, so sending the same series again adds
                                        // no duplicates.
                                        snackbar.Add("Documento já integrado", Severity.Warning, options => options.CloseAfterNavigation = true);
                                    }
                                    else
                                    {
                                        await documentService.ForceCreateAsync(document);
                                    }
                                }
                                else
                                {
                                    var integratedDocument =
                                        await documentService.FindByIdAsync(document.Id!.Value);
                                    
                                    if (integratedDocument != null)
                                    {
                                        snackbar.Add("Documento já integrado", Severity.Warning, options => options.CloseAfterNavigation = true);
                                    }
                                    else
                                    {
                                        await documentService.ForceCreateAsync(document);
                                    }
                                }
                            }
                        }
                    }

                    return;
                }
            }
            catch (Exception e)
            {
                while(e.InnerException != null) e = e.InnerException;
                
                // The loop above walks to the innermost exception, so the message shows the root
                // cause instead of a wrapper.
                snackbar.Add($"Erro: {e.Message}", Severity.Error, options => options.CloseAfterNavigation = true);
                
                MudDialog?.Close();
            }
        }

        public void Dispose() => LayoutService.OnTextInputAction -= HandleTextInputAction;
    }
}
