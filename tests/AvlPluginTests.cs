/*
 * Checks the AVL plugin at the packet level. Packets are built with the same serializer the app
 * uses and fed to the resolved ICommunicationService. Their effects are then read back from
 * IAvlInfoService and MessagingCenter, while packets the app sends towards the AVL are read
 * through a Register token and Deliver. Each test calls AvlPluginSetup.Init first, so that
 * IoCContainer can resolve these services.
 */
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.Plugin;
using Xamarin.Forms;
using Xunit;

namespace Dalnolia.Mobile.Tests
{
    public class AvlPluginTests
    {
        private static readonly InterpretationService Interpretation = new InterpretationService(new Decoder(new SerializersFactory()));

        /// <summary>
        /// A status sent from the AVL module to the app, with a fixed serial, plate, fleet, tablet
        /// address and speed. Only the sensors and latitude vary, so the theory can check that they
        /// do not shift the other fields.
        /// </summary>
        public static byte[] Status(Sensores sensores = Sensores.Sensor1, float latitude = -23.55f) => Interpretation.Serialize(new StatusAvlV2
        {
            DataHora = DateTime.Now,
            Posicao = new PosicaoGPS { Latitude = latitude, Longitude = -46.63f, Velocidade = 42, Direcao = 90, Precisao = 1 },
            Horimetro = (Horimetro)3600,
            Peso = (PesoVeiculo)0,
            Reduzida = Reduzida.NaoTrataReduzida,
            SerialAVL = "AVL00001",
            PlacaVeiculo = "ABC1D23",
            VelocidadeGPS = 42,
            Sensores = sensores,
            Motorista = "",
            IPTablet = new EnderecoIP("127.0.0.1"),
            PortaTablet = 8092,
            IdentificadorFrota = "FROTA01"
        }, IdModulo.AVL, IdModulo.Aplicativo);

        /// <summary>Also with no sensor (its byte still keeps the later fields in place) and north of the equator.</summary>
        [Theory]
        [InlineData(Sensores.Sensor1, -23.55f)]
        [InlineData(Sensores.Nenhum, 2.5f)]
        public void AStatusPacketFillsTheAvlInfoAndIsAnnounced(Sensores sensores, float latitude)
        {
            AvlPluginSetup.Init();
            var communication = IoCContainer.Instance.Resolve<ICommunicationService>();
            var info = IoCContainer.Instance.Resolve<IAvlInfoService>();
            string announced = null;
            MessagingCenter.Subscribe<IUsbReceiver, string>(this, "usb_receiver", (sender, text) => announced = text);

            // The assertions follow with no wait, so the packet is decoded and announced within
            // this call.
            communication.Receive(new BinaryDinamicData(Status(sensores, latitude)));

            MessagingCenter.Unsubscribe<IUsbReceiver, string>(this, "usb_receiver");
            Assert.StartsWith("[StatusAvlV2", announced);
            Assert.Equal(("AVL00001", "ABC1D23", "FROTA01", "127.0.0.1:8092", 42, true),
                (info.SerialAVL, info.Placa, info.IdentificadorFrota, info.IpPorta, info.VelocidadeGPS, info.IsConnected));
            // Compared to four decimals, because -23.55f read back as a double is about
            // -23.5499992, not -23.55.
            Assert.Equal(latitude, info.Latitude, 4);
        }

        [Fact]
        public void ADriverLoginIsDeliveredUntilTheAvlAnswersIt()
        {
            AvlPluginSetup.Init();
            var communication = IoCContainer.Instance.Resolve<ICommunicationService>();
            var register = communication.Register();

            communication.RegisterUser("123456");
            var login = communication.Deliver(register.Token);
            Assert.Equal("74-1C-00-00-0D-6B-88-01-01-31-32-33-34-35-36-00-00-00", BitConverter.ToString(login.Data));
            // While the AVL has not answered, the same login packet is handed out again.
            Assert.Equal(login.Id, communication.Deliver(register.Token).Id);

            communication.Receive(new BinaryDinamicData(Interpretation.Serialize(
                new RespostaAVL { Resposta = TipoRespostaAVL.Sucesso }, IdModulo.AVL, IdModulo.Aplicativo)));
            communication.RegisterUser("654321");
            var next = communication.Deliver(register.Token);
            // The Sucesso answer cleared the pending login, so a new user gives a new packet whose
            // tail carries 654321 as ASCII digits.
            Assert.NotEqual(login.Id, next.Id);
            Assert.EndsWith("36-35-34-33-32-31-00-00-00", BitConverter.ToString(next.Data));

            register.Cancel();
        }
    }
}
