/*
 * Builds JSON reply strings for a web GUI. Each static method fills a WebGuiResponse with a
 * success flag and either a payload (with optional flags) or a message, then serializes it with
 * Json.NET. Err maps known exception texts to fixed guidance messages and wraps any other text in
 * a generic error naming the operation.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DalbeVik.Services
{
    public class WebGuiResponse
    {
        /// <summary>
        /// Used in place of a null payload, so a good reply serializes Payload as an empty JSON
        /// object {} rather than null.
        /// </summary>
        private static readonly object EmptyObject = new object();
        public bool Success { get; set; }
        public string Message { get; set; }
        public object Payload { get; set; }
        /// <summary>
        /// Set only by the two-argument Good; every other reply serializes "Flags": null.
        /// </summary>
        public Dictionary<string, bool> Flags { get; set; }

        public static string Good(object payload = null)
        {
            return JsonConvert.SerializeObject(new WebGuiResponse { Payload = payload ?? EmptyObject, Success = true });
        }

        public static string Good(object payload, Dictionary<string, bool> flags)
        {
            return JsonConvert.SerializeObject(new WebGuiResponse { Payload = payload ?? EmptyObject, Success = true, Flags = flags });
        }

        /// <summary>
        /// The caller's text is sent unchanged, and Payload serializes as null.
        /// </summary>
        public static string Bad(string message)
        {
            return JsonConvert.SerializeObject(new WebGuiResponse { Message = message, Success = false });
        }

        public static string Err(string operation, Exception e)
        {
            var message = e.Message;
            // The checks run in order, so a message matching the first test never reaches the
            // authorization test. For example, a message containing "COM class factory" gets the
            // connection guidance.
            if (message.Contains("QBXMLRP2") || message.Contains("COM class factory"))
            {
                message = "Could not communicate with QuickBooks.  Is QuickBooks and the QuickBooks SDK both installed?  Please visit the Connections screen of this application by clicking the <span class='glyphicon glyphicon-globe' aria-hidden='true'></span> icon at the top right of this screen.";
            }
            else if (message.Contains("Please authorize your application"))
            {
                message = "Invalid or missing authorization token.  Please authorize DalbeVik by logging into the main website.  Click the <span class='glyphicon glyphicon-user' aria-hidden='true'></span> Accounts button at the top right of the screen to authorize.  Tokens expire periodically, so you'll need to do this every few months.";
            }
            else
            {
                // The original exception text is kept at the end, so an unrecognized error still
                // reaches the user.
                message =
                    "A system error has prevented '" + operation +
                    "' from completing. Please contact BriroRen Support.  Error: " + message;
            }
            return JsonConvert.SerializeObject(new WebGuiResponse { Message = message, Success = false });
        }
    }
}
