namespace Peltanex.PSDKIntegration.Models
{
  /// <summary> Receipt text for the till to print. </summary>
  public class PrintMerchantReceipt : TransactionNotification
  {
    public PrintMerchantReceipt(int type, string text) : base(type, text)
    {
    }
  }
}
