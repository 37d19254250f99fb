using Reporting.Entities;

namespace Reporting.Interfaces
{
    public interface IReportFileService
    {
        /// <summary>Report files of one type ("documents", "palletlabels", "packaginglabels").</summary>
        Task<List<ReportFile>> GetByTypeIdAsync(string typeId);
    }
}
