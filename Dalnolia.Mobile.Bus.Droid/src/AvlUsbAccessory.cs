using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Hardware.Usb;
using Android.OS;
using Android.Util;
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.Plugin;

namespace Dalnolia.Mobile.Bus.Droid
{
    /// <summary>
    /// The USB link to the AVL unit, which is the USB host with the phone as its accessory. Each packet
    /// read (0x74, origin, destination, length high and low byte, then that many body bytes) goes whole
    /// to ICommunicationService.Receive; what Deliver hands out is written to the unit.
    /// </summary>
    public static class AvlUsbAccessory
    {
        private const string TAG = "AvlUsbAccessory";
        private const byte InicioPacote = 0x74;
        private const int TamanhoCabecalho = 5;
        private static ParcelFileDescriptor _descriptor;
        private static DeliveryRegister _register;

        /// <summary>
        /// Opens the attached accessory when this app may use it and no link is open yet.
        /// </summary>
        public static void Open(Context context)
        {
            if (_descriptor != null)
            {
                return;
            }

            var manager = (UsbManager)context.GetSystemService(Context.UsbService);
            var accessory = manager.GetAccessoryList()?.FirstOrDefault();
            if (accessory == null || !manager.HasPermission(accessory))
            {
                return;
            }

            _descriptor = manager.OpenAccessory(accessory);
            if (_descriptor == null)
            {
                return;
            }

            var communication = IoCContainer.Instance.Resolve<ICommunicationService>();
            _register = communication.Register();
            var input = new Java.IO.FileInputStream(_descriptor.FileDescriptor);
            var output = new Java.IO.FileOutputStream(_descriptor.FileDescriptor);
            new Thread(() => Read(communication, input)) { IsBackground = true }.Start();
            new Thread(() => Write(communication, output, _register)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Cuts the byte stream into packets until the unit is unplugged; bytes before a 0x74 are
        /// skipped.
        /// </summary>
        private static void Read(ICommunicationService communication, Java.IO.FileInputStream input)
        {
            var buffer = new byte[16384];
            var recebidos = new List<byte>();
            try
            {
                int lidos;
                while ((lidos = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    recebidos.AddRange(buffer.Take(lidos));
                    while (true)
                    {
                        var inicio = recebidos.IndexOf(InicioPacote);
                        recebidos.RemoveRange(0, inicio < 0 ? recebidos.Count : inicio);
                        if (recebidos.Count < TamanhoCabecalho)
                        {
                            break;
                        }

                        var tamanho = TamanhoCabecalho + (recebidos[3] << 8 | recebidos[4]);
                        if (recebidos.Count < tamanho)
                        {
                            break;
                        }

                        Receive(communication, recebidos.GetRange(0, tamanho).ToArray());
                        recebidos.RemoveRange(0, tamanho);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Debug(TAG, e.Message);
            }
            finally
            {
                communication.UpdateConnectionStatus(false);
                _register.Cancel();
                Close();
            }
        }

        /// <summary>
        /// A packet the plugin cannot decode is logged and skipped.
        /// </summary>
        private static void Receive(ICommunicationService communication, byte[] pacote)
        {
            try
            {
                communication.Receive(new BinaryDinamicData(pacote));
            }
            catch (Exception e)
            {
                Log.Debug(TAG, e.Message);
            }
        }

        /// <summary>
        /// Deliver hands out the first queued message again until the unit answers it, so writes are
        /// one second apart. Once the register is cancelled, Deliver fails on an empty queue, which
        /// ends the writer.
        /// </summary>
        private static void Write(ICommunicationService communication, Java.IO.FileOutputStream output, DeliveryRegister register)
        {
            try
            {
                while (!register.Canceled)
                {
                    var dados = communication.Deliver(register.Token);
                    try
                    {
                        output.Write(dados.Data);
                    }
                    catch (Exception e)
                    {
                        communication.InformDeliveryFailure(dados.Id, e);
                    }

                    Thread.Sleep(1000);
                }
            }
            catch (Exception e)
            {
                Log.Debug(TAG, e.Message);
            }
        }

        private static void Close()
        {
            try
            {
                _descriptor.Close();
            }
            catch (Exception e)
            {
                Log.Debug(TAG, e.Message);
            }

            _descriptor = null;
        }
    }
}
