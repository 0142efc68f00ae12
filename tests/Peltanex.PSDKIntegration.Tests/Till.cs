using System;
using System.Diagnostics;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

// The till port 9090 is fixed in the code, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Peltanex.PSDKIntegration.Tests
{
  /// <summary>
  /// The built service, started with its own Main and settings in a folder of its own; one setting
  /// may be changed in its copy of the settings file.
  /// </summary>
  public sealed class Service : IDisposable
  {
    private readonly Process process;
    private readonly StringBuilder output = new StringBuilder();
    public string Folder { get; } = Directory.CreateTempSubdirectory("psdk-service").FullName;

    public Service() : this(null, null)
    {
    }

    internal Service(string key, string value)
    {
      foreach (string file in Directory.GetFiles(AppContext.BaseDirectory))
      {
        File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));
      }
      if (key != null)
      {
        string config = Path.Combine(Folder, "Peltanex.PSDKIntegration.dll.config");
        File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), "key=\"" + key + "\" value=\"[^\"]*\"", "key=\"" + key + "\" value=\"" + value + "\""));
      }
      var start = new ProcessStartInfo("dotnet", "Peltanex.PSDKIntegration.dll") { WorkingDirectory = Folder, RedirectStandardOutput = true };
      process = Process.Start(start);
      process.OutputDataReceived += (sender, line) => { lock (output) output.AppendLine(line.Data); };
      process.BeginOutputReadLine();
      WaitFor("LOGIN_COMPLETED");
    }

    public string Output
    {
      get { lock (output) return output.ToString(); }
    }

    /// <summary> Waits up to 15 seconds for the text to appear in the console output past the given index. </summary>
    public void WaitFor(string text, int from = 0)
    {
      for (int tries = 0; Output.IndexOf(text, from, StringComparison.Ordinal) < 0; tries++)
      {
        Assert.True(tries < 150, "Service never printed: " + text + "\n" + Output);
        Thread.Sleep(100);
      }
    }

    public void Dispose()
    {
      process.Kill(true);
      process.WaitForExit();
      Directory.Delete(Folder, true);
    }
  }

  /// <summary> A till connected to the service over WebSocket. </summary>
  public sealed class Till : IDisposable
  {
    private readonly ClientWebSocket socket = new ClientWebSocket();

    public Till(string origin = null)
    {
      if (origin != null)
      {
        socket.Options.SetRequestHeader("Origin", origin);
      }
      socket.ConnectAsync(new Uri("ws://127.0.0.1:9090"), CancellationToken.None).Wait();
    }

    public void Send(int type, string text = "0", string saleId = "")
    {
      string message = new JObject { ["posinfo"] = new JObject { ["type"] = type, ["text"] = text, ["vat"] = 0, ["saleId"] = saleId } }.ToString();
      socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
    }

    /// <summary> The next message, or null when the service closes the connection; throws OperationCanceledException when none comes in time. </summary>
    public JObject Receive(int seconds = 10)
    {
      var buffer = new byte[65536];
      var message = new MemoryStream();
      using var timeout = new CancellationTokenSource(seconds * 1000);
      WebSocketReceiveResult result;
      do
      {
        result = socket.ReceiveAsync(buffer, timeout.Token).GetAwaiter().GetResult();
        if (result.MessageType == WebSocketMessageType.Close)
        {
          return null;
        }
        message.Write(buffer, 0, result.Count);
      } while (!result.EndOfMessage);
      return JObject.Parse(Encoding.UTF8.GetString(message.ToArray()));
    }

    /// <summary> Skips the terminal's notices and receipts up to the result or the failure notice {type:5}. </summary>
    public JObject ReceiveResult()
    {
      JObject message = Receive();
      while (message["Type"] == null && (int)message["type"] != 5)
      {
        message = Receive();
      }
      return message;
    }

    public void Dispose()
    {
      if (socket.State == WebSocketState.Open)
      {
        socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait();
      }
      socket.Dispose();
    }
  }
}
