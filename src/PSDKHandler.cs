/*
 * Wraps a PaymentSdk and keeps the pending transaction's amount, VAT, sale id and message type
 * between calls. CreatePayment stores those values, then either starts an SDK session when the
 * transaction manager is idle or logs in when it is not logged in. SessionStarted reads the stored
 * values to issue a purchase, refund or void, then resets them to purchase defaults. StoreSale
 * keeps a per-sale string that a later void sends as its app-specific data. Connected and
 * GetLastTransaction are public flags shared with outside code, and settings come from the
 * application configuration file.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Peltanex.PSDKIntegration.Helpers;
using VerifoneSdk;
using Peltanex.PSDKIntegration.Models;
using Decimal = VerifoneSdk.Decimal;

namespace Peltanex.PSDKIntegration
{
  public class PSDKHandler
  {
    private readonly PaymentSdk paymentSdk;
    /// <summary>
    /// Set by CreatePayment and consumed by SessionStarted; it is reset to 0 after every session,
    /// abort or completion.
    /// </summary>
    private long CurrentAmount;
    private long CurrentVatAmount;
    /// <summary>
    /// Holds a MessageType as an int. It is 0 until CreatePayment runs and goes back to Purchase
    /// after each session.
    /// </summary>
    private int Type;
    public bool Connected;
    private string SaleId;
    private string TerminalId;
    public bool GetLastTransaction;
    /// <summary>
    /// Maps a sale id to the string that SessionStarted later sends as AppSpecificData when it
    /// voids that sale.
    /// </summary>
    private Dictionary<string, string> StoredPayments;
    private readonly string Currency;
        
    public PSDKHandler(PaymentSdk paymentSdk)
    {
      this.paymentSdk = paymentSdk;
      // Read once at construction and reused for every purchase and refund this instance sends.
      Currency = ConfigurationManager.AppSettings["Currency"];
      StoredPayments = new Dictionary<string, string>();
      Connected = false;
      GetLastTransaction = false;
    }

    /// <summary>
    /// Logs in with the user id, password and shift from configuration.
    /// </summary>
    public void ConnectionStarted()
    {
      ConsoleHelper.UpdateConsole("Login", "Using password and user id");
      LoginCredentials credentials = LoginCredentials.Create();
      credentials.UserId = ConfigurationManager.AppSettings["UserId"];
      credentials.Password = ConfigurationManager.AppSettings["UserPassword"];
      credentials.ShiftNumber = ConfigurationManager.AppSettings["Shift"];
      paymentSdk.TransactionManager.LoginWithCredentials(credentials);
      // Connected turns true as soon as the login call returns; a rejected login appears only
      // through the manager state that LoginFailed checks.
      Connected = true;
    }

    /// <summary>
    /// Dispatches on Type. Purchase and refund build identical amount totals and differ only in
    /// calling StartPayment or ProcessRefund. Reversal sends a void. Any other Type value sends
    /// nothing but still resets the stored state.
    /// </summary>
    public void SessionStarted()
    {
      if (Type == (int)MessageType.Purchase)
      {
        AmountTotals amounts = new AmountTotals();
        Decimal totalAmount = new Decimal(2, CurrentAmount);
        Decimal totalVatAmount = new Decimal(0);

        Decimal ccAmount = new Decimal(2, CurrentAmount);
        Decimal ccVatAmount = new Decimal(0);
        Decimal chAmount = new Decimal(0);
        Decimal chVatAmount = new Decimal(0);
        Decimal cachbkAmount = new Decimal(0);
        // All seven arguments are Decimal, so the compiler would not catch swapped positions; the
        // full amount goes in first and last and zeros fill the rest.
        amounts.SetWithAmounts(totalAmount, totalVatAmount, chAmount, chVatAmount, ccVatAmount, cachbkAmount, ccAmount);

        // The sale id travels as AppSpecificData.
        Payment payment = new Payment() { Currency = Currency, RequestedAmounts = amounts, AppSpecificData = SaleId };
        paymentSdk.TransactionManager.StartPayment(payment);
      }
      else if (Type == (int)MessageType.Refund)
      {
        AmountTotals amounts = new AmountTotals();
        Decimal totalAmount = new Decimal(2, CurrentAmount);
        Decimal totalVatAmount = new Decimal(0);

        Decimal ccAmount = new Decimal(2, CurrentAmount);
        Decimal ccVatAmount = new Decimal(0);
        Decimal chAmount = new Decimal(0);
        Decimal chVatAmount = new Decimal(0);
        Decimal cachbkAmount = new Decimal(0);
        amounts.SetWithAmounts(totalAmount, totalVatAmount, chAmount, chVatAmount, ccVatAmount, cachbkAmount, ccAmount);

        Payment payment = new Payment() { Currency = Currency, RequestedAmounts = amounts, AppSpecificData = SaleId };
        paymentSdk.TransactionManager.ProcessRefund(payment);
      }
      else if (Type == (int)MessageType.Reversal)
      {
        Payment payment = Payment.Create();
        // Uses an empty string when the sale was never stored. If SaleId is null, ContainsKey
        // throws ArgumentNullException.
        payment.AppSpecificData = StoredPayments.ContainsKey(SaleId) ? StoredPayments[SaleId] : "";
        paymentSdk.TransactionManager.ProcessVoid(payment);
      }
      // Resets the stored state, so a session started without a fresh CreatePayment becomes a
      // purchase with amount 0.
      CurrentAmount = 0;
      CurrentVatAmount = 0;
      Type = (int)MessageType.Purchase;
    }

    /// <summary>
    /// Builds the same TCP/IP initialization values that Program's reconnect loop uses.
    /// </summary>
    public void Connect(CommerceListener2 listener)
    {
      Dictionary<string, string> initValues = new Dictionary<string, string>
      {
        {"DEVICE_ADDRESS_KEY", ConfigurationManager.AppSettings["TerminalIpAddress"]},
        {"DEVICE_CONNECTION_TYPE_KEY", "tcpip"}
      };

      paymentSdk.InitializeFromValues(listener, initValues);
    }

    public void DisplayDeviceInformation()
    {
      PsdkDeviceInformation? infoMaybe = paymentSdk.DeviceInformation;
      // DeviceInformation is nullable, and details are printed only when it has a value.
      if (infoMaybe.HasValue)
      {
        PsdkDeviceInformation info = infoMaybe.Value;

        string deviceInfo = "\tDevice id: {0}\n" +
                            "\tSerial number: {1}\n" +
                            "\tPayment app name: {2}\n" +
                            "\tPayment app version: {3}\n" +
                            "\tPayment protocol: {4}\n" +
                            "\tConnection Type: {5}\n" +
                            "\tPSDK Version: {6}";
        ConsoleHelper.UpdateConsole("Device information:\n", string.Format(deviceInfo,
          info.LogicalDeviceId,
          info.SerialNumber,
          info.PaymentAppName,
          info.PaymentAppVersion,
          info.PaymentProtocol,
          info.ConnectionType,
          PaymentSdk.Version));
      }

      // Runs one last-transaction query when the flag is set; RequestHistory clears the flag, so
      // it does not repeat until the flag is set again.
      if (GetLastTransaction)
      {
        RequestHistory(0);
      }
    }

    public void PaymentComplete()
    {
      paymentSdk.TransactionManager.EndSession();
      CurrentAmount = 0;
      CurrentVatAmount = 0;
      Type = (int)MessageType.Purchase;
    }

    public void AbortPayment()
    {
      // Abort is called before EndSession so the running transaction is cancelled before its
      // session closes.
      paymentSdk.TransactionManager.Abort();
      paymentSdk.TransactionManager.EndSession();
      CurrentAmount = 0;
      Type = (int)MessageType.Purchase;
    }

    public void TearDown()
    {
      paymentSdk.TearDown();
      Connected = false;
    }

    /// <summary>
    /// Removing and then adding overwrites any earlier value for the same id; a null saleId makes
    /// the dictionary throw.
    /// </summary>
    public void StoreSale(string saleId, string value)
    {
      if (StoredPayments.ContainsKey(saleId))
      {
        StoredPayments.Remove(saleId);
        StoredPayments.Add(saleId, value);
      }
      else
      {
        StoredPayments.Add(saleId, value);
      }
    }

    public void RequestInput(UserInputEventResponse response)
    {
      ConsoleHelper.UpdateConsole("AmountAdjustedEvent", "Success.\n");
      paymentSdk.TransactionManager.SendInputResponse(response);
    }

    public void RespondCommerceEvent(CommerceResponse e)
    {
      paymentSdk.TransactionManager.SendEventResponse(e);
    }

    public void RespondTransactionEvent(TransactionEventResponse e)
    {
      CommerceResponse commerceResponse = TransactionEventResponse.AsCommerceResponse(e);
      RespondCommerceEvent(commerceResponse);
    }

    /// <summary>
    /// Queries only the last transaction for the configured shift. The flag is cleared before the
    /// query is sent.
    /// </summary>
    public void RequestHistory(long cutoff)
    {
      var query = TransactionQuery.Create();
      query.IsQueryingLastTransaction = true;
      query.ShiftId = ConfigurationManager.AppSettings["Shift"];

      GetLastTransaction = false;
      paymentSdk.TransactionManager.ReportManager.QueryTransactions(query);
    }

    public void CreatePayment(long amount, long amountVat, string transactionId, string type)
    {
      Transaction transaction = Transaction.Create();
      // These fields must be set before the session starts, because SessionStarted reads them to
      // build the request.
      SaleId = transactionId;
      CurrentAmount = amount;
      CurrentVatAmount = amountVat;
      // For example, "2" becomes 2 and is then compared with MessageType values; a non-numeric
      // string throws FormatException, and null gives 0.
      Type = Convert.ToInt32(type);

      if (paymentSdk.TransactionManager.State == TransactionManagerState.IDLE)
      {
        paymentSdk.TransactionManager.StartSession(transaction);
      }
      else if (paymentSdk.TransactionManager.State == TransactionManagerState.NOT_LOGGED_IN)
      {
        // When not logged in, this only logs in and starts no session; the stored values stay
        // until a later call or reset. In any other state nothing starts, but the fields are still
        // overwritten.
        ConnectionStarted();
      }
    }

    public bool LoginFailed()
    {
      return paymentSdk.TransactionManager.State == TransactionManagerState.FAILED_LOGIN;
    }

    public bool PaymentProcessing()
    {
      // True while the transaction manager holds a transaction object.
      return paymentSdk.TransactionManager.Transaction != null;
    }
  }
}
