using Newtonsoft.Json;

namespace Peltanex.PSDKIntegration.Models
{
  /// <summary> Error notice about the terminal connection, with the esa flag set by the caller. </summary>
  public class ConnectionLostOrFailed : TransactionNotification
  {
    [JsonProperty("esa")]
    public bool Esa { get; set; }

    public ConnectionLostOrFailed(int type, string text, bool esa) : base(type, text)
    {
      Esa = esa;
    }
  }
}
