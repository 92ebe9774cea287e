/*
 * Returns the menu entries to show.
 */
using System.Collections.Generic;

namespace Dalnolia.Mobile.Triip
{
    public interface IMenuService
    {
        IEnumerable<MenuWrapper> Get();
    }
}
