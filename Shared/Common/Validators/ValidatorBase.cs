namespace Shared.Common.Validators
{
    /// <summary>Rules over one kind of object, checked whole.</summary>
    public abstract class ValidatorBase<T>
        where T : class
    {
        public ValidationResult Validate(T instance)
        {
            return new ValidationResult(GetFailures(instance));
        }

        protected abstract IEnumerable<ValidationFailure> GetFailures(T instance);
    }
}
