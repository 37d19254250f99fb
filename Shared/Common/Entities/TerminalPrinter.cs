/*
 * Names a printer attached to a terminal, with a description and the Printer details.
 */
namespace Shared.Common.Entities
{
    public class TerminalPrinter
    {
        public Guid? Id { get; set; }
        public Guid? TerminalId { get; set; }
        public Terminal? Terminal { get; set; }
        public string? Name { get; set; }
        public string? Description { get; set; }
        public Printer? Printer { get; set; }
    }
}
