namespace Dalnolia.Mobile.Plugin
{
    /// <summary>
    /// Sender type of the "usb_receiver" MessagingCenter message.
    /// </summary>
    public interface IUsbReceiver
    {
    }
}
