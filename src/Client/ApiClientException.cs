/*
 * Carries the HTTP status code of a failed API call alongside its error message.
 */
namespace QualaRix.Client;

using System;
using System.Net;

internal class ApiClientException : Exception
{
    public HttpStatusCode StatusCode { get; }

    public ApiClientException(string message, HttpStatusCode statusCode)
        : base(message)
    {
        this.StatusCode = statusCode;
    }
}
