namespace SmartAccount.Models
{
    /// <summary>
    /// Kinds of voucher printed for a transaction.
    /// </summary>
    public enum VoucherType
    {
        PaymentVoucher,
        PurchaseInvoice,
        ReceiptVoucher,
        SalesInvoice,
        Cancel
    }
}
