// Stand-in for the report renderer/printer library, written for this project (not the real library).
namespace Shared.Entities
{
    /// <summary>Report settings shared by every report run.</summary>
    public static class ReportRunner
    {
        /// <summary>Text printed at the foot of every document report.</summary>
        public static string footerText = string.Empty;
    }
}
