using Shared.Common.Entities;

namespace Shared.Common.Models
{
    /// <summary>
    /// What the terminal may do with a document. Only open documents (status code "O", the status
    /// every new document starts in) that no other terminal holds can be closed, cancelled or sent in
    /// transit.
    /// </summary>
    public class TerminalActions
    {
        private const string GoodsTransferTypeCode = "GT";

        /// <summary>Save and close (finish): open documents, except goods transfers, which are closed on arrival after transit.</summary>
        public bool SaveAndClosePermission(DocumentModel document)
        {
            return IsEditable(document) && document.DocumentType?.Code != GoodsTransferTypeCode;
        }

        /// <summary>Cancel: any open document.</summary>
        public bool CancelDocumentPermission(DocumentModel document)
        {
            return IsEditable(document);
        }

        /// <summary>Save and send in transit: open goods transfers (GT) only.</summary>
        public bool SaveAndTransitPermission(DocumentModel document)
        {
            return IsEditable(document) && document.DocumentType?.Code == GoodsTransferTypeCode;
        }

        private static bool IsEditable(DocumentModel document)
        {
            return document.DocumentType is not null
                && document.DocumentStatus?.Code == DocumentStatus.Open
                && !document.IsLocked;
        }
    }
}
