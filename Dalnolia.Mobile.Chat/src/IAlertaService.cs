/*
 * Alert source contract whose Get takes no arguments and returns AlertaWrapper items.
 */
using System.Collections.Generic;

namespace Dalnolia.Mobile.Chat
{
    public interface IAlertaService
    {
        IEnumerable<AlertaWrapper> Get();
    }
}
