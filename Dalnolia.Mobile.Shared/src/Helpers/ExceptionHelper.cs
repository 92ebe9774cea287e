/*
 * An exception type that carries only a message, passed to the base Exception.
 */
using System;

namespace Dalnolia.Mobile.Helpers
{
    public class ExceptionHelper : Exception
    {
        public ExceptionHelper(string message) : base(message)
        {
        }
    }
}
