/*
 * Keeps document status codes and fixed status ids as constants, and carries one status's id, code
 * and name.
 */
namespace Shared.Common.Entities
{
    public class DocumentStatus
    {
        public const string Draft = "draft";
        public const string Open = "O";
        public const string InTransit = "intransit";
        public const string Finished = "finished";
        public const string Canceled = "canceled";

        /// <summary>
        /// Ids are matched against Id and codes against Code; IsSavable reads only Code, so a
        /// status that has an id but no code is not savable.
        /// </summary>
        public static readonly Guid DraftId = new("5d1e0000-0000-4000-8000-000000000001");
        public static readonly Guid OpenId = new("5d1e0000-0000-4000-8000-000000000002");
        public static readonly Guid ConfirmedId = new("5d1e0000-0000-4000-8000-000000000003");
        public static readonly Guid InTransitId = new("5d1e0000-0000-4000-8000-000000000004");

        public Guid? Id { get; set; }
        public string? Code { get; set; }
        public string? Name { get; set; }

        /// <summary>Only draft and open documents may still be changed and saved.</summary>
        public bool IsSavable() => Code == Draft || Code == Open;
    }
}
