/*
 * Turns exceptions into text for the user: either the error text the service sent in a failed HTTP
 * response, or every message down the chain of inner exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Xml;
using System.Xml.Linq;

namespace Eldanix.XProtectIntegration.SmartClientPlugin
{
    internal static class ExceptionExtensions
    {
        /// <summary>
        ///     The text that the service sent with its error, read from the HTTP response; the
        ///     exception's own message when the response has none.
        /// </summary>
        public static string GetMessage(this ProtocolException exception)
        {
            var webException = exception.InnerException as WebException;
            // Only a WebException that has a response carries a body to read.
            if (webException == null || webException.Response == null)
                return exception.Message;

            using (var reader = new StreamReader(webException.Response.GetResponseStream()))
            {
                var text = reader.ReadToEnd();
                try
                {
                    // An XML body gives its text with the tags dropped, so <string>No
                    // access</string> gives "No access"; a body that is not XML is returned as it
                    // stands.
                    return XElement.Parse(text).Value;
                }
                catch (XmlException)
                {
                    return text;
                }
            }
        }

        public static string GetAllMessages(this Exception exception)
        {
            var messages = new List<string>();
            // The outermost message comes first, with one message per line.
            for (var current = exception; current != null; current = current.InnerException)
                messages.Add(current.Message);

            return string.Join(Environment.NewLine, messages);
        }
    }
}
