/*
 * Forwards each decoded AVL message to MessagingCenter subscribers as its ToString text, under the
 * "usb_receiver" key with IUsbReceiver as sender type. CommunicationService.Receive calls
 * OnDataReceived under its lock for status, LED and response messages. Any type outside the four
 * listed cases is dropped silently.
 */
using Dalnolia.Mobile.Plugin;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Plugin
{
    public class AvlCommunication : IAvlCommunication, IUsbReceiver
    {
        public const string UsbMessageReceiver = "usb_receiver";
        public void OnDataReceived(Mensagem item, AvlInfoType type)
        {
            switch (type)
            {
                case AvlInfoType.StatusAvlV2:
                    {
                        MessagingCenter.Send<IUsbReceiver, string>(this, UsbMessageReceiver, item.ToString());
                    }
                    break;
                case AvlInfoType.Telemetria:
                    MessagingCenter.Send<IUsbReceiver, string>(this, UsbMessageReceiver, item.ToString());
                    break;
                case AvlInfoType.PLED:
                    MessagingCenter.Send<IUsbReceiver, string>(this, UsbMessageReceiver, item.ToString());
                    break;
                case AvlInfoType.RespostaAVL:
                    MessagingCenter.Send<IUsbReceiver, string>(this, UsbMessageReceiver, item.ToString());
                    break;
            }
        }
    }
}
