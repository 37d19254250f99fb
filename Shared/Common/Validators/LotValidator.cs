/*
 * Checks a Lot in three stages: presence of each property its requirement flag marks Required, the
 * producer code through EggProducerCodeValidator, and the order of the dates that are present.
 * Date order is checked whatever the flags say.
 */
using Shared.Common.Entities;
using Shared.Common.Enums;

namespace Shared.Common.Validators
{
    /// <summary>
    /// A lot must carry every property its requirements mark Required; a producer code it carries must
    /// be valid for its production system, and its dates must be in order (laid, produced, best before).
    /// </summary>
    public class LotValidator : ValidatorBase<Lot>
    {
        private readonly EggProducerCodeValidator _eggProducerCodeValidator = new();

        protected override IEnumerable<ValidationFailure> GetFailures(Lot lot)
        {
            // Only Required triggers a missing-value failure; the production system is present
            // when either the navigation or the Id is set.
            if (lot.EggProductionSystemRequirement == PropertyRequirement.Required && lot.EggProductionSystem is null && lot.EggProductionSystemId is null)
            {
                yield return new ValidationFailure(nameof(Lot.EggProductionSystem), "Sistema de produção não definido");
            }

            // A Required blank code gives a single missing-code failure and no further validation.
            // A non-blank code is validated unless its requirement is NotNeeded, so a code entered
            // under an optional requirement is still checked.
            if (lot.EggProducerCodeRequirement == PropertyRequirement.Required && string.IsNullOrWhiteSpace(lot.EggProducerCode))
            {
                yield return new ValidationFailure(nameof(Lot.EggProducerCode), "Código de produtor não definido");
            }
            else if (lot.EggProducerCodeRequirement != PropertyRequirement.NotNeeded && !string.IsNullOrWhiteSpace(lot.EggProducerCode))
            {
                // Failures from the producer code validator are passed on unchanged, under
                // whatever property names it gives them.
                foreach (var failure in _eggProducerCodeValidator.Validate(lot.EggProducerCode, lot.EggProductionSystem).Errors)
                {
                    yield return failure;
                }
            }

            if (lot.LayDateRequirement == PropertyRequirement.Required && lot.LayDate is null)
            {
                yield return new ValidationFailure(nameof(Lot.LayDate), "Data de postura não definida");
            }

            if (lot.ProductionDateRequirement == PropertyRequirement.Required && lot.ProductionDate is null)
            {
                yield return new ValidationFailure(nameof(Lot.ProductionDate), "Data de produção não definida");
            }

            if (lot.BestBeforeDateRequirement == PropertyRequirement.Required && lot.BestBeforeDate is null)
            {
                yield return new ValidationFailure(nameof(Lot.BestBeforeDate), "Data de validade não definida");
            }

            // Only the calendar dates are compared: laid on the 5th at 18:00 and produced on the
            // 5th at 08:00 passes.
            if (lot.LayDate is not null && lot.ProductionDate is not null && lot.LayDate.Value.Date > lot.ProductionDate.Value.Date)
            {
                yield return new ValidationFailure(nameof(Lot.LayDate), "A data de postura não pode ser posterior à data de produção");
            }

            // The best-before date is compared with the production date, or with the lay date when
            // there is no production date. A best-before date equal to that date passes.
            var earliest = lot.ProductionDate ?? lot.LayDate;
            if (lot.BestBeforeDate is not null && earliest is not null && lot.BestBeforeDate.Value.Date < earliest.Value.Date)
            {
                yield return new ValidationFailure(nameof(Lot.BestBeforeDate), "A data de validade não pode ser anterior à data de produção");
            }
        }
    }
}
