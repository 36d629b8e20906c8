using System;
using System.Net;

namespace RegulationEditor.Client
{
    /// <summary>
    /// The service answered a request with an error status.
    /// </summary>
    public class StatusCodeException : Exception
    {
        public StatusCodeException(HttpStatusCode statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }
}
