/*
 * Runs the whole app end to end through TestHost. Each test starts the app with StartAppAsync and
 * acts on the current screen by tapping, typing or running commands. It then checks which page
 * Screen holds, what Session stores and what was posted to the test server. SetupAsync walks the
 * setup screens, and the tests compare its result with the list of pages they expect. Menu presses
 * the button inside a Home row, and Home goes back through the module's home service.
 */
using Dalnolia.Mobile.Bus;
using Dalnolia.Mobile.Configuracao;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Platform.Host;
using Dalnolia.Mobile.Plugin;
using Dalnolia.Mobile.Plugin.Host;
using Dalnolia.Mobile.Triip;
using Xamarin.Forms;
using Xunit;
using static Dalnolia.Mobile.Tests.TestHost;

namespace Dalnolia.Mobile.Tests
{
    public class AppTests
    {
        /// <summary>Taps the button of the Home menu's row, as the driver does.</summary>
        private static Task Menu(int row) => Ui(() =>
            ((IButtonController)((ViewCell)((ListView)((ContentPage)Screen).Content).TemplatedItems[row]).View).SendClicked());

        /// <summary>The home icon of the module's toolbar.</summary>
        private static Task Home() => Ui(() => Resolve<IHomeSharedService>().OpenHomeOpAssistAsync());

        /// <summary>
        /// With nothing stored, the first screen is the Bus MainPage, which waits for an AVL;
        /// choosing manual setup makes the app StandAlone.
        /// </summary>
        [Fact]
        public async Task AFirstRunOpensTheAvlScreenAndManualSetupEndsOnHome()
        {
            await StartAppAsync();
            Assert.IsType<Bus.MainPage>(Screen);
            await Tap("Configuração manual");
            Assert.IsType<CheckIpPortaPage>(Screen);
            Assert.Equal("StandAlone", Session.AppType);

            // An empty address is refused; then the whole setup.
            await Tap("confirmar");
            Assert.IsType<CheckIpPortaPage>(Screen);
            // With no AVL, setup passes through all five screens, the vehicle screen included, and
            // ends on Home.
            Assert.Equal(new[] { typeof(CheckIpPortaPage), typeof(CnpjEmpresaPage), typeof(MotoristaPage), typeof(VeiculoPage), typeof(OperacaoPage) },
                await SetupAsync());
            Assert.Equal(("Bem vindo, JOÃO DA SILVA", "ABC1D23"), (Vm<HomeViewModel>().Motorista, Vm<HomeViewModel>().Veiculo));
        }

        [Fact]
        public async Task TheAvlsFirstStatusSetsFullModeServerSerialAndVehicleAndSetupSkipsTheVehicle()
        {
            await StartAppAsync();
            // A simulated AVL unit on the app's own communication service, announcing ServerUrl;
            // the Register taken next collects what the app sends back to it.
            var avl = new AvlUnit(Resolve<ICommunicationService>(), new AvlUnit.Settings { Servidor = ServerUrl });
            var entrega = Resolve<ICommunicationService>().Register();
            await Ui(avl.SendStatus);

            // One status is enough to switch the app to Full and fill in the server, serial and
            // vehicle, so the address screen is skipped and the CNPJ is stored without asking.
            Assert.Equal(("Full", ServerUrl, "AVL00001", "1002", "XYZ9K87"),
                (Session.AppType, Session.IpPorta, Session.SerialAVL, Session.Veiculo.Identificador, Session.Veiculo.Placa));
            Assert.IsType<MotoristaPage>(Screen);
            Assert.Equal(Cnpj, Session.CnpjEmpresa);
            Assert.Equal("Full", (string)Posted("dispositivo").Single()["AppType"]);

            // An unknown driver is refused; then setup goes on without the vehicle step, and the driver's login goes to the AVL.
            await Enter("matricula", "9012");
            await Tap("validar");
            Assert.Equal(ConfiguracaoResource.MatriculaNotFound, LastAlert.Message);
            // The vehicle came from the AVL, so only the driver and operation screens remain.
            Assert.Equal(new[] { typeof(MotoristaPage), typeof(OperacaoPage) }, await SetupAsync());
            Assert.Equal(("AVL00001", "XYZ9K87"), ((string)Posted("sessao").Single()["AvlId"], Session.Veiculo.Placa));
            // The login sent to the AVL carries the matricula 1234 as the ASCII bytes 31-32-33-34.
            Assert.Contains("31-32-33-34", BitConverter.ToString(Resolve<ICommunicationService>().Deliver(entrega.Token).Data));
            entrega.Cancel();
        }

