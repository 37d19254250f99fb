/*
 * Checks a Document in two passes, yielding each failure lazily: first the header rules, then the
 * rules for every line and allocation. The operation type of the document's type decides which
 * locations and parties are required; NeedsOrigin and NeedsDestination keep that table for both
 * passes. Allocation rules come from a DocumentLineAllocationValidator built with the online flag,
 * and lot rules from LotValidator. Their failures are re-filed under the lines property and
 * prefixed with a product or line name. ValidateHeader runs only the first pass.
 */
using Shared.Common.Entities;
using Shared.Common.ValueObjects;

namespace Shared.Common.Validators
{
    /// <summary>
    /// Header: a document needs its type, series and status, and the parties and locations its
    /// operation type moves goods between (outgoing: origin and customer; incoming: destination and
    /// supplier; internal / external: two different locations). Lines: each needs its product, and each
    /// allocation passes the allocation rules and carries the locations of its operation type; lots
    /// entered on incoming documents pass the lot rules.
    /// </summary>
    public class DocumentValidator : ValidatorBase<Document>
    {
        /// <summary>
        /// Every line, allocation and lot failure is filed under this one property name; only its
        /// message prefix tells which line it belongs to.
        /// </summary>
        private const string LinesPropertyName = nameof(Document.DocumentLines);

        private readonly DocumentLineAllocationValidator _allocationValidator;
        private readonly LotValidator _lotValidator = new();

        /// <summary>
        /// The parameterless form validates as online.
        /// </summary>
        public DocumentValidator()
            : this(true)
        {
        }

        /// <param name="online">
        /// Online, allocations of lot-tracked products must carry a lot; offline they may not have one
        /// yet (the lot is created when the document reaches the server).
        /// </param>
        public DocumentValidator(bool online)
        {
            _allocationValidator = new DocumentLineAllocationValidator(online);
        }

        /// <summary>
        /// Runs the header rules alone, so faulty lines do not make this result invalid.
        /// </summary>
        public ValidationResult ValidateHeader(Document document)
        {
            return new ValidationResult(GetHeaderFailures(document));
        }

        protected override IEnumerable<ValidationFailure> GetFailures(Document document)
        {
            return GetHeaderFailures(document).Concat(GetLineFailures(document));
        }

        private static IEnumerable<ValidationFailure> GetHeaderFailures(Document document)
        {
            // Here and below, either the navigation or its foreign key satisfies the check.
            if (document.DocumentType is null && document.DocumentTypeId is null)
            {
                yield return new ValidationFailure(nameof(Document.DocumentType), "Tipo de documento não definido");
            }

            if (document.Series is null && document.SeriesId is null)
            {
                yield return new ValidationFailure(nameof(Document.Series), "Série não definida");
            }

            if (document.DocumentStatus is null && document.DocumentStatusId is null)
            {
                yield return new ValidationFailure(nameof(Document.DocumentStatus), "Estado do documento não definido");
            }

            // The operation type is read only from the DocumentType navigation. With only
            // DocumentTypeId set it is null, so the location, customer and supplier checks on the
            // header and on allocations are all skipped.
            var operationType = document.DocumentType?.OperationType;
            var hasOrigin = document.OriginLocation is not null || document.OriginLocationId is not null;
            var hasDestination = document.DestinationLocation is not null || document.DestinationLocationId is not null;

            if (NeedsOrigin(operationType) && !hasOrigin)
            {
                yield return new ValidationFailure(nameof(Document.OriginLocation), "Local de origem não definido");
            }

            if (NeedsDestination(operationType) && !hasDestination)
            {
                yield return new ValidationFailure(nameof(Document.DestinationLocation), "Local de destino não definido");
            }

            // Ids are compared from the navigation or the foreign key, so a DestinationLocationId
            // of X against an OriginLocation whose Id is X fails.
            if ((operationType == OperationType.Internal || operationType == OperationType.External) && hasOrigin && hasDestination
                && (document.OriginLocation?.Id ?? document.OriginLocationId) == (document.DestinationLocation?.Id ?? document.DestinationLocationId))
            {
                yield return new ValidationFailure(nameof(Document.DestinationLocation), "O local de destino tem de ser diferente do local de origem");
            }

            if (operationType == OperationType.Outgoing && document.Customer is null && document.CustomerId is null)
            {
                yield return new ValidationFailure(nameof(Document.Customer), "Cliente não definido");
            }

            if (operationType == OperationType.Incoming && document.Supplier is null && document.SupplierId is null)
            {
                yield return new ValidationFailure(nameof(Document.Supplier), "Fornecedor não definido");
            }
        }

        private IEnumerable<ValidationFailure> GetLineFailures(Document document)
        {
            var operationType = document.DocumentType?.OperationType;
            // A null line or allocation collection counts as empty.
            foreach (var line in document.DocumentLines ?? [])
            {
                // Prefix used in messages: the product's name, else the line description, else
                // "Linha 3" for line number 3.
                var lineName = line.Product?.Name ?? line.Description ?? $"Linha {line.LineNumber}";
                if (line.Product is null && line.ProductId is null)
                {
                    yield return new ValidationFailure(LinesPropertyName, $"{lineName}: produto não definido");
                }

                foreach (var allocation in line.DocumentLineAllocations ?? [])
                {
                    var name = allocation.Product?.Name ?? lineName;
                    // The nested failures keep their messages but lose their own property names,
                    // taking the lines property instead.
                    foreach (var failure in _allocationValidator.Validate(allocation).Errors)
                    {
                        yield return new ValidationFailure(LinesPropertyName, $"{name}: {failure.ErrorMessage}");
                    }

                    // Allocations need their own locations by the same table as the header; a
                    // location set only on the header does not satisfy this check.
                    if (NeedsOrigin(operationType) && allocation.OriginLocation is null && allocation.OriginLocationId is null)
                    {
                        yield return new ValidationFailure(LinesPropertyName, $"{name}: local de origem não definido");
                    }

                    if (NeedsDestination(operationType) && allocation.DestinationLocation is null && allocation.DestinationLocationId is null)
                    {
                        yield return new ValidationFailure(LinesPropertyName, $"{name}: local de destino não definido");
                    }

                    // Lot rules run only on incoming documents, and only for a loaded Lot object;
                    // a LotId alone is not checked.
                    if (operationType == OperationType.Incoming && allocation.Lot is not null)
                    {
                        foreach (var failure in _lotValidator.Validate(allocation.Lot).Errors)
                        {
                            yield return new ValidationFailure(LinesPropertyName, $"{name}: {failure.ErrorMessage}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Outgoing needs only an origin, Incoming only a destination, Internal and External both;
        /// a null operation type needs neither.
        /// </summary>
        private static bool NeedsOrigin(OperationType? operationType)
        {
            return operationType == OperationType.Outgoing || operationType == OperationType.Internal || operationType == OperationType.External;
        }

        private static bool NeedsDestination(OperationType? operationType)
        {
            return operationType == OperationType.Incoming || operationType == OperationType.Internal || operationType == OperationType.External;
        }
    }
}
