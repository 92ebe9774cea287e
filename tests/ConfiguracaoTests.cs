/*
 * Follows manual setup screen by screen: server address, company CNPJ, initial download, driver,
 * vehicle and operation. It then covers resuming after a restart and changing driver or vehicle in
 * an open session. Dados edits the configuration lists that the test server hands out. A test can
 * remove a record to make a step fail, then add it back, or add a new driver or vehicle before a
 * refresh. Iniciar starts the app and chooses manual setup; the other tests use StartAppAsync and
 * SetupAsync with until, which stops on the named screen.
 */
using System.Text.Json.Nodes;
using Dalnolia.Mobile.Chat;
using Dalnolia.Mobile.Configuracao;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Platform.Host;
using Dalnolia.Mobile.Plugin;
using Dalnolia.Mobile.Plugin.Host;
using Xamarin.Forms;
using Xunit;
using static Dalnolia.Mobile.Tests.TestHost;

namespace Dalnolia.Mobile.Tests
{
    using ISessionService = Dalnolia.Mobile.Configuracao.ISessionService;

    public class ConfiguracaoTests
    {
        /// <summary>
        /// Edits to this array change what the server serves: removing Empresas[0] makes
        /// registration fail, and adding it back lets the retry succeed.
        /// </summary>
        private static JsonArray Dados(string lista) => TestHost.Server.Data("configuracao")[lista].AsArray();
        private static string UltimoAlerta => LastAlert.Message;

        /// <summary>The App started (in a fresh world unless it is a restart) and manual setup chosen on its first screen.</summary>
        private static async Task Iniciar(bool reinicio = false)
        {
            await StartAppAsync(reinicio);
            await Tap("Configuração manual");
        }

        private static async Task EscolherVeiculo(string identificador) => await Choose<VeiculoWrapper>(v => v.Identificador == identificador);

        [Fact]
        public async Task EnderecoVazioRecusadoELidoPorQrCodeGuardadoComOCnpjEmSeguida()
        {
            await Iniciar();
            await Enter("valor", "");
            await Tap("confirmar");
            Assert.IsType<CheckIpPortaPage>(Screen);
            // The empty address is not stored.
            Assert.Null(Session.IpPorta);

            await Run(Vm<CheckIpPortaViewModel>().LerQrCodeCommand);
            Assert.IsType<LerQrCodePage>(Screen);
            // Scan hands the text to the QR reader page as a read code; the address is kept, and
            // the CNPJ screen follows with the scanner closed.
            await Scan(ServerUrl);

            Assert.IsType<CnpjEmpresaPage>(Screen);
            Assert.Empty(Screen.Navigation.ModalStack);
            Assert.Equal(ServerUrl, Session.IpPorta);
        }

        [Fact]
        public async Task EnderecoSemServidorVoltaAoEnderecoAposQuatroTentativas()
        {
            await Iniciar();
            // Port 9 on the loopback has no server; the failure only shows after the CNPJ is
            // confirmed.
            await Enter("valor", "127.0.0.1:9");
            await Tap("confirmar");
            await Enter("cnpj", Cnpj);
            await Tap("confirmar");

            Assert.IsType<CheckIpPortaPage>(Screen);
            // The address screen comes back holding the address that failed.
            Assert.Equal("127.0.0.1:9", Vm<CheckIpPortaViewModel>().IpPorta);
            await Enter("valor", ServerUrl);
            await Tap("confirmar");
            // The CNPJ is not asked for again: a working address leads straight to the driver
            // screen.
            Assert.IsType<MotoristaPage>(Screen);
        }

