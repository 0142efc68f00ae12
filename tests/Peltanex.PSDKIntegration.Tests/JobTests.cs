using System;
using System.Configuration;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Peltanex.PSDKIntegration.Tests
{
  /// <summary> The jobs of shared/JOBS.md, with the running service and a till on ws://127.0.0.1:9090. </summary>
  public class JobTests : IClassFixture<Service>
  {
    private readonly Service service;

    public JobTests(Service service)
    {
      this.service = service;
    }

    [Fact]
    public void StartGreetsLogsTheSdkConnectsLogsInAndShowsTheDevice()
    {
      service.WaitFor("Device information:");
      Assert.Contains(@"|____/   \___/  /_/\_\ (_) |_|    \___/|____/", service.Output);
      Assert.Contains("Connecting to terminal with the Ip: 127.0.0.1", service.Output);
      Assert.Contains("Login Using password and user id", service.Output);
      Assert.Contains("Connection Type: tcpip", service.Output);
      Assert.True(File.Exists(Path.Combine(service.Folder, "test-3.03.txt")));
    }

    [Fact]
    public void TillLinkLogsOpenAndClose()
    {
      // The service output is shared by every test using the fixture, so both waits start at the
      // length noted here, and lines from an earlier connection cannot satisfy them.
      int from = service.Output.Length;
      using (new Till())
      {
        service.WaitFor("New connection at: 127.0.0.1", from);
      }
      service.WaitFor("Connection closed at: 127.0.0.1", from);

      // A web page with an origin not in AllowedOrigins is closed before its purchase runs.
      using var page = new Till("http://shop.example");
      page.Send(0, "1250", "W1");
      Assert.Null(page.Receive());
    }

    [Fact]
    public void PurchaseSendsNoticeReceiptsAndResultAndRefusesZero()
    {
      using var till = new Till();
      till.Send(0, "1250", "P1");
      Assert.Equal(4, (int)till.Receive()["type"]);
      Assert.Equal(6, (int)till.Receive()["type"]);
      Assert.Equal(6, (int)till.Receive()["type"]);
      JObject result = till.Receive();
      Assert.Equal(0, (int)result["Type"]);
      Assert.Equal(32, (int)result["Result"]);
      Assert.Equal("1250", (string)result["LocalModeData"]["Amount"]);
      Assert.Equal(ConfigurationManager.AppSettings["ShopName"], (string)result["ShopName"]);

      till.Send(0, "0", "P2");
      Assert.Equal(5, (int)till.Receive()["type"]);
    }

    [Fact]
    public void RefundAnswersThePasswordRequest()
    {
      using var till = new Till();
      till.Send(20, "500", "R1");
      JObject result = till.ReceiveResult();
      Assert.Equal(20, (int)result["Type"]);
      Assert.Equal("500", (string)result["LocalModeData"]["Amount"]);
    }

    [Fact]
    public void ReversalVoidsTheLatestSaleStoredUnderTheSaleId()
    {
      using var till = new Till();
      till.Send(0, "1250", "V1");
      till.ReceiveResult();
      // Both sales use the id V1, and the void must pick the later one, so its amount is 700, not
      // 1250.
      till.Send(0, "700", "V1");
      till.ReceiveResult();
      till.Send(1, "0", "V1");
      JObject result = till.ReceiveResult();
      Assert.Equal(1, (int)result["Type"]);
      Assert.Equal("700", (string)result["LocalModeData"]["Amount"]);

      till.Send(1, "0", "unknown");
      Assert.Equal(5, (int)till.ReceiveResult()["type"]);
    }

    [Fact]
    public void CancelEndsThePaymentWaitingForItsCard()
    {
      using var till = new Till();
      till.Send(0, "1250", "C1");
      Thread.Sleep(300);
      till.Send(5);
      Assert.Equal(5, (int)till.Receive()["type"]);
      Assert.ThrowsAny<OperationCanceledException>(() => till.Receive(2));
    }

    [Fact]
    public void LastTransactionReportsTheLastPayment()
    {
      using var till = new Till();
      till.Send(0, "1250", "L1");
      till.ReceiveResult();
      till.Send(30);
      JObject result = till.Receive();
      Assert.Equal(0, (int)result["Type"]);
      Assert.Equal("1250", (string)result["LocalModeData"]["Amount"]);
    }
  }

  public class LoginGuardTest
  {
    [Fact]
    public void AfterAFailedLoginEveryRequestGetsTheLoginError()
    {
      using var service = new Service("UserId", "");
      using var till = new Till();
      till.Send(0, "1250", "G1");
      JObject reply = till.Receive();
      Assert.Equal(4, (int)reply["type"]);
      Assert.Equal("Device login failed.", (string)reply["text"]);
      Assert.True((bool)reply["esa"]);
    }
  }
}
