/*
 * Shared constants: an API base address and the embedded SVG resource prefix.
 */
namespace Dalnolia.Mobile.Chat
{
    public class ConstantsHelper
    {
        public const string BaseApiUrl = "http://www.mocky.io";
        public const string BaseSvgPath = "Dalnolia.Mobile.OpAssist.Shared.Images.";
    }
}
