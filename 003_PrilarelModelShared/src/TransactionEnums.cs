/*
 * Byte-backed transaction enums: status values, where All is 3, and transaction kinds 0 to 6.
 */
namespace Prilarel.Model.Shared
{
    public enum TransactionStatusType : byte
    {
        Pending,
        Executed,
        Cancelled,
        All
    }
    
    public enum TransactionType : byte
    {
        Account,
        Order,
        OrderFill,
        OrderModify,
        Settlement,
        Tax,
        Transfer
    }
}
