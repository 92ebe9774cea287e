/*
 * Keeps a queue of outgoing AVL messages and lets only the head be in flight. SendAvlMessage
 * appends and wakes a caller blocked in Deliver, which serializes the head without removing it.
 * The head leaves the queue only through SendResponse, when a RespostaAVL arrives in Receive or
 * InformDeliveryFailure names its Guid; its callback runs and Deliver is woken again if more
 * messages remain. Receive also copies StatusAvlV2 readings into the shared IAvlInfoService,
 * forwards handled types to IAvlCommunication and marks the link connected. _lock guards the queue
 * and _status, and every access to them happens inside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Plugin
{
    public class CommunicationService : ICommunicationService
    {
        #region Fields

        private readonly Lock _lock = new Lock();
        private readonly List<MessageRegister> _packageLine = new List<MessageRegister>();
        /// <summary>
        /// Avaliable means the queue is empty, AwaitingDelivery that the head is waiting for
        /// Deliver, and AwaitingAnswer that the head was handed out and awaits its answer.
        /// </summary>
        private StatusCommunication _status;

        #endregion Fields

        #region Properties

        public object MessagingCenter { get; private set; }

        #endregion Properties

        private readonly IInterpretationService _interpretationService;
        private readonly IAvlCommunication _avlComunication;
        private readonly IAvlInfoService _avlInfoService;

        public CommunicationService(IInterpretationService interpretationService, IAvlCommunication avlCommunication
            , IAvlInfoService avlInfoService)
        {
            this._interpretationService = interpretationService;
            this._avlComunication = avlCommunication;
            this._avlInfoService = avlInfoService;

            this._status = StatusCommunication.Avaliable;
        }

        #region ICommunicationService Members

        public DeliveryRegister Register()
        {
            return new DeliveryRegister(this._lock);
        }

        /// <summary>
        /// Rechecks the queue after each _lock.Wait wake-up and ignores any exception from the
        /// wait, then throws through the token if it was canceled. The head stays queued, so a
        /// second call before its answer returns the same message with the same Id. Serializing
        /// happens outside the lock.
        /// </summary>
        public BinaryDinamicData Deliver(DeliveyToken token)
        {
            MessageRegister register = null;
            lock (this._lock)
            {
                while (!this._packageLine.Any() && !token.Canceled)
                {
                    try
                    {
                        this._lock.Wait();
                    }
                    catch (Exception)
                    {
                    }
                }

                token.ThrowIfCanceled();
                register = this._packageLine[0];
                this._status = StatusCommunication.AwaitingAnswer;
            }

            byte[] serializedPackage = this._interpretationService.Serialize(register.Mensagem, IdModulo.Aplicativo, IdModulo.AVL);

            return new BinaryDinamicData(register.Id, serializedPackage);
        }

        /// <summary>
        /// A RespostaAVL that arrives with an empty queue completes nothing. Every packet, even one
        /// of an unhandled type, sets IsConnected to true.
        /// </summary>
        public void Receive(BinaryDinamicData data)
        {
            Pacote packet = this._interpretationService.Deserialize(data.Data);

            AvlInfoType? fileType = null;

            lock (this._lock)
            {
                if (packet.Mensagem is RespostaAVL && this._packageLine.Any())
                {
                    this.SendResponse((() => this._packageLine[0]), packet, null);
                    // Clearing DeltaTempo makes the next StatusAvlV2 recompute the clock offset.
                    this._avlInfoService.DeltaTempo = null;
                    fileType = AvlInfoType.RespostaAVL;
                }

                if (packet.Mensagem is StatusAvlV2 statusV2)
                {
                    _avlInfoService.SerialAVL = statusV2.SerialAVL;
                    _avlInfoService.IdentificadorFrota = statusV2.IdentificadorFrota;
                    this._avlInfoService.IpPorta = string.Format("{0}:{1}", statusV2.IPTablet, statusV2.PortaTablet);
                    this._avlInfoService.ConsumoAbsoluto = statusV2.Consumo;
                    this._avlInfoService.Hodometro = statusV2.Hodometro;
                    this._avlInfoService.Horimetro = statusV2.Horimetro;
                    this._avlInfoService.Latitude = statusV2.Posicao.Latitude;
                    this._avlInfoService.Longitude = statusV2.Posicao.Longitude;
                    this._avlInfoService.MotoristaAvl = statusV2.Motorista;
                    this._avlInfoService.Placa = statusV2.PlacaVeiculo;
                    this._avlInfoService.VelocidadeGPS = statusV2.VelocidadeGPS;

                    // The offset is phone time minus AVL time and is set once per reset: a status
                    // stamped 10:00:00 read at 10:00:05 stores 5 seconds.
                    if (_avlInfoService.DeltaTempo == null)
                        _avlInfoService.DeltaTempo = DateTime.Now - statusV2.DataHora;
                    fileType = AvlInfoType.StatusAvlV2;
                }

                if (packet.Mensagem is PLED)
                {
                    fileType = AvlInfoType.PLED;
                }

                if (fileType != null)
                {
                    _avlComunication.OnDataReceived(packet.Mensagem, fileType.Value);
                }

                this.UpdateConnectionStatus(true);
            }
        }

        /// <summary>
        /// An unknown Id or an Avaliable status changes nothing; otherwise the matching callback
        /// receives the exception.
        /// </summary>
        public void InformDeliveryFailure(Guid id, Exception ex)
        {
            lock (this._lock)
            {
                this.SendResponse((() => this._packageLine.Find(x => x.Id == id)), null, ex);
            }
        }

        public void RegisterUser(string userId)
        {
            // This class sets MotoristaAvl only in Receive, so repeat calls made before the next
            // StatusAvlV2 each queue another login.
            if (_avlInfoService.MotoristaAvl == userId)
            {
                return;
            }
            // An empty current driver becomes a null previous one. A userId longer than 9
            // characters throws from LoginMotorista.
            var loginMotorista = new LoginMotorista() {MotoristaAtual = userId, MotoristaAnterior = !string.IsNullOrEmpty(_avlInfoService.MotoristaAvl) ?  _avlInfoService.MotoristaAvl : null };
            SendAvlMessage(loginMotorista, (p, e) => { });
        }

        public void UpdateConnectionStatus(bool connected)
        {
            this._avlInfoService.IsConnected = connected;
        }

        #endregion

        #region Private members

        /// <summary>
        /// Expects _lock to be held and runs the callback while holding it. After removal the
        /// status drops to Avaliable, or returns to AwaitingDelivery with NotifyAll when others
        /// remain, so Deliver sends the next message.
        /// </summary>
        private void SendResponse(Func<MessageRegister> searchRegister, Pacote pack, Exception ex)
		{
			if (this._status == StatusCommunication.Avaliable)
			{
				return;
			}

			var register = searchRegister();
			if (register == null)
			{
				return;
			}

			register.Resultado(pack, ex);
			this._packageLine.Remove(register);
			this._status = StatusCommunication.Avaliable;
			if (this._packageLine.Any())
			{
				this._status = StatusCommunication.AwaitingDelivery;
				this._lock.NotifyAll();
			}
		}

		private void SendAvlMessage(Mensagem message, Action<Pacote, Exception> resultado)
		{
			lock(this._lock)
			{
				var register = new MessageRegister
				{
					Mensagem = message,
					Resultado = resultado
				};

				this._packageLine.Add(register);
				// Notifies only when entering AwaitingDelivery; otherwise the new entry waits
				// behind the head.
				if (this._status != StatusCommunication.AwaitingDelivery)
				{
					this._status = StatusCommunication.AwaitingDelivery;
					this._lock.NotifyAll();
				}
			}
		}

        #endregion
    }
}
