namespace Shared.Common.Models
{
    /// <summary>The printer attached to the terminal itself, used to print document headers locally.</summary>
    public class ScaleModel
    {
        /// <summary>Printer path (or name) on the terminal.</summary>
        public string? DocumentPrinter { get; init; }

        /// <summary>The printer's command language.</summary>
        public string? DocumentPrinterType { get; init; }
    }
}
