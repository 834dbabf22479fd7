/*
 * PnL display modes; the attributes tie the enum to the OrderPad section and each member to an
 * item id.
 */
using System.Diagnostics.CodeAnalysis;

namespace Prilarel.Model.Shared
{
    [DisplayStringSectionId("OrderPad")]
    public enum PnlType
    {
        [DisplayStringItemId("PnL%")]
        Percent,
        [DisplayStringItemId("PnL")]
        Cash,
        [DisplayStringItemId("PnLTicks")]
        Ticks
    }
}
