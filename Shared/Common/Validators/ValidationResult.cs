/*
 * Copies a failure sequence into a list once; the result is valid when that list is empty.
 */
namespace Shared.Common.Validators
{
    public class ValidationResult
    {
        public ValidationResult(IEnumerable<ValidationFailure> errors)
        {
            Errors = [.. errors];
        }

        public List<ValidationFailure> Errors { get; }

        public bool IsValid => Errors.Count == 0;
    }
}