        [Fact]
        public async Task CnpjInvalidoOuSemRedeRecusadoEValidoGuardadoComODownloadEmSeguida()
        {
            await Iniciar();
            await Enter("valor", ServerUrl);
            await Tap("confirmar");
            // This CNPJ is refused with CnpjInvalid; the next one differs only in its last digit
            // and passes that check.
            await Enter("cnpj", "11.222.333/0001-80");
            await Tap("confirmar");
            Assert.Equal(ConfiguracaoResource.CnpjInvalid, UltimoAlerta);
            // While offline, even a valid CNPJ is refused, and the screen stays.
            DeviceSettings.Current.Connected = false;
            await Enter("cnpj", "11.222.333/0001-81");
            await Tap("confirmar");
            Assert.Equal(ConfiguracaoResource.InternetConnectionError, UltimoAlerta);
            Assert.IsType<CnpjEmpresaPage>(Screen);

            DeviceSettings.Current.Connected = true;
            // Online again, confirming the CNPJ still in the entry goes on.
            await Tap("confirmar");
            Assert.Equal("11.222.333/0001-81", Session.CnpjEmpresa);
            Assert.Equal(Cnpj, (string)Posted("dispositivo").Single()["Cnpj"]);
            Assert.IsType<MotoristaPage>(Screen);
        }

        [Fact]
        public async Task DownloadInicialMostraCadaPassoEUmaFalhaERetomadaAoTentarNovamente()
        {
            await Iniciar();
            var empresa = Dados("Empresas")[0];
            // Without the first company, the second download step fails.
            Dados("Empresas").RemoveAt(0);
            await Enter("valor", ServerUrl);
            await Tap("confirmar");
            await Enter("cnpj", Cnpj);
            await Tap("confirmar");

            var vm = Vm<ConfigInicialViewModel>();
            // The last label of each step row reads OK for the first step, Falha for the second,
            // and null for the two steps never reached.
            Assert.Equal(new[] { "OK", "Falha", null, null }, Screen.FindByName<StackLayout>("root").Children
                .OfType<ConfItemDownloadState>().Select(i => i.Children.OfType<Label>().Last().Text));
            Assert.True(vm.HasError);
            Assert.Equal("Problemas ao efetuar registro do dispositivo", UltimoAlerta);

            Dados("Empresas").Add(empresa);
            // Trying again resumes the download, and all four steps complete.
            await Tap("btnConfirmar");
            Assert.All(new[] { vm.ServerConnection, vm.ServerConf, vm.MacroServer, vm.FcmRegistration }, p => Assert.True(p.Complete));
            Assert.IsType<MotoristaPage>(Screen);
            Assert.Equal(SessionState.Motorista, Resolve<ISessionService>().SessionState);

            var dispositivo = Resolve<IDeviceIdService>().HashId;
            // Only one registration is recorded, with the device's hash id and the StandAlone type
            // of manual setup.
            Assert.Equal((dispositivo, Cnpj, "StandAlone"), Posted("dispositivo").Select(d => ((string)d["Dispositivo"], (string)d["Cnpj"], (string)d["AppType"])).Single());
            // The download filled the local stores: operations, vehicles, drivers, the apontamento
            // tree of operation 1, alerts and the ANTT address.
            Assert.Equal(new[] { "Linhas Regulares", "Fretamento" }, Resolve<IOperacaoService>().Get().Select(o => o.Descricao));
            Assert.Equal(2, Resolve<IVeiculoService>().Get(null, 2).Count());
            Assert.Equal("MARIA SOUZA", Resolve<IMotoristaService>().Get("5678").Nome);
            Assert.True(await Resolve<Apontamento.IApontamentoService>().HasArvoreParaOperacao(1));
            Session.SetOperacao("1", Cnpj); // the lines listed are the current operation's
            Assert.NotEmpty(Resolve<Triip.ILinhaService>().Get());
            Assert.Equal(4, Resolve<IAlertaService>().Get().Count());
            Assert.Equal($"http://{ServerUrl}/antt/", Resolve<IConfiguracaoAntt>().UrlAntt);
            // The push token is registered under the same device id.
            Assert.Equal(dispositivo, (string)Posted("tokenPush").Single()["Dispositivo"]);
        }

