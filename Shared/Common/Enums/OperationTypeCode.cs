namespace Shared.Common.Enums
{
    public enum OperationTypeCode
    {
        Shipment, Receipt
    }
}
