namespace Shared.Common.Validators
{
    /// <summary>Rules over one kind of object, checked whole (Validate) or per property for a MudForm (ValidateValue).</summary>
    public abstract class ValidatorBase<T>
        where T : class
    {
        public ValidationResult Validate(T instance)
        {
            return new ValidationResult(GetFailures(instance));
        }

        /// <summary>
        /// For MudForm's Validation parameter: the messages of the rules on one property of the form's
        /// model (the entity, or its model class).
        /// </summary>
        public Func<object, string, Task<IEnumerable<string>>> ValidateValue => (model, propertyName) =>
        {
            var instance = ToInstance(model);
            IEnumerable<string> messages = instance is null
                ? []
                : [.. GetFailures(instance).Where(f => f.PropertyName == propertyName).Select(f => f.ErrorMessage)];
            return Task.FromResult(messages);
        };

        protected abstract IEnumerable<ValidationFailure> GetFailures(T instance);

        /// <summary>The object to check for a form model; validators of entities with a model class also take the model.</summary>
        protected virtual T? ToInstance(object model)
        {
            return model as T;
        }
    }
}
