namespace Server.Client.Models
{
    /// <summary>
    /// Five independent yes/no flags, all unchecked when a new instance is created.
    /// </summary>
    public class DummyQualityControlModel
    {
        public bool Parameter1 { get; set; } = false;
        public bool Parameter2 { get; set; } = false;
        public bool Parameter3 { get; set; } = false;
        public bool Parameter4 { get; set; } = false;
        public bool Parameter5 { get; set; } = false;
        /// <summary>
        /// The overall outcome the document line shows (green when true), beside the five flags.
        /// </summary>
        public bool IsApproved { get; set; } = false;
    }
}
