namespace Shared.Common.ValueObjects
{
    /// <summary>
    /// The kind of stock movement a document type makes. Compared by its code, so an operation type
    /// read back from the server equals the static instance of the same code.
    /// </summary>
    public sealed record OperationType(string Code)
    {
        public static readonly OperationType Incoming = new("incoming");
        public static readonly OperationType Outgoing = new("outgoing");
        public static readonly OperationType Internal = new("internal");
        public static readonly OperationType External = new("external");
    }
}
