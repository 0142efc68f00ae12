/*
 * Runs a console host. It configures the SDK log file, prints a banner, tries to bind the SDK to
 * its current device, and then loops forever. The external listener starts once, and whenever the
 * handler reports it is not connected, a new PSDKListener is created and the SDK is reinitialized
 * over TCP/IP with the configured terminal address. The loop repeats after a configurable delay.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading.Tasks;
using Peltanex.PSDKIntegration.Listeners;
using VerifoneSdk;

namespace Peltanex.PSDKIntegration
{
  class Program
  {
    static async Task Main(string[] args)
    {
            // The second argument evaluates to 100000.
            PaymentSdk.ConfigureLogFile(@"./test-3.03.txt", 100 * 1000);

            // Write greeting text
            string startText         = @"  ____     ___   __  __      ____   ___  ____  " + "\n"
                                     + @" | __ )   / _ \  \ \/ /     |  _ \ / _ \/ ___| " + "\n"
                                     + @" |  _ \  | | | |  \  /      | |_) | | | \___ \ " + "\n"
                                     + @" | |_) | | |_| |  /  \   _  |  __/| |_| |___) |" + "\n"
                                     + @" |____/   \___/  /_/\_\ (_) |_|    \___/|____/ " + "\n"
                                     + @"                                               " + "\n";


            Console.Clear();
            Console.ForegroundColor = ConsoleColor.White;
            Console.Write(startText);

            PaymentSdk paymentSdk = new PaymentSdk();

            try
            {
                // Value throws InvalidOperationException when no device information exists; the
                // empty catch lets startup continue to the integration loop.
                PsdkDeviceInformation info = paymentSdk.DeviceInformation.Value;
                paymentSdk.UseDevice(info, false);

            }
            catch (Exception)
            {
               
            }

            await RunIntegration(paymentSdk);
        }

    public static async Task RunIntegration(PaymentSdk paymentSdk)
    {
      PSDKHandler psdkHandler = new PSDKHandler(paymentSdk);
      ExternalListener externalListener = new ExternalListener(psdkHandler);
      PSDKListener psdkListener = null;

      string reconnect = ConfigurationManager.AppSettings["TerminalReconnectTime"];
      // Defaults to 10 when the setting is missing or empty. A setting of "5" gives a 5000 ms wait
      // per pass, and a non-numeric value throws here at startup.
      int timeToValidateReconnect = !string.IsNullOrEmpty(reconnect) ? Convert.ToInt32(reconnect) : 10;
      
      // Started once, before the loop, and shared with every PSDKListener created later.
      externalListener.StartListener();
      while (true)
      {
        // Only ConnectionStarted sets Connected to true, and TearDown sets it back to false. If it
        // is still false on the next pass, another listener is created and initialization repeats.
        if (!psdkHandler.Connected)
        {
          psdkListener = new PSDKListener(psdkHandler, externalListener);

          string deviceAddress = ConfigurationManager.AppSettings["TerminalIpAddress"];
          Console.WriteLine(string.Format("Connecting to terminal with the Ip: {0}\n", deviceAddress));
          Dictionary<string, string> initValues = new Dictionary<string, string>
          {
            {"DEVICE_ADDRESS_KEY", deviceAddress},
            {"DEVICE_CONNECTION_TYPE_KEY", "tcpip"}
          };

          paymentSdk.InitializeFromValues(psdkListener, initValues);
        }
        // Waits between connection checks so reinitialization is not attempted continuously.
        await Task.Delay(timeToValidateReconnect * 1000);
      }
    }

  }
}
