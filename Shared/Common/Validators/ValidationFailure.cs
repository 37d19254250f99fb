namespace Shared.Common.Validators
{
    /// <summary>One broken rule: the property it concerns and the message shown to the user.</summary>
    public class ValidationFailure
    {
        public ValidationFailure(string propertyName, string errorMessage)
        {
            PropertyName = propertyName;
            ErrorMessage = errorMessage;
        }

        public string PropertyName { get; }

        public string ErrorMessage { get; }
    }
}
