/*
 * Pairs a MenuItemType with display text: Bus shows as "Monitriip", and every other type shows its
 * enum name.
 */
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Bus
{
    public class MenuItemWrapper
    {
        public string Text
        {
            get
            {
                return (Type == MenuItemType.Bus ? "Monitriip" : Type.ToString());
            }
        }

        public MenuItemType Type { get; set; }
    }
}
