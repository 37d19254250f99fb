namespace Shared.Services
{
    /// <summary>Registered for injection; no page calls a member yet.</summary>
    public class StockMovementHelperService
    {
    }
}
