/*
 * Returns the list of trips currently under way.
 */
using System.Collections.Generic;

namespace Dalnolia.Mobile.Triip
{
    public interface IEmViagemService
    {
        IList<EmViagemWrapper> Get();
    }
}
