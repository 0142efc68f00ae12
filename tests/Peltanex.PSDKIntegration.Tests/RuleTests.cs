/*
 * Runs the PSDK handler, listener and helper in process, with no terminal and no socket server. A
 * RecordingTill is put into ExternalListener's private socket list, so each message the listener
 * sends to a till is parsed and kept in order. xUnit builds a new instance for each test, so each
 * test starts with an empty record and a fresh handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Fleck;
using Newtonsoft.Json.Linq;
using Peltanex.PSDKIntegration.Helpers;
using Peltanex.PSDKIntegration.Listeners;
using VerifoneSdk;
using Xunit;
using Decimal = VerifoneSdk.Decimal;

namespace Peltanex.PSDKIntegration.Tests
{
  /// <summary> The rules the jobs rest on, in process; what goes to the till is recorded. </summary>
  public class RuleTests
  {
    /// <summary>
    /// The handler and the tests share this SDK object; the connection-lost test opens a session on
    /// its TransactionManager.
    /// </summary>
    private readonly PaymentSdk sdk = new PaymentSdk();
    private readonly PSDKHandler handler;
    private readonly PSDKListener listener;
    private readonly List<JObject> sent = new List<JObject>();

    public RuleTests()
    {
      handler = new PSDKHandler(sdk);
      var external = new ExternalListener(handler);
      // A till as the listener keeps it once its connection opens.
      var sockets = (List<IWebSocketConnection>)typeof(ExternalListener).GetField("sockets", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(external);
      // Added before PSDKListener is built, so everything ExternalListener sends from then on
      // lands in sent.
      sockets.Add(new RecordingTill(sent));
      listener = new PSDKListener(handler, external);
    }

    [Fact]
    public void TransactionTotalTakesRequestedThenActualAmountsThenPaymentAmount()
    {
      // Both amounts use the same two-argument Decimal form, and the asserts expect it to yield
      // the raw 1250 and 100.
      var amounts = new AmountTotals { Subtotal = new Decimal(2, 1250), Tax = new Decimal(2, 100) };
      var zero = new AmountTotals { Subtotal = new Decimal(0), Tax = new Decimal(0) };
      // Requested amounts that are not zero win over the actual amounts.
      Assert.Equal((1250L, 100L), PSDKHelper.GetTransactionTotal(new Payment { RequestedAmounts = amounts, Amounts = zero }));
      // When the requested amounts are zero, the actual amounts are used instead.
      Assert.Equal((1250L, 100L), PSDKHelper.GetTransactionTotal(new Payment { RequestedAmounts = zero, Amounts = amounts }));
      // When both totals are zero, PaymentAmount is the fallback: 12.75 must come back as 12 with
      // tax 0, so the fraction is dropped.
      Assert.Equal((12L, 0L), PSDKHelper.GetTransactionTotal(new Payment { RequestedAmounts = zero, Amounts = zero, PaymentAmount = 12.75m }));
    }

    [Fact]
    public void CompletedPaymentIsDeclinedPendingOrFailed()
    {
      var declined = new Payment
      {
        AppSpecificData = "S1", PaymentId = "P1", CardInformation = new CardInformation(), AuthResult = AuthorizationResult.Declined,
        TransactionType = TransactionType.Payment, RequestedAmounts = new AmountTotals { Subtotal = new Decimal(2, 1250), Tax = new Decimal(0) }
      };
      // Neither the event nor the queried payment carries a receipt; the till still gets the result.
      listener.HandlePaymentCompletedEvent(new PaymentCompletedEvent { Status = StatusCode.STATUS_OK, Payment = declined });
      // A declined authorization under STATUS_OK reaches the till as one message whose Result is
      // 0.
      Assert.Equal(0, (int)sent.Single()["Result"]);
      // A transaction query that returns the same payment must give the till the same Result.
      listener.HandleTransactionQueryEvent(new TransactionQueryEvent { Status = StatusCode.STATUS_OK, Payments = new List<Payment> { declined } });
      Assert.Equal(0, (int)sent.Last()["Result"]);

      // A pending finalization sends nothing checked here; it only marks the last transaction to
      // be fetched later.
      listener.HandlePaymentCompletedEvent(new PaymentCompletedEvent { Status = StatusCode.STATUS_PENDING_FINALIZATION, Payment = declined });
      Assert.True(handler.GetLastTransaction);
      handler.DisplayDeviceInformation(); // as after the next login: the last transaction is asked for
      Assert.False(handler.GetLastTransaction);

      // On a failed completion only the bare failure notice goes out, whatever the payment holds.
      listener.HandlePaymentCompletedEvent(new PaymentCompletedEvent { Status = StatusCode.STATUS_FAILURE, Payment = new Payment() });
      Assert.Equal(new JObject { ["type"] = 5 }, sent.Last());
    }

    [Fact]
    public void ConnectionLostTellsTheTillOnlyWhenNoPaymentIsProcessing()
    {
      var lost = new NotificationEvent { Status = StatusCode.STATUS_OK, NotificationType = NotificationType.STATUS_CONNECTION_LOST };
      handler.ConnectionStarted();
      // The open session makes a payment count as processing.
      sdk.TransactionManager.StartSession(Transaction.Create());
      // The first loss sends nothing to the till, but the handler still drops its connected state.
      listener.HandleNotificationEvent(lost);
      Assert.Empty(sent);
      Assert.False(handler.Connected);

      // A second loss notice does reach the till, as a text message flagged esa.
      listener.HandleNotificationEvent(lost);
      Assert.Equal("Connection to payment terminal lost.", (string)sent.Single()["text"]);
      Assert.True((bool)sent.Single()["esa"]);
    }

    [Fact]
    public void StatusInitializedLogsInAndAFailedStatusTearsDown()
    {
      // The status is matched by its text as well as its code.
      listener.HandleStatus(new Status(StatusCode.STATUS_OK, "STATUS_INITIALIZED", ""));
      Assert.True(handler.Connected);
      listener.HandleStatus(new Status(StatusCode.STATUS_FAILURE, "STATUS_INITIALIZATION_FAILED", ""));
      Assert.False(handler.Connected);
    }

    private class RecordingTill : IWebSocketConnection
    {
      private readonly List<JObject> sent;

      public RecordingTill(List<JObject> sent)
      {
        this.sent = sent;
      }

      public Action OnOpen { get; set; }
      public Action OnClose { get; set; }
      public Action<string> OnMessage { get; set; }
      public ConnectionInfo ConnectionInfo { get; } = new ConnectionInfo();

      /// <summary>
      /// JObject.Parse throws on any message that is not JSON, which fails the test that sent it.
      /// </summary>
      public void Send(string message) => sent.Add(JObject.Parse(message));

      public void Close()
      {
      }
    }
  }
}
