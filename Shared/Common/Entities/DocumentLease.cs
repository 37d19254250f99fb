/*
 * Lease of a document by a terminal, with the codes of both and the time the lease expires.
 */
namespace Shared.Common.Entities
{
    public class DocumentLease
    {
        public Guid? Id { get; set; }
        public Guid? DocumentId { get; set; }
        public Guid? TerminalId { get; set; }
        public string? TerminalCode { get; set; }
        public string? DocumentCode { get; set; }
        public DateTime ExpirationDate { get; set; }
    }
}
