using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.Plugin;

namespace Dalnolia.Mobile.Plugin
{
    /// <summary>
    /// Init must run before anything resolves these interfaces from the container.
    /// </summary>
    public class AvlPluginSetup
    {
        /// <summary>
        /// This must stay equal to AvlCommunication.UsbMessageReceiver, since both name the same
        /// MessagingCenter message.
        /// </summary>
        public const string UsbReceiverMessage = "usb_receiver";

        public static void Init()
        {
            IoCContainer.Instance.RegisterSingleton<ICommunicationService, CommunicationService>();
            IoCContainer.Instance.Register<IAVLDecoder, Decoder>();
            IoCContainer.Instance.Register<IInterpretationService, InterpretationService>();
            IoCContainer.Instance.Register<ISerializersFactory, SerializersFactory>();
            // The communication service and the info service are singletons, so the transport
            // delivers the logins queued by RegisterUser and every reader sees the vehicle data.
            IoCContainer.Instance.RegisterSingleton<IAvlInfoService, AvlInfoService>();
            IoCContainer.Instance.Register<IAvlCommunication, AvlCommunication>();
        }
    }
}
