/*
 * Groups a result record: a MessageType, three integers, a nested LocalModeData and several
 * strings. It has no logic.
 */
namespace Peltanex.PSDKIntegration.Models
{
  public class ReturnValues
  {
    public MessageType Type { get; set; }
    public int Result { get; set; }
    public int Accumulator { get; set; }
    public int IssuerId { get; set; }
    /// <summary>
    /// Holds a reference to the assigned object rather than a copy, and stays null unless it is
    /// set.
    /// </summary>
    public LocalModeData LocalModeData { get; set; }
    public string PrintNormal { get; set; }
    public string PrintSignature { get; set; }
    public string Display { get; set; }
    public string MerchantType { get; set; }
    public string ShopName { get; set; }
    public string ShopAddress { get; set; }
    public string ShopCity { get; set; }
    public string Currency { get; set; }
    public string LocationNumber { get; set; }
    public string SellerNumber { get; set; }
    public string SoftwareNumber { get; set; }
  }
}
