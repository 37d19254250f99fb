namespace Shared.Common.Entities
{
    /// <summary>A printer installed on a terminal, as the terminal reports it.</summary>
    public class Printer
    {
        public string? Name { get; set; }
        public string? Description { get; set; }
    }
}
