using Newtonsoft.Json;

namespace Peltanex.PSDKIntegration.Models
{
  /// <summary>
  /// Short notice to the till, serialized as {"type":..,"text":..}; text is left out when not given.
  /// </summary>
  public class TransactionNotification
  {
    [JsonProperty("type")]
    public int Type { get; set; }

    [JsonProperty("text", NullValueHandling = NullValueHandling.Ignore)]
    public string Text { get; set; }

    public TransactionNotification(int type)
    {
      Type = type;
    }

    public TransactionNotification(int type, string text)
    {
      Type = type;
      Text = text;
    }
  }
}