        [Fact]
        public async Task MatriculaConferidaNosMotoristasBaixadosEAtualizarOsRecarrega()
        {
            await StartAppAsync();
            await SetupAsync(until: typeof(MotoristaPage));
            var vm = Vm<MotoristaViewModel>();
            // Kept to show that Atualizar moves the download time forward.
            var baixados = vm.DataAtualizacao;
            await Enter("matricula", "1234");
            await Tap("validar");
            await Enter("matricula", "9012");
            await Tap("validar");
            Assert.Equal(ConfiguracaoResource.MatriculaNotFound, UltimoAlerta);
            // An unknown matricula raises an alert and clears the driver found before, so 1234
            // does not stay chosen.
            Assert.Null(vm.Motorista);

            Dados("Motoristas").Add(new JsonObject { ["Cnpj"] = Cnpj, ["Matricula"] = "9012", ["Nome"] = "PEDRO LIMA", ["Cpf"] = "11144477735" });
            // Atualizar downloads the drivers again, bringing in the one just added on the server.
            await Run(vm.AtualizarCommand);
            Assert.True(vm.DataAtualizacao > baixados);
            // The entry still holds 9012, so validating again now finds that driver.
            await Tap("validar");
            Assert.Equal("PEDRO LIMA", vm.Motorista.Nome);
            await Tap("btnConfirm");

            Assert.IsType<VeiculoPage>(Screen);
            Assert.Equal("9012", Session.Motorista.Matricula);
            Assert.Equal(SessionState.Veiculo, Resolve<ISessionService>().SessionState);
        }

        [Fact]
        public async Task VeiculosPesquisadosEPaginadosAtualizadosEOEscolhidoGuardado()
        {
            await StartAppAsync();
            await SetupAsync(until: typeof(VeiculoPage));
            var vm = Vm<VeiculoViewModel>();
            // The first page shows 10 vehicles; two more loads bring the list to 12.
            Assert.Equal(10, vm.Items.Count);
            await Run(vm.InfiniteScrollCommand);
            await Run(vm.InfiniteScrollCommand);
            Assert.Equal(12, vm.Items.Count);

            await Ui(() => vm.TextFilter = "9999");
            // Filtering runs in the background, so the test waits until it is done; 9999 matches
            // nothing.
            await Until(() => !vm.IsBusy && vm.Items.Count == 0);
            await Ui(() => vm.TextFilter = "xyz");
            // The text xyz does not appear in the identifier 1002, so the filter also matches on
            // another field of that vehicle.
            await Until(() => !vm.IsBusy && vm.Items.Count == 1 && vm.Items[0].Identificador == "1002");

            Dados("Veiculos").Add(new JsonObject { ["Cnpj"] = Cnpj, ["Identificador"] = "1013", ["Placa"] = "NOV1A23" });
            await Run(vm.AtualizarCommand);
            Assert.NotNull(vm.DataAtualizacao);
            await Ui(() => vm.TextFilter = "nov");
            // After Atualizar, the new vehicle is found by part of its plate.
            await Until(() => !vm.IsBusy && vm.Items.Count == 1);
            await EscolherVeiculo("1013");

            Assert.IsType<OperacaoPage>(Screen);
            // Picking the vehicle stores its plate; manual setup leaves the AVL serial at 0.
            Assert.Equal(("NOV1A23", "0"), (Session.Veiculo.Placa, Session.SerialAVL));
            Assert.Equal(SessionState.Operacao, Resolve<ISessionService>().SessionState);
        }

        [Fact]
        public async Task OperacaoEscolhidaGuardadaSessaoAbertaNoServidorEHomeAberta()
        {
            await StartAppAsync();
            await SetupAsync(until: typeof(OperacaoPage));
            var lista = Screen.FindByName<ListViewConfirm>("lista");
            var linhas = lista.FindByName<ListView>("listView");
            Assert.Equal(new[] { "Linhas Regulares", "Fretamento" }, Vm<OperacaoViewModel>().Items.Select(o => o.Descricao));

            // Group 0, row 1 is Fretamento; a second tap unpicks it and hides the confirm button,
            // and a third tap picks it again.
            await Ui(() => linhas.NotifyRowTapped(0, 1, null));
            await Ui(() => linhas.NotifyRowTapped(0, 1, null));
            Assert.False(lista.FindByName<Button>("btnConfirm").IsVisible);
            await Ui(() => linhas.NotifyRowTapped(0, 1, null));
            await Tap("btnConfirm", lista);

            Assert.Equal(("2", Cnpj), (Session.IdOperacao, Session.CnpjOperacao));
            var sessao = Posted("sessao").Single();
            // The session opened on the server has driver 1234, operation 2, AVL id 0 and the
            // device's hash id.
            Assert.Equal(("1234", 2, "0", Resolve<IDeviceIdService>().HashId),
                ((string)sessao["MatriculaMotorista"], (int)sessao["CodigoOperacao"], (string)sessao["AvlId"], (string)sessao["TabletId"]));
            Assert.IsType<Bus.HomePage>(Screen);
            // The loading indicator is off once Home shows.
            Assert.False(Shown.Loading);
        }

