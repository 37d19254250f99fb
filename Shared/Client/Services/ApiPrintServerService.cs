using Shared.Client.Interfaces;

namespace Shared.Client.Services
{
    public class ApiPrintServerService : ApiServiceBase
    {
        public ApiPrintServerService(IApiHubClient hub)
            : base(hub)
        {
        }

        /// <summary>Sends the document to the print server on the printer's terminal; true when the job was accepted.</summary>
        public Task<bool> PrintDocumentAsync(Guid printerTerminalId, Guid documentId, string printer, Guid? reportFileId, int numCopies) =>
            Hub.InvokeAsync<bool>("PrintServer_PrintDocumentAsync", printerTerminalId, documentId, printer, reportFileId, numCopies);

        /// <summary>Prints the document's pallet labels: only those of the given SSCC/LPN codes, or all when null.</summary>
        public Task<bool> PrintPalletLabelsAsync(Guid printerTerminalId, Guid documentId, string printer, string report, int numCopies, List<string>? ssccCodes) =>
            Hub.InvokeAsync<bool>("PrintServer_PrintPalletLabelsAsync", printerTerminalId, documentId, printer, report, numCopies, ssccCodes);

        public Task<bool> PrintOfflineShipmentAsync(Guid printerTerminalId, Guid offlineShipmentId, string printer, Guid? reportFileId, int numCopies) =>
            Hub.InvokeAsync<bool>("PrintServer_PrintOfflineShipmentAsync", printerTerminalId, offlineShipmentId, printer, reportFileId, numCopies);

        public Task<bool> PrintOfflinePalletLabelsAsync(Guid printerTerminalId, Guid offlineShipmentId, string printer, string report, int numCopies, List<string>? ssccCodes) =>
            Hub.InvokeAsync<bool>("PrintServer_PrintOfflinePalletLabelsAsync", printerTerminalId, offlineShipmentId, printer, report, numCopies, ssccCodes);
    }
}
