using System.Text.RegularExpressions;
using Shared.Common.Entities;

namespace Shared.Common.Validators
{
    /// <summary>
    /// An egg producer code is the production system digit (0 organic, 1 free range, 2 barn, 3 cage),
    /// the two-letter country code and the establishment number, e.g. 1PT1234 (spaces and hyphens are
    /// ignored). With a production system given, the code must start with that system's code.
    /// </summary>
    public partial class EggProducerCodeValidator
    {
        private const string PropertyName = nameof(Lot.EggProducerCode);

        public ValidationResult Validate(string? eggProducerCode, EggProductionSystem? eggProductionSystem = null)
        {
            return new ValidationResult(GetFailures(eggProducerCode, eggProductionSystem));
        }

        private static IEnumerable<ValidationFailure> GetFailures(string? eggProducerCode, EggProductionSystem? eggProductionSystem)
        {
            if (string.IsNullOrWhiteSpace(eggProducerCode))
            {
                yield return new ValidationFailure(PropertyName, "Código de produtor não definido");
                yield break;
            }

            var code = Normalize(eggProducerCode);
            if (!CodePattern().IsMatch(code))
            {
                yield return new ValidationFailure(PropertyName, "Código de produtor inválido (sistema, país e estabelecimento, ex.: 1PT1234)");
                yield break;
            }

            var systemCode = eggProductionSystem?.Code?.Trim();
            if (systemCode is { Length: 1 } && char.IsDigit(systemCode[0]) && code[0] != systemCode[0])
            {
                yield return new ValidationFailure(PropertyName, $"O código de produtor tem de começar por {systemCode} ({eggProductionSystem!.Name})");
            }
        }

        private static string Normalize(string code)
        {
            return code.Replace(" ", string.Empty).Replace("-", string.Empty).Trim().ToUpperInvariant();
        }

        [GeneratedRegex("^[0-3][A-Z]{2}[A-Z0-9]+$")]
        private static partial Regex CodePattern();
    }
}
