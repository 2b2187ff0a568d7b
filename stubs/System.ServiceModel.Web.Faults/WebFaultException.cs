/*
 * Stand-in for WCF's WebFaultException<T>, which Mono's System.ServiceModel.Web does not have:
 * a fault whose detail is sent back, with the HTTP status that the service gives for it. Mono's
 * HTTP channel answers every fault with 500, so the status is kept here for the caller to read.
 */
using System.Net;

namespace System.ServiceModel.Web
{
    public class WebFaultException<T> : FaultException<T>
    {
        public WebFaultException(T detail, HttpStatusCode statusCode)
            : base(detail, new FaultReason(Convert.ToString(detail)))
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; private set; }
    }
}
