/*
 * Console output helpers for the integration: one line for a title and its content, three labelled
 * lines for an event's status, type and message, and a red block for errors.
 */
using System;

namespace Peltanex.PSDKIntegration.Helpers
{
    public class ConsoleHelper
    {
        public static void UpdateConsole(string title, string content)
        {
            Console.WriteLine(title + " " + content);
        }

        public static void UpdateConsoleWithEvent(string status, string type, string message)
        {
            Console.WriteLine("Status: " + status);
            Console.WriteLine("Type :" + type);
            Console.WriteLine("Message :" + message);
        }

        public static void Error(string message)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine("*Error*");
            Console.WriteLine(message);
            // Sets the color to white afterwards; it does not restore whatever color was active
            // before the call.
            Console.ForegroundColor = ConsoleColor.White;
        }
    }
}