        [Fact]
        public async Task HomeListsTheOperationsModulesEachOpensItsOwnAndARestartReopensTheLast()
        {
            await StartAppAsync();
            await SetupAsync();
            Assert.Equal(new[] { MenuItemType.Taxi, MenuItemType.Chat, MenuItemType.TripResume, MenuItemType.Apontamento },
                Vm<HomeViewModel>().Items.Select(i => i.Type));

            // A tap beside the buttons opens nothing.
            var lista = (ListView)((ContentPage)Screen).Content;
            // A tap on the row itself selects nothing and opens nothing, unlike Menu, which
            // presses the button inside the row.
            await Ui(() => lista.NotifyRowTapped(0, null));
            Assert.Null(lista.SelectedItem);
            Assert.IsType<HomePage>(Screen);

            var abertas = new List<Type>();
            for (var i = 0; i < 4; i++)
            {
                await Menu(i);
                abertas.Add(Screen.GetType());
                await Home();
                Assert.IsType<HomePage>(Screen);
            }
            // Each row opens its own module, and the home icon returns to Home every time.
            Assert.Equal(new[] { typeof(LinhaPage), typeof(Chat.AlertaPage), typeof(Resumo.Bus.MainPage), typeof(Apontamento.ApontamentoPage) }, abertas);

            await Menu(1);
            // A restart keeps the stored state, so the app reopens Chat, the last module opened,
            // instead of Home.
            await StartAppAsync(restart: true);
            Assert.IsType<Chat.AlertaPage>(Screen);
        }

        [Fact]
        public async Task EndOfSessionIsRefusedDuringATripAndOtherwiseEndsOnTheServerAndOpensTheDriverScreen()
        {
            await StartAppAsync();
            await SetupAsync("Fretamento");
            // The charter operation lists Bus in place of the Taxi and trip-summary entries.
            Assert.Equal(new[] { MenuItemType.Bus, MenuItemType.Chat, MenuItemType.Apontamento }, Vm<HomeViewModel>().Items.Select(i => i.Type));
            await Menu(0);
            await Enter("codigo", "AUT-2024-001");
            await Tap("confirmar");
            await Choose<DestinoWrapper>(d => d.Descricao == "Ida");
            await Run(Vm<ResumoFretamentoViewModel>().ViagemClickCommand);
            Assert.IsType<EmViagemPage>(Screen);

            await Home();
            await Tap("Encerrar sessão");
            // While a trip is running, ending the session is refused with an alert and Home stays.
            Assert.Equal(Bus.Resource.FalhaEncerrarSessaoMonitriip, LastAlert.Message);
            Assert.IsType<HomePage>(Screen);

            // The trip ended, the charter module goes back Home, and the session ends.
            await Menu(0);
            await Run(Vm<EmViagemViewModel>().PausarClickCommand);
            await Run(Vm<MotivoParadaViewModel>().TerminarClickCommand);
            Assert.IsType<HomePage>(Screen);
            // Ending the trip posts no end of session; only the tap below does, for driver 1234.
            Assert.Empty(Posted("fimSessao"));
            await Tap("Encerrar sessão");
            Assert.IsType<MotoristaPage>(Screen);
            Assert.Equal("1234", (string)Posted("fimSessao").Single()["MatriculaMotorista"]);
            Assert.False(Shown.Loading);
        }
    }
}
