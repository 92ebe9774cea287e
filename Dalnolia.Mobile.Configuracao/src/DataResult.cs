/*
 * Generic envelope holding a success flag, error text and a sequence of T items.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System.Collections.Generic;

namespace Dalnolia.Mobile.Configuracao
{
    public class DataResult<T> where T : class
    {
        public bool Success { get; set; }

        public string Errors { get; set; }

        public IEnumerable<T> Data { get; set; }
    }
}
