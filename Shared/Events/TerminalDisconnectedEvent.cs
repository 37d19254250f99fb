/*
 * Message naming a terminal that disconnected, with optional sync id.
 */
namespace Shared.Events
{
    public class TerminalDisconnectedEvent
    {
        public Guid? SyncId { get; set; }
        public Guid? TerminalId { get; set; }
    }
}
