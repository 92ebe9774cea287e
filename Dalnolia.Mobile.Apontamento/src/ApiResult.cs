/*
 * Holds the outcome of a request: the payload, a success flag, the HTTP status and a message. The
 * setters are private, so values are fixed at construction, and the internal factory lets callers
 * in this assembly have T inferred from data.
 */
using System.Net;

namespace Dalnolia.Mobile.Apontamento
{
    public static class ApiResult
    {
        internal static ApiResult<T> Create<T>(T data, bool success, HttpStatusCode statusCode, string message = "")
        {
            return new ApiResult<T>(data, success, statusCode, message);
        }
    }

    public class ApiResult<T>
    {
        public ApiResult(T data, bool success, HttpStatusCode statusCode, string message = "")
        {
            Data = data;
            Message = message;
            Success = success;
            StatusCode = statusCode;
        }
        public T Data { get; private set; }
        public bool Success { get; private set; }
        public string Message { get; private set; }
        public HttpStatusCode StatusCode { get; private set; }
    }
}
