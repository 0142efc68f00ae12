/*
 * Runs a WebSocket server on the loopback address, port 9090, that passes point-of-sale requests
 * to a PSDKHandler and sends JSON replies to every open connection. Fleck callbacks add and remove
 * connections in a shared list, and a lock guards each access to it. Each message is parsed as
 * dynamic JSON. After a device login check, its posinfo.type value picks the handler call. Nothing
 * is served until StartListener is called.
 */
using Fleck;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Peltanex.PSDKIntegration.Helpers;
using Peltanex.PSDKIntegration.Models;

namespace Peltanex.PSDKIntegration.Listeners
{
    public class ExternalListener
    {
        private readonly PSDKHandler handler_;
        private readonly WebSocketServer server;
        /// <summary>
        /// This list is shared by the Fleck callbacks and TransactionJsonResponse, which can run on
        /// different threads, so every access locks on the list itself.
        /// </summary>
        private List<IWebSocketConnection> sockets;
        public ExternalListener(PSDKHandler handler)
        {
            handler_ = handler;
            server = new WebSocketServer("ws://127.0.0.1:9090");
            // A client that asks for subprotocols is matched against this list during the
            // handshake.
            server.SupportedSubProtocols = new[] { "superchat", "chat", "echo", "echo-protocol" };
            sockets = new List<IWebSocketConnection>();
        }

        public void StartListener()
        {
            server.Start(socket =>
            {
                socket.OnOpen = () =>
                {
                    // A web page names its origin: only the origins listed in AllowedOrigins may use the terminal.
                    string origin = socket.ConnectionInfo.Origin;
                    // A connection with no Origin header, such as one from a non-browser client,
                    // skips this check. A missing AllowedOrigins setting is read as an empty
                    // string, which rejects any browser origin.
                    if (!string.IsNullOrEmpty(origin) && !(ConfigurationManager.AppSettings["AllowedOrigins"] ?? "").Split(',').Contains(origin))
                    {
                        socket.Close();
                        return;
                    }
                    lock (sockets)
                    {
                        sockets.Add(socket);
                    }
                    ConsoleHelper.UpdateConsole("New connection: ",
                    "New connection at: " + socket.ConnectionInfo.ClientIpAddress);
                };
                socket.OnClose = () =>
                {
                    lock (sockets)
                    {
                        sockets.Remove(socket);
                    }
                    ConsoleHelper.UpdateConsole("Connection closed: ",
                    "Connection closed at: " + socket.ConnectionInfo.ClientIpAddress);
                };
                socket.OnMessage = message =>
                {
                    handleMessage(message, socket);
                };
            });
        }


        /// <summary>
        /// Every tracked connection gets the same text, not just the one that sent the request. If
        /// no connections are open, nothing is sent.
        /// </summary>
        public void TransactionJsonResponse(JObject obj)
        {
            lock (sockets)
            {
                foreach (var socket in sockets)
                {
                    socket.Send(obj.ToString());
                }
            }
        }

        private void handleMessage(string value, IWebSocketConnection session)
        {
            ConsoleHelper.UpdateConsole("Connection msg: ", value + "\n");
            // Fields are read dynamically, so a missing or mistyped field only fails where it is
            // accessed.
            dynamic d = JsonConvert.DeserializeObject(value);
            int amount = 0;
            int vat = 0;
            int refund = 0;
            string saleId = "";
            // If posinfo or saleId is absent, the exception is swallowed and saleId stays as an
            // empty string.
            try
            {
                saleId = d.posinfo.saleId;
            }
            catch (Exception)
            {
            }

            // This check comes before the message type is read, so every request type, cancel
            // included, gets this error after a failed login. The error goes to all connections.
            if (handler_.LoginFailed())
            {
                var errorResponse = new
                {
                    type = 4,
                    text = "Device login failed.",
                    esa = true
                };
                TransactionJsonResponse(JObject.FromObject(errorResponse));
                return;
            }
            switch ((MessageType)d.posinfo.type)
            {
                // These types are accepted but cause no action and no reply.
                case MessageType.HandleLocalMode:
                    return;
                case MessageType.CheckStatus:
                    return;
                case MessageType.Purchase:
                    amount = d.posinfo.text;
                    vat = d.posinfo.vat;
                    
                    // The last argument picks the transaction kind: "0" here, "1" for Reversal and
                    // "20" for Refund.
                    handler_.CreatePayment(amount, vat, saleId, "0");
                    return;
                case MessageType.Reversal:
                    // A reversal sends a zero amount and zero VAT, so only saleId identifies the
                    // sale it applies to.
                    amount = 0;
                    vat = 0;
                    handler_.CreatePayment(amount, vat, saleId, "1");
                    return;
                case MessageType.Refund:
                    refund = d.posinfo.text;
                    vat = 0;
                    handler_.CreatePayment(refund, vat, saleId, "20");
                    return;
                case MessageType.CancelRequest:
                    handler_.AbortPayment();
                    return;
                case MessageType.Reconciliation:
                    return;
                case MessageType.History:
                    long peltanex_id = d.posinfo.text;
                    handler_.RequestHistory(peltanex_id);
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Static and independent of the server: it wraps the description in a ReturnValues of type
        /// ErrorMessage and returns it as JSON text.
        /// </summary>
        public static string GetErrorMsg(string errorDescription)
        {
            ReturnValues returnValues = new ReturnValues();
            returnValues.Type = MessageType.ErrorMessage;
            returnValues.Display = errorDescription;
            return JsonConvert.SerializeObject(returnValues);
        }
    }
}
