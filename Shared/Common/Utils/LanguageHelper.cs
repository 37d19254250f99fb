using System.Text;
using Shared.Common.ValueObjects;

namespace Shared.Common.Utils
{
    /// <summary>Texts shown to the terminal user (Portuguese, as the pages' other labels).</summary>
    public static class LanguageHelper
    {
        /// <summary>
        /// The readable name of an operation type for the document's tag bar, e.g. "Entrada" for incoming. An
        /// unknown code is split into words ("crossDock" -> "Cross dock"); null gives an empty text.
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

            return SplitWords(operationType.Code);
        }

        private static string SplitWords(string? code)
        {
            if (string.IsNullOrWhiteSpace(code))
            {
                return string.Empty;
            }

            var text = new StringBuilder(code.Length + 4);
            for (int i = 0; i < code.Length; i++)
            {
                char c = code[i];
                if (c is '_' or '-' or ' ')
                {
                    if (text.Length > 0 && text[^1] != ' ')
                    {
                        text.Append(' ');
                    }

                    continue;
                }

                if (char.IsUpper(c) && text.Length > 0 && text[^1] != ' ' && !char.IsUpper(code[i - 1]))
                {
                    text.Append(' ');
                }

                text.Append(text.Length == 0 ? char.ToUpperInvariant(c) : char.ToLowerInvariant(c));
            }

            return text.ToString().Trim();
        }
    }
}
