// Stand-in for the payment terminal's SDK and the terminal itself: the terminal is a device, and its
// SDK is not served here. It holds only the types and members that src/ uses, and behaves as one
// terminal at the configured address. See TransactionManager.cs for what the terminal does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace VerifoneSdk
{
    public enum StatusCode
    {
        STATUS_OK,
        STATUS_PENDING_FINALIZATION,
        STATUS_FAILURE,
        STATUS_CANCELLED
    }

    public class Status
    {
        public StatusCode StatusCode { get; }
        public string Type { get; }
        public string Message { get; }

        public Status(StatusCode statusCode, string type, string message)
        {
            StatusCode = statusCode;
            Type = type;
            Message = message;
        }
    }

    public struct PsdkDeviceInformation
    {
        public string LogicalDeviceId { get; set; }
        public string SerialNumber { get; set; }
        public string PaymentAppName { get; set; }
        public string PaymentAppVersion { get; set; }
        public string PaymentProtocol { get; set; }
        public string ConnectionType { get; set; }
    }

    /// <summary>
    /// Entry point of the SDK. Events reach the listener one at a time, in order, on one background
    /// thread, never inside the call that caused them.
    /// </summary>
    public class PaymentSdk
    {
        public static string Version => "stand-in 1.0";

        private static string logPath;
        private static long logMaxBytes;
        private static readonly object logLock = new object();
        private readonly BlockingCollection<Action> events = new BlockingCollection<Action>();
        private CommerceListener2 listener;

        public PsdkDeviceInformation? DeviceInformation { get; private set; }
        public TransactionManager TransactionManager { get; }

        public PaymentSdk()
        {
            TransactionManager = new TransactionManager(this);
            new Thread(() =>
            {
                foreach (Action deliver in events.GetConsumingEnumerable())
                {
                    try
                    {
                        deliver();
                    }
                    catch (Exception e)
                    {
                        Log("listener threw: " + e);
                    }
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary> Appends a line for each call and event to the file, until it holds maxBytes. </summary>
        public static void ConfigureLogFile(string path, long maxBytes)
        {
            logPath = path;
            logMaxBytes = maxBytes;
            Log("ConfigureLogFile " + path);
        }

        internal static void Log(string line)
        {
            lock (logLock)
            {
                if (logPath == null)
                {
                    return;
                }
                var file = new FileInfo(logPath);
                line = DateTime.Now.ToString("s") + " " + line + "\n";
                if ((file.Exists ? file.Length : 0) + line.Length <= logMaxBytes)
                {
                    File.AppendAllText(logPath, line);
                }
            }
        }

        /// <summary> Queues an event for the listener that is current now. </summary>
        internal void Post(string name, Action<CommerceListener2> handle)
        {
            CommerceListener2 target = listener;
            Log("event " + name + (target == null ? " (no listener)" : ""));
            if (target != null)
            {
                events.Add(() => handle(target));
            }
        }

        public void InitializeFromValues(CommerceListener2 listener, Dictionary<string, string> values)
        {
            Log("InitializeFromValues " + string.Join(", ", values));
            this.listener = listener;
            string address = values.GetValueOrDefault("DEVICE_ADDRESS_KEY");
            if (string.IsNullOrEmpty(address))
            {
                Post("STATUS_INITIALIZATION_FAILED", l => l.HandleStatus(
                    new Status(StatusCode.STATUS_FAILURE, "STATUS_INITIALIZATION_FAILED", "No device address given")));
                return;
            }
            DeviceInformation = new PsdkDeviceInformation
            {
                LogicalDeviceId = "stand-in@" + address,
                SerialNumber = "SI-0001",
                PaymentAppName = "Stand-in terminal",
                PaymentAppVersion = Version,
                PaymentProtocol = "stand-in",
                ConnectionType = values.GetValueOrDefault("DEVICE_CONNECTION_TYPE_KEY")
            };
            Post("STATUS_INITIALIZED", l => l.HandleStatus(
                new Status(StatusCode.STATUS_OK, "STATUS_INITIALIZED", "Connected to " + address)));
        }

        public void UseDevice(PsdkDeviceInformation device, bool remember)
        {
            Log("UseDevice " + device.LogicalDeviceId);
        }

        /// <summary> Disconnects from the terminal; initializing again connects anew. </summary>
        public void TearDown()
        {
            Log("TearDown");
            listener = null;
            DeviceInformation = null;
            TransactionManager.Disconnect();
        }
    }
}
