/*
 * Message naming a terminal that connected, with optional sync id.
 */
namespace Shared.Events
{
    public class TerminalConnectedEvent
    {
        public Guid? SyncId { get; set; }
        public Guid? TerminalId { get; set; }
    }
}
