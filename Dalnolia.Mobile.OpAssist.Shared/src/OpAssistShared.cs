namespace Dalnolia.Mobile.OpAssist.Shared
{
    public static class OpAssistShared
    {
        /// <summary>
        /// Called by the app at start so that this assembly, with the styles, controls and images the
        /// pages name only in XAML, is loaded.
        /// </summary>
        public static void Init()
        {
        }
    }
}
