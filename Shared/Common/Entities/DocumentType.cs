/*
 * Describes a document type by id, code, name and description, with its operation type, printing
 * count, process id and active flag, and keeps the fixed ids of the built-in types and the RF
 * creator code as constants.
 */
using Shared.Common.ValueObjects;

namespace Shared.Common.Entities
{
    public class DocumentType
    {
        /// <summary>Code of the document type that RF orders are created as.</summary>
        public const string RFCreatorCode = "RF";

        /// <summary>
        /// These fixed ids are compared against Id, not against Code.
        /// </summary>
        public static readonly Guid GTId = new("d0c70000-0000-4000-8000-000000000001");
        public static readonly Guid RMId = new("d0c70000-0000-4000-8000-000000000002");
        public static readonly Guid MSId = new("d0c70000-0000-4000-8000-000000000003");
        public static readonly Guid EXId = new("d0c70000-0000-4000-8000-000000000004");
        public static readonly Guid ECId = new("d0c70000-0000-4000-8000-000000000005");
        public static readonly Guid RFId = new("d0c70000-0000-4000-8000-000000000006");

        public Guid? Id { get; set; }
        public string? Code { get; set; }
        public string? Name { get; set; }
        public string? Description { get; set; }
        public OperationType? OperationType { get; set; }
        public int NumberOfPrintings { get; set; }
        public Guid? BluePrismProcessId { get; set; }
        /// <summary>
        /// A new instance starts active.
        /// </summary>
        public bool IsActive { get; set; } = true;
    }
}
