/*
 * Replacement for the OData client library (lives under stubs/, see README): the error of a
 * request whose answer has a non-success status, and the adapters' Reference() calls the app makes
 * at start-up to keep them linked (this client speaks one JSON format, so they do nothing).
 */
using System;
using System.Net;

namespace Simple.OData.Client
{
    public class WebRequestException : Exception
    {
        public WebRequestException(string message, HttpStatusCode code, string response = null)
            : base(message)
        {
            Code = code;
            Response = response;
        }

        public HttpStatusCode Code { get; }

        public string Response { get; }
    }

    public static class V3Adapter
    {
        public static void Reference()
        {
        }
    }

    public static class V4Adapter
    {
        public static void Reference()
        {
        }
    }
}