        [Fact]
        public async Task SetupInterrompidoRetomaNoMesmoPassoAoReiniciar()
        {
            await Iniciar();
            Assert.IsType<CheckIpPortaPage>(Screen);
            await Enter("valor", ServerUrl);
            await Tap("confirmar");
            // A restart after the address step resumes on the CNPJ screen.
            await Iniciar(reinicio: true);
            Assert.IsType<CnpjEmpresaPage>(Screen);

            var empresa = Dados("Empresas")[0];
            Dados("Empresas").RemoveAt(0);
            await Enter("cnpj", Cnpj);
            await Tap("confirmar");
            // Registration fails here, so the app stays on the initial download screen.
            Assert.IsType<ConfigInicialPage>(Screen);
            Dados("Empresas").Add(empresa);
            await Iniciar(reinicio: true);
            Assert.IsType<MotoristaPage>(Screen);
            // After the company is restored, the restart completes the download and reaches the
            // driver screen with a single registration posted.
            Assert.Single(Posted("dispositivo"));

            // Each later step resumes the same way after a restart: driver, vehicle and operation.
            await Iniciar(reinicio: true);
            Assert.IsType<MotoristaPage>(Screen);
            await SetupAsync(until: typeof(VeiculoPage));
            await Iniciar(reinicio: true);
            Assert.IsType<VeiculoPage>(Screen);
            await SetupAsync(until: typeof(OperacaoPage));
            await Iniciar(reinicio: true);
            Assert.IsType<OperacaoPage>(Screen);
        }

        [Fact]
        public async Task TrocaDeMotoristaEVeiculoEmViagemAbreUmModalQueFechaAoConfirmar()
        {
            await StartAppAsync();
            await SetupAsync();
            var avisos = new List<string>();
            MessagingCenter.Subscribe<IChangeMotorista>(this, "update_motorista_message", _ => avisos.Add("motorista"));
            MessagingCenter.Subscribe<IChangeVeiculo>(this, "update_veiculo_message", _ => avisos.Add("veiculo"));

            await Ui(() => Resolve<IConfiguracaoSharedService>().OpenChangeMotorista());
            Assert.IsType<MotoristaPage>(Screen);
            // No matricula has been entered yet, so validar reports it as not found.
            await Tap("validar");
            Assert.Equal(ConfiguracaoResource.MatriculaNotFound, UltimoAlerta);
            await Run(Vm<MotoristaViewModel>().LerQrCodeCommand);
            // A scanned matricula completes the change without validar. The screen closes, 1234
            // becomes the previous driver, and that session ends on the server while one opens for
            // 5678.
            await Scan("5678");
            Assert.Empty(Screen.Navigation.ModalStack);
            Assert.Equal(("5678", "1234"), (Session.Motorista.Matricula, Session.MotoristaAnterior.Matricula));
            Assert.Equal("1234", (string)Posted("fimSessao").Single()["MatriculaMotorista"]);
            Assert.Equal("5678", (string)Posted("sessao").Last()["MatriculaMotorista"]);

            await Ui(() => Resolve<IConfiguracaoSharedService>().OpenChangeVeiculo());
            await EscolherVeiculo("1003");
            Assert.Empty(Screen.Navigation.ModalStack);
            // The vehicle change keeps 1001 as the previous vehicle and raises its own notice
            // after the driver's.
            Assert.Equal(("1003", "1001"), (Session.Veiculo.Identificador, Session.VeiculoAnterior.Identificador));
            Assert.Equal(new[] { "motorista", "veiculo" }, avisos);
            // After both changes, the session stays at the operation step.
            Assert.Equal(SessionState.Operacao, Resolve<ISessionService>().SessionState);
            MessagingCenter.Unsubscribe<IChangeMotorista>(this, "update_motorista_message");
            MessagingCenter.Unsubscribe<IChangeVeiculo>(this, "update_veiculo_message");
        }
    }
}
