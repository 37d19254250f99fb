namespace Shared.Util
{
    /// <summary>The outcome of an operation that may fail with messages instead of an exception.</summary>
    public class OperationResult<T>
    {
        private OperationResult(bool ok, T value, IReadOnlyList<string> errors)
        {
            Ok = ok;
            Value = value;
            Errors = errors;
        }

        public bool Ok { get; }

        /// <summary>The result; default when <see cref="Ok"/> is false.</summary>
        public T Value { get; }

        public IReadOnlyList<string> Errors { get; }

        public static OperationResult<T> Success(T value) => new(true, value, []);

        public static OperationResult<T> Failure(params string[] errors) => new(false, default!, errors);

        public string FirstErrorMessage() => Errors.FirstOrDefault() ?? string.Empty;
    }
}
