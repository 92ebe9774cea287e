/*
 * Carries one menu entry, with its kind, display text and whether it can be chosen, built in one
 * call by Create.
 */
namespace Dalnolia.Mobile.Triip
{
    public class MenuWrapper
    {
        public MenuType MenuType { get; set; }
        public string Text { get; set; }
        public bool IsEnabled { get; set; }

        public static MenuWrapper Create(MenuType type, string text, bool isEnabled) =>
            new MenuWrapper() { MenuType = type, Text = text, IsEnabled = isEnabled };
    }
}
