namespace Shared.Client.Interfaces
{
    /// <summary>GS1 syntax engine: set a barcode's data, then read it back as HRI lines ("(01) 0123...").</summary>
    public interface IGS1Encoder
    {
        /// <summary>Must finish before any other member is called.</summary>
        Task Init();

        Task SetValidationEnabled(int validation, bool enabled);

        Task SetDataStr(string dataStr);

        Task SetAiDataStr(string aiDataStr);

        Task<bool> TrySetDataStr(string dataStr);

        Task<bool> TrySetAiDataStr(string dataStr);

        Task<string[]> GetHRI();

        /// <summary>AI values by AI code (e.g. "01" -> GTIN); empty when the text is not GS1 data.</summary>
        Task<Dictionary<string, string>> TryParseDataStr(string str);
    }
}
