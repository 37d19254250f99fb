/*
 * Report file record: optional id, name and string file type id.
 */
namespace Reporting.Entities
{
    public class ReportFile
    {
        public Guid? Id { get; set; }
        public string? Name { get; set; }
        public string? ReportFileTypeId { get; set; }
    }
}
