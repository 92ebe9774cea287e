// Stand-in for the vehicle's tracking unit (AVL), a device, and for its USB link to the phone: it sends a
// StatusAvlV2 packet built from its settings into ICommunicationService.Receive every interval, and answers
// each driver login it reads from Deliver with a RespostaAVL, reporting that driver from then on.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Dalnolia.Mobile.Plugin.Host
{
    public class AvlUnit
    {
        private readonly ICommunicationService _communication;
        private readonly InterpretationService _interpretation;
        private readonly SerializersFactory _factory = new SerializersFactory();
        private Timer _timer;

        /// <summary>The unit's settings, from avl.json in the data folder (off unless Enabled).</summary>
        public class Settings
        {
            public bool Enabled { get; set; }
            public string Serial { get; set; } = "AVL00001";
            public string Placa { get; set; } = "XYZ9K87";
            public string Frota { get; set; } = "1002";
            public int Velocidade { get; set; }
            public float Latitude { get; set; } = -23.5505f;
            public float Longitude { get; set; } = -46.6333f;
            /// <summary>The server address the unit announces to the phone ("ip:port").</summary>
            public string Servidor { get; set; } = "127.0.0.1:5080";
            public int IntervaloSegundos { get; set; } = 5;

            public static Settings Load(string dataDir)
            {
                var path = Path.Combine(dataDir, "avl.json");
                return File.Exists(path) ? JsonConvert.DeserializeObject<Settings>(File.ReadAllText(path)) : new Settings();
            }
        }

        public AvlUnit(ICommunicationService communication, Settings settings)
        {
            _communication = communication;
            _interpretation = new InterpretationService(new Decoder(_factory));
            Configuracao = settings;
        }

        public Settings Configuracao { get; }

        /// <summary>The driver the unit reports, set by the last login it accepted.</summary>
        public string Motorista { get; private set; } = "";

        public void Start()
        {
            var register = _communication.Register();
            Task.Run(() => AnswerLogins(register));
            _timer = new Timer(_ => SendStatus(), null, TimeSpan.Zero, TimeSpan.FromSeconds(Configuracao.IntervaloSegundos));
        }

        public void SendStatus()
        {
            var servidor = Configuracao.Servidor.Split(':');
            var status = new StatusAvlV2
            {
                DataHora = DateTime.Now,
                Posicao = new PosicaoGPS { Latitude = Configuracao.Latitude, Longitude = Configuracao.Longitude, Velocidade = (byte)Configuracao.Velocidade, Precisao = 1 },
                Horimetro = (Horimetro)0,
                Peso = (PesoVeiculo)0,
                Reduzida = Reduzida.NaoTrataReduzida,
                SerialAVL = Configuracao.Serial,
                PlacaVeiculo = Configuracao.Placa,
                VelocidadeGPS = (byte)Configuracao.Velocidade,
                Sensores = Sensores.Sensor1,
                Motorista = Motorista,
                IPTablet = new EnderecoIP(servidor[0]),
                PortaTablet = ushort.Parse(servidor[1]),
                IdentificadorFrota = Configuracao.Frota
            };
            _communication.Receive(new BinaryDinamicData(_interpretation.Serialize(status, IdModulo.AVL, IdModulo.Aplicativo)));
        }

        private void AnswerLogins(DeliveryRegister register)
        {
            while (!register.Canceled)
            {
                var packet = _communication.Deliver(register.Token);
                using (var stream = new MemoryStream(packet.Data))
                {
                    _factory.CreateDeserializer<CabecalhoPacote>().Deserialize(stream);
                    Motorista = _factory.CreateDeserializer<LoginMotorista>().Deserialize(stream).MotoristaAtual ?? "";
                }

                _communication.Receive(new BinaryDinamicData(_interpretation.Serialize(
                    new RespostaAVL { Resposta = TipoRespostaAVL.Sucesso }, IdModulo.AVL, IdModulo.Aplicativo)));
            }
        }
    }
}
