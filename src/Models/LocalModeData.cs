/*
 * Holds one flat record of string properties with public getters and setters and no behavior of
 * its own. Each property is null until something assigns it, and nothing here checks format or
 * length.
 */
namespace Peltanex.PSDKIntegration.Models
{
  /// <summary>
  /// Every field is kept as text, values that look numeric included, so any parsing or conversion
  /// is left to the code that reads this object.
  /// </summary>
  public class LocalModeData
  {
    public string Id { get; set; }
    public string Pan { get; set; }
    public string Time { get; set; }
    public string Ver { get; set; }
    public string Sess { get; set; }
    public string RetRef { get; set; }
    public string Ref { get; set; }
    /// <summary>
    /// Plain string with no conversion here; reading it as a number is up to the consumer.
    /// </summary>
    public string Amount { get; set; }
    public string Expiry { get; set; }
    public string Scode { get; set; }
    public string AuthFlg { get; set; }
    public string RetailId { get; set; }
    public string TermId { get; set; }
    public string Status { get; set; }
    public string CardData { get; set; }
    public string EmvData { get; set; }
    public string CkSum { get; set; }
    public string CrdProd { get; set; }
    public string FinInst { get; set; }
    public string TransId { get; set; }
    public string EncData { get; set; }
    public string ProcCode { get; set; }
    public string TrnsType { get; set; }
    public string AppLabel { get; set; }
    public string AId { get; set; }
    public string Auth2 { get; set; }
    public string CharStr { get; set; }
    public string VatAmt { get; set; }
    public string EncBonus { get; set; }
    public string BonusAmt { get; set; }
    public string CardHId { get; set; }
    public string MobPay { get; set; }
    public string SchemeRef { get; set; }
    public string IssuOther { get; set; }
    public string ErrType { get; set; }
    /// <summary>
    /// A new instance has all of these null, so callers reading a partly filled record should
    /// expect nulls rather than empty strings.
    /// </summary>
    public string SubCode { get; set; }
  }
}
