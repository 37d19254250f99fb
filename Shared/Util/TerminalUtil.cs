namespace Shared.Util
{
    /// <summary>Navigation paths to load with a terminal.</summary>
    public static class TerminalUtil
    {
        /// <summary>The terminal the handheld runs as: its type, location, series and print rules.</summary>
        public static readonly string[] PdaIncludes =
        [
            "TerminalType",
            "Location",
            "Series",
            "TerminalDocumentTemplateRules",
            "TerminalDocumentTemplateRules.DocumentType",
        ];

        /// <summary>The terminal in the settings dialog: as <see cref="PdaIncludes"/> plus the rules' locations.</summary>
        public static readonly string[] EditIncludes =
        [
            "TerminalType",
            "Location",
            "Series",
            "TerminalDocumentTemplateRules",
            "TerminalDocumentTemplateRules.DocumentType",
            "TerminalDocumentTemplateRules.Location",
        ];
    }
}
