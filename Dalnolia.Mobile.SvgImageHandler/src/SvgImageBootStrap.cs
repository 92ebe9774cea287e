namespace Dalnolia.Mobile.Plugin
{
    public static class SvgImageBootStrap
    {
        /// <summary>
        ///     Called by the app at start so that this assembly, which the pages name only in XAML, is loaded.
        /// </summary>
        public static void Init()
        {
        }
    }
}
