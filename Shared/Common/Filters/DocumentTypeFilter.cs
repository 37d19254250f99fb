/*
 * Carries an optional active-flag criterion for document type queries.
 */
namespace Shared.Common.Filters
{
    public class DocumentTypeFilter
    {
        public bool? IsActive { get; set; }
    }
}
