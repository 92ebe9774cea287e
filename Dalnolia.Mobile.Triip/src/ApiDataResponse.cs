/*
 * Wraps an API reply: a success flag and, in the generic form, a sequence of typed data items.
 */
using System.Collections.Generic;

namespace Dalnolia.Mobile.Triip
{
    public class ApiDataResponse
    {
        public bool Success { get; set; }
    }

    public class ApiDataResponse<TData> : ApiDataResponse
    {
        public IEnumerable<TData> Data { get; set; }
    }
}
