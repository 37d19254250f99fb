/*
 * Lists report files for a given type id through a single hub call and returns them as a list.
 */
using Reporting.Entities;
using Reporting.Interfaces;
using Shared.Client.Interfaces;

namespace Shared.Client.Services
{
    public class ApiReportFileService : ApiServiceBase, IReportFileService
    {
        public ApiReportFileService(IApiHubClient hub)
            : base(hub)
        {
        }

        public Task<List<ReportFile>> GetByTypeIdAsync(string typeId) =>
            Hub.InvokeAsync<List<ReportFile>>("ReportFile_GetByTypeIdAsync", typeId);
    }
}
