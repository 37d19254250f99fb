/*
 * Lists the status codes an offline shipment can have; Pda is the default.
 */
namespace Shared.Common.Enums
{
    public enum OfflineShipmentStatusCode
    {
        Pda, Current, Previous, Detachment, CL, CA, GoodsReceipt
    }
}
