using Shared.Common.ValueObjects;

namespace Shared.Common.Utils
{
    /// <summary>Texts shown to the terminal user (Portuguese, as the pages' other labels).</summary>
    public static class LanguageHelper
    {
        /// <summary>
        /// The readable name of an operation type for the document's tag bar, e.g. "Entrada" for incoming. An
        /// unknown code is shown as it is; null gives an empty text.
        /// </summary>
        public static string SplitOperationDescription(OperationType? operationType)
        {
            if (operationType is null)
            {
                return string.Empty;
            }

            if (operationType == OperationType.Incoming)
            {
                return "Entrada";
            }

            if (operationType == OperationType.Outgoing)
            {
                return "Saída";
            }

            if (operationType == OperationType.Internal)
            {
                return "Transferência interna";
            }

            if (operationType == OperationType.External)
            {
                return "Transferência externa";
            }

            return operationType.Code ?? string.Empty;
        }
    }
}
