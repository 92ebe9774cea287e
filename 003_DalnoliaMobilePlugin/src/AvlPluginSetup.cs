using Dalnolia.Mobile.Avl;
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.Plugin;
using Dalnolia.Mobile.Shared.Serializadores;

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
            IoCContainer.Instance.Register<ICommunicationService, CommunicationService>();
            IoCContainer.Instance.Register<IAVLDecoder, Decoder>();
            IoCContainer.Instance.Register<IInterpretationService, InterpretationService>();
            IoCContainer.Instance.Register<ISerializersFactory, SerializersFactory>();
            // Only the info service is a singleton, so the vehicle data written by each
            // CommunicationService is shared by every reader.
            IoCContainer.Instance.RegisterSingleton<IAvlInfoService, AvlInfoService>();
            IoCContainer.Instance.Register<IAvlCommunication, AvlCommunication>();
        }
    }
}
