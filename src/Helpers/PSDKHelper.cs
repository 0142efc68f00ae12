/*
 * Picks the subtotal and tax of a payment as two longs, preferring the requested amounts, then the
 * final amounts, and finally the bare payment amount with zero tax.
 */
using VerifoneSdk;

namespace Peltanex.PSDKIntegration.Helpers
{
    public class PSDKHelper
    {
        public static (long, long) GetTransactionTotal(Payment payment)
        {
            long subtotal = 0, taxAmt = 0;
            // A source is used only when both Subtotal and Tax are present and Subtotal is above
            // zero. A requested subtotal of 0 with tax 0 is skipped, and the final Amounts are
            // tried next.
            if (payment.RequestedAmounts.Subtotal != null && payment.RequestedAmounts.Tax != null && payment.RequestedAmounts.Subtotal.Value > 0)
            {
                subtotal = payment.RequestedAmounts.Subtotal.Value;
                taxAmt = payment.RequestedAmounts.Tax.Value;
            }
            else if (payment.Amounts.Subtotal != null && payment.Amounts.Tax != null && payment.Amounts.Subtotal.Value > 0)
            {
                subtotal = payment.Amounts.Subtotal.Value;
                taxAmt = payment.Amounts.Tax.Value;
            }
            else
            {
                // Fallback: PaymentAmount is cast to long and tax becomes 0. The cast drops any
                // fractional part, so 12.99 would become 12. An error is written to the console,
                // but the caller still gets this pair.
                subtotal = (long) payment.PaymentAmount;
                taxAmt = 0;
                ConsoleHelper.Error("Error getting the subtotal amount of the transaction");
            }
            return (subtotal, taxAmt);
        }
    }
}
