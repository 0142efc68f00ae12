// Stand-in for the Fleck WebSocket server library, which the package registry here does not serve.
// It holds only what ExternalListener uses; HttpListener accepts the WebSocket requests and
// System.Net.WebSockets does the framing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading.Tasks;

namespace Fleck
{
    public interface IWebSocketConnection
    {
        Action OnOpen { get; set; }
        Action OnClose { get; set; }
        Action<string> OnMessage { get; set; }
        ConnectionInfo ConnectionInfo { get; }
        void Send(string message);
        void Close();
    }

    public class ConnectionInfo
    {
        public string ClientIpAddress { get; set; }
        public string Origin { get; set; }
    }

    /// <summary>
    /// Listens on the location's host and port; each connection is configured by the Start callback,
    /// and its text messages are delivered in order.
    /// </summary>
    public class WebSocketServer
    {
        private readonly Uri location;

        public IEnumerable<string> SupportedSubProtocols { get; set; } = new string[0];

        public WebSocketServer(string location)
        {
            this.location = new Uri(location);
        }

        public void Start(Action<IWebSocketConnection> config)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://" + location.Host + ":" + location.Port + "/");
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    HttpListenerContext context = await listener.GetContextAsync();
                    _ = Serve(context, config);
                }
            });
        }

        private async Task Serve(HttpListenerContext context, Action<IWebSocketConnection> config)
        {
            if (!context.Request.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                context.Response.Close();
                return;
            }
            // The first subprotocol the client offers that the server supports, or none.
            string offered = context.Request.Headers["Sec-WebSocket-Protocol"] ?? "";
            string protocol = offered.Split(',').Select(p => p.Trim()).FirstOrDefault(SupportedSubProtocols.Contains);
            WebSocket socket = (await context.AcceptWebSocketAsync(protocol)).WebSocket;
            var connection = new WebSocketConnection(socket, new ConnectionInfo
            {
                ClientIpAddress = context.Request.RemoteEndPoint.Address.ToString(),
                Origin = context.Request.Headers["Origin"]
            });
            config(connection);
            await connection.Run();
        }
    }

    internal class WebSocketConnection : IWebSocketConnection
    {
        private readonly WebSocket socket;

        public Action OnOpen { get; set; }
        public Action OnClose { get; set; }
        public Action<string> OnMessage { get; set; }
        public ConnectionInfo ConnectionInfo { get; }

        public WebSocketConnection(WebSocket socket, ConnectionInfo connectionInfo)
        {
            this.socket = socket;
            ConnectionInfo = connectionInfo;
        }

        public void Send(string message)
        {
            Guard(() =>
            {
                lock (socket)
                {
                    socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, default).GetAwaiter().GetResult();
                }
            });
        }

        /// <summary> Starts the closing handshake; no message of this connection is delivered after it. </summary>
        public void Close()
        {
            Guard(() =>
            {
                lock (socket)
                {
                    socket.CloseOutputAsync(WebSocketCloseStatus.PolicyViolation, "", default).GetAwaiter().GetResult();
                }
            });
        }

        public async Task Run()
        {
            Guard(OnOpen);
            var buffer = new byte[4096];
            var message = new MemoryStream();
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result = await socket.ReceiveAsync(buffer, default);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", default);
                        break;
                    }
                    message.Write(buffer, 0, result.Count);
                    if (result.EndOfMessage)
                    {
                        string text = Encoding.UTF8.GetString(message.ToArray());
                        message.SetLength(0);
                        Guard(() => OnMessage?.Invoke(text));
                    }
                }
            }
            catch (WebSocketException)
            {
                // The till went away without a closing handshake.
            }
            Guard(OnClose);
        }

        /// <summary> A handler that throws is written to the console; the connection goes on. </summary>
        private static void Guard(Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }
}
