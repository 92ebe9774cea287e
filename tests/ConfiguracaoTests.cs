using System.Text.Json.Nodes;
using System.Windows.Input;
using Dalnolia.Mobile.Chat;
using Dalnolia.Mobile.Configuracao;
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Platform.Host;
using Dalnolia.Mobile.Plugin;
using Dalnolia.Mobile.Plugin.Host;
using Dalnolia.Mobile.Services;
using Dalnolia.Mobile.Shared;
using Xamarin.Forms;
using Xunit;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace Dalnolia.Mobile.Tests
{
    using FormsHost = Dalnolia.Mobile.Headless.FormsHost;
    using ISessionService = Dalnolia.Mobile.Configuracao.ISessionService;
    using MainViewModel = Dalnolia.Mobile.Configuracao.MainViewModel;

    public class ConfiguracaoTests
    {
        private const string Cnpj = "11222333000181";

        /// <summary>
        /// The Bus app's own services (004, not in the build yet) that 007 calls: recorded (004's downloads of
        /// trees and sectors do nothing), or done as 004 does.
        /// </summary>
        public class App004 : IHomeSharedService, IConfiguracaoSharedService, IOpAssistTypeService, IAnalyticsService,
            IDownloadApontamentoSharedService, IDownloadSetorSharedService
        {
            public static List<string> Chamadas { get; } = new();
            private readonly INavigationService _nav;
            private readonly ICommunicationService _avl;

            public App004(INavigationService nav, ICommunicationService avl) => (_nav, _avl) = (nav, avl);

            public OpAssistType OpAssistType => OpAssistType.Bus;
            public Task OpenHomeOpAssistAsync() => Registrar("Home");
            public Task LoadArvoreFromServerAsync() => Registrar("Arvore");
            public Task LoadSetorAsync() => Registrar("Setor");
            public void RegisterError(Exception ex, IDictionary<string, string> parameters = null) => Registrar("Erro " + ex.Message);
            public void RegisterEvent(string eventName, IDictionary<string, string> parameters = null) => Registrar(eventName);
            public Task OpenChangeMotorista(string matricula = null) => _nav.OpenModalAsync<MotoristaViewModel>(new MotoristaParameter(true));
            public Task OpenChangeVeiculo() => _nav.OpenModalAsync<VeiculoViewModel>(new VeiculoParameter(true));
            public void RegisterAVLUser(string matricula) => _avl.RegisterUser(matricula);
            public Task OpenQrcodeReader() => _nav.OpenModalAsync<LerQrCodeViewModel>();
            public Task OpenChatAsync() => throw new NotSupportedException();
            public Task OpenAdicionarLinha() => throw new NotSupportedException();
            public Task MacroFinalizada() => throw new NotSupportedException();
            public Task EfetuarVinculoDeviceAvl(int operacaoId) => throw new NotSupportedException();
            public bool VincularDeviceAvl(int operacaoId) => throw new NotSupportedException();
            public bool PossuiChat() => throw new NotSupportedException();
            public bool PossuiNavegador() => throw new NotSupportedException();

            private static Task Registrar(string chamada)
            {
                lock (Chamadas) Chamadas.Add(chamada);
                return Task.CompletedTask;
            }
        }

        /// <summary>Registers what 004's App.RegisterTypes registers, with App004 for the Bus app's own services.</summary>
        public class TestApp : DalnoliaSetupApplication
        {
            public TestApp() : base(TestHost.Platform) => Resources.MergedDictionaries.Add(new CommonStylePhone());

            protected override void RegisterTypes()
            {
                var ioc = IoCContainer.Instance;
                ioc.RegisterSingleton<IHomeSharedService, App004>();
                ioc.RegisterSingleton<IConfiguracaoService, ConfiguracaoService>();
                ioc.RegisterSingleton<IOpAssistUserSessionService, OpAssistUserSessionService>();
                ioc.RegisterSingleton<IAnalyticsService, App004>();
                ioc.RegisterSingleton<IConfiguracaoSharedService, App004>();
                ioc.RegisterSingleton<IDownloadApontamentoSharedService, App004>();
                ioc.RegisterSingleton<IDownloadSetorSharedService, App004>();
                ioc.RegisterSingleton<IOpAssistTypeService, App004>();
                OpAssistShared.Init();
                ModuloConfiguracao.Init();
                SvgImageBootStrap.Init();
                AvlPluginSetup.Init();
                Triip.DalnoliaTriip.Init();
                ModuloChat.Init();
                Resumo.Bus.ResumoBus.Init();
            }
        }

        private static T Resolve<T>() => IoCContainer.Instance.Resolve<T>();
        private static Page Tela => FormsHost.CurrentPage;
        private static T Vm<T>() => Assert.IsType<T>(Tela.BindingContext);
        private static IOpAssistUserSessionService Sessao => Resolve<IOpAssistUserSessionService>();
        private static JsonArray Dados(string lista) => TestHost.Server.Data("configuracao")[lista].AsArray();
        private static List<JsonNode> Postado(string tipo) => TestHost.Server.PostedOf(tipo);

        /// <summary>A new App opening setup (Configuracao.MainViewModel), in a fresh world unless it is a restart.</summary>
        private static async Task Iniciar(bool reinicio = false)
        {
            if (!reinicio)
            {
                await TestHost.StartAsync();
                App004.Chamadas.Clear();
                while (FormsHost.Alerts.TryDequeue(out _)) { }
            }
            await FormsHost.InvokeAsync(() => Application.Current = new TestApp());
            // The screens of earlier tests must not answer this one's messages (QR code, AVL).
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            await AbrirSetup();
        }

        private static Task AbrirSetup() => Fazer(async () => await Resolve<INavigationService>().NavigateAndClearBackStackAsync<MainViewModel>());

        private static async Task Fazer(Action acao)
        {
            await FormsHost.InvokeAsync(acao);
            await FormsHost.IdleAsync(30000);
            Assert.Empty(FormsHost.Errors);
        }

        private static Task Digitar(string campo, string texto) => Fazer(() => Tela.FindByName<Entry>(campo).Text = texto);
        private static Task Tocar(string botao, Element em = null) => Fazer(() => ((IButtonController)(em ?? Tela).FindByName<Button>(botao)).SendClicked());
        private static Task Executar(ICommand comando, object parametro = null) => Fazer(() => comando.Execute(parametro));
        private static string UltimoAlerta => FormsHost.Alerts.Last().Message;

        private static async Task Ate(Func<bool> condicao)
        {
            for (var i = 0; i < 500 && !condicao(); i++)
                await Task.Delay(20);
            Assert.True(condicao());
        }

        /// <summary>Server address and CNPJ typed: after the initial download the driver screen is on.</summary>
        private static async Task Configurar()
        {
            await Iniciar();
            await Digitar("valor", TestHost.ServerUrl);
            await Tocar("confirmar");
            await Digitar("cnpj", "11.222.333/0001-81");
            await Tocar("confirmar");
        }

        private static async Task EscolherMotorista(string matricula)
        {
            await Digitar("matricula", matricula);
            await Tocar("validar");
            await Tocar("btnConfirm");
        }

        private static async Task EscolherVeiculo(string identificador)
        {
            var vm = Vm<VeiculoViewModel>();
            await Executar(vm.ItemClickCommand, vm.Items.First(v => v.Identificador == identificador));
        }

        /// <summary>A camera picture (TGA) of a QR code holding the text.</summary>
        private static string QrCode(string texto)
        {
            var imagem = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = { Width = 200, Height = 200 } }.Write(texto);
            var cabecalho = new byte[18];
            cabecalho[2] = 2;
            BitConverter.GetBytes((short)imagem.Width).CopyTo(cabecalho, 12);
            BitConverter.GetBytes((short)imagem.Height).CopyTo(cabecalho, 14);
            (cabecalho[16], cabecalho[17]) = (32, 0x28);
            var arquivo = Path.Combine(Environment.GetEnvironmentVariable("DALNOLIA_DATA_DIR"), Guid.NewGuid() + ".tga");
            File.WriteAllBytes(arquivo, cabecalho.Concat(imagem.Pixels).ToArray());
            return arquivo;
        }

        private static Task LerQrCode(string texto) => Fazer(() => Tela.FindByName<ZXingScannerView>("scanner").ScanFile(QrCode(texto)));

        [Fact]
        public async Task EnderecoVazioRecusadoELidoPorQrCodeGuardadoComOCnpjEmSeguida()
        {
            await Iniciar();
            await Digitar("valor", "");
            await Tocar("confirmar");
            Assert.IsType<CheckIpPortaPage>(Tela);
            Assert.Null(Sessao.IpPorta);

            await Executar(Vm<CheckIpPortaViewModel>().LerQrCodeCommand);
            Assert.IsType<LerQrCodePage>(Tela);
            await LerQrCode(TestHost.ServerUrl);

            Assert.IsType<CnpjEmpresaPage>(Tela);
            Assert.Empty(Tela.Navigation.ModalStack);
            Assert.Equal(TestHost.ServerUrl, Sessao.IpPorta);
        }

        [Fact]
        public async Task EnderecoSemServidorVoltaAoEnderecoAposQuatroTentativas()
        {
            await Iniciar();
            await Digitar("valor", "127.0.0.1:9");
            await Tocar("confirmar");
            await Digitar("cnpj", Cnpj);
            await Tocar("confirmar");

            Assert.IsType<CheckIpPortaPage>(Tela);
            Assert.Equal("127.0.0.1:9", Vm<CheckIpPortaViewModel>().IpPorta);
            await Digitar("valor", TestHost.ServerUrl);
            await Tocar("confirmar");
            Assert.IsType<MotoristaPage>(Tela);
        }

        [Fact]
        public async Task CnpjInvalidoOuSemRedeRecusadoEValidoGuardadoComODownloadEmSeguida()
        {
            await Iniciar();
            await Digitar("valor", TestHost.ServerUrl);
            await Tocar("confirmar");
            await Digitar("cnpj", "11.222.333/0001-80");
            await Tocar("confirmar");
            Assert.Equal(ConfiguracaoResource.CnpjInvalid, UltimoAlerta);
            DeviceSettings.Current.Connected = false;
            await Digitar("cnpj", "11.222.333/0001-81");
            await Tocar("confirmar");
            Assert.Equal(ConfiguracaoResource.InternetConnectionError, UltimoAlerta);
            Assert.IsType<CnpjEmpresaPage>(Tela);

            DeviceSettings.Current.Connected = true;
            await Tocar("confirmar");
            Assert.Equal("11.222.333/0001-81", Sessao.CnpjEmpresa);
            Assert.Equal(Cnpj, (string)Postado("dispositivo").Single()["Cnpj"]);
            Assert.IsType<MotoristaPage>(Tela);
        }

        [Fact]
        public async Task DownloadInicialMostraCadaPassoEUmaFalhaERetomadaAoTentarNovamente()
        {
            await Iniciar();
            var empresa = Dados("Empresas")[0];
            Dados("Empresas").RemoveAt(0);
            await Digitar("valor", TestHost.ServerUrl);
            await Tocar("confirmar");
            await Digitar("cnpj", Cnpj);
            await Tocar("confirmar");

            var vm = Vm<ConfigInicialViewModel>();
            Assert.Equal(new[] { "OK", "Falha", null, null }, Tela.FindByName<StackLayout>("root").Children
                .OfType<ConfItemDownloadState>().Select(i => i.Children.OfType<Label>().Last().Text));
            Assert.True(vm.HasError);
            Assert.Equal("Problemas ao efetuar registro do dispositivo", UltimoAlerta);

            Dados("Empresas").Add(empresa);
            await Tocar("btnConfirmar");
            Assert.All(new[] { vm.ServerConnection, vm.ServerConf, vm.MacroServer, vm.FcmRegistration }, p => Assert.True(p.Complete));
            Assert.IsType<MotoristaPage>(Tela);
            Assert.Equal(SessionState.Motorista, Resolve<ISessionService>().SessionState);

            var dispositivo = Resolve<IDeviceIdService>().HashId;
            Assert.Equal((dispositivo, Cnpj, "StandAlone"), Postado("dispositivo").Select(d => ((string)d["Dispositivo"], (string)d["Cnpj"], (string)d["AppType"])).Single());
            Assert.Equal(new[] { "Linhas Regulares", "Fretamento" }, Resolve<IOperacaoService>().Get().Select(o => o.Descricao));
            Assert.Equal(2, Resolve<IVeiculoService>().Get(null, 2).Count());
            Assert.Equal("MARIA SOUZA", Resolve<IMotoristaService>().Get("5678").Nome);
            Assert.Equal(new[] { "Arvore" }, App004.Chamadas.Where(c => !c.StartsWith("Erro")));
            Sessao.SetOperacao("1", Cnpj); // the lines listed are the current operation's
            Assert.NotEmpty(Resolve<Triip.ILinhaService>().Get());
            Assert.Equal(4, Resolve<IAlertaService>().Get().Count());
            Assert.Equal($"http://{TestHost.ServerUrl}/antt/", Resolve<IConfiguracaoAntt>().UrlAntt);
            Assert.Equal(dispositivo, (string)Postado("tokenPush").Single()["Dispositivo"]);
        }

        [Fact]
        public async Task MatriculaConferidaNosMotoristasBaixadosEAtualizarOsRecarrega()
        {
            await Configurar();
            var vm = Vm<MotoristaViewModel>();
            var baixados = vm.DataAtualizacao;
            await Digitar("matricula", "9012");
            await Tocar("validar");
            Assert.Equal(ConfiguracaoResource.MatriculaNotFound, UltimoAlerta);
            Assert.Null(vm.Motorista);

            Dados("Motoristas").Add(new JsonObject { ["Cnpj"] = Cnpj, ["Matricula"] = "9012", ["Nome"] = "PEDRO LIMA", ["Cpf"] = "11144477735" });
            await Executar(vm.AtualizarCommand);
            Assert.True(vm.DataAtualizacao > baixados);
            await Tocar("validar");
            Assert.Equal("PEDRO LIMA", vm.Motorista.Nome);
            await Tocar("btnConfirm");

            Assert.IsType<VeiculoPage>(Tela);
            Assert.Equal("9012", Sessao.Motorista.Matricula);
            Assert.Equal(SessionState.Veiculo, Resolve<ISessionService>().SessionState);
        }

        [Fact]
        public async Task VeiculosPesquisadosEPaginadosAtualizadosEOEscolhidoGuardado()
        {
            await Configurar();
            await EscolherMotorista("1234");
            var vm = Vm<VeiculoViewModel>();
            Assert.Equal(10, vm.Items.Count);
            await Executar(vm.InfiniteScrollCommand);
            await Executar(vm.InfiniteScrollCommand);
            Assert.Equal(12, vm.Items.Count);

            await Fazer(() => vm.TextFilter = "9999");
            await Ate(() => !vm.IsBusy && vm.Items.Count == 0);
            await Fazer(() => vm.TextFilter = "xyz");
            await Ate(() => !vm.IsBusy && vm.Items.Count == 1 && vm.Items[0].Identificador == "1002");

            Dados("Veiculos").Add(new JsonObject { ["Cnpj"] = Cnpj, ["Identificador"] = "1013", ["Placa"] = "NOV1A23" });
            await Executar(vm.AtualizarCommand);
            Assert.NotNull(vm.DataAtualizacao);
            await Fazer(() => vm.TextFilter = "nov");
            await Ate(() => !vm.IsBusy && vm.Items.Count == 1);
            await EscolherVeiculo("1013");

            Assert.IsType<OperacaoPage>(Tela);
            Assert.Equal(("NOV1A23", "0"), (Sessao.Veiculo.Placa, Sessao.SerialAVL));
            Assert.Equal(SessionState.Operacao, Resolve<ISessionService>().SessionState);
        }

        [Fact]
        public async Task OperacaoEscolhidaGuardadaSessaoAbertaNoServidorEHomeAberta()
        {
            await Configurar();
            await EscolherMotorista("1234");
            await EscolherVeiculo("1001");
            var lista = Tela.FindByName<ListViewConfirm>("lista");
            var linhas = lista.FindByName<ListView>("listView");
            Assert.Equal(new[] { "Linhas Regulares", "Fretamento" }, Vm<OperacaoViewModel>().Items.Select(o => o.Descricao));

            await Fazer(() => linhas.NotifyRowTapped(0, 1, null));
            await Fazer(() => linhas.NotifyRowTapped(0, 1, null));
            Assert.False(lista.FindByName<Button>("btnConfirm").IsVisible);
            await Fazer(() => linhas.NotifyRowTapped(0, 1, null));
            await Tocar("btnConfirm", lista);

            Assert.Equal(("2", Cnpj), (Sessao.IdOperacao, Sessao.CnpjOperacao));
            var sessao = Postado("sessao").Single();
            Assert.Equal(("1234", 2, "0", Resolve<IDeviceIdService>().HashId),
                ((string)sessao["MatriculaMotorista"], (int)sessao["CodigoOperacao"], (string)sessao["AvlId"], (string)sessao["TabletId"]));
            Assert.Contains("Home", App004.Chamadas);
            Assert.False(Shown.Loading);
        }

        [Fact]
        public async Task SetupInterrompidoRetomaNoMesmoPassoAoReiniciar()
        {
            await Iniciar();
            Assert.IsType<CheckIpPortaPage>(Tela);
            await Digitar("valor", TestHost.ServerUrl);
            await Tocar("confirmar");
            await Iniciar(reinicio: true);
            Assert.IsType<CnpjEmpresaPage>(Tela);

            var empresa = Dados("Empresas")[0];
            Dados("Empresas").RemoveAt(0);
            await Digitar("cnpj", Cnpj);
            await Tocar("confirmar");
            Assert.IsType<ConfigInicialPage>(Tela);
            Dados("Empresas").Add(empresa);
            await Iniciar(reinicio: true);
            Assert.IsType<MotoristaPage>(Tela);
            Assert.Single(Postado("dispositivo"));

            await Iniciar(reinicio: true);
            Assert.IsType<MotoristaPage>(Tela);
            await EscolherMotorista("1234");
            await Iniciar(reinicio: true);
            Assert.IsType<VeiculoPage>(Tela);
            await EscolherVeiculo("1001");
            await Iniciar(reinicio: true);
            Assert.IsType<OperacaoPage>(Tela);
        }

        [Fact]
        public async Task TrocaDeMotoristaEVeiculoEmViagemAbreUmModalQueFechaAoConfirmar()
        {
            await Configurar();
            await EscolherMotorista("1234");
            await EscolherVeiculo("1001");
            await Executar(Vm<OperacaoViewModel>().ItemClickCommand, Vm<OperacaoViewModel>().Items[0]);
            var avisos = new List<string>();
            MessagingCenter.Subscribe<IChangeMotorista>(this, "update_motorista_message", _ => avisos.Add("motorista"));
            MessagingCenter.Subscribe<IChangeVeiculo>(this, "update_veiculo_message", _ => avisos.Add("veiculo"));

            await Fazer(() => Resolve<IConfiguracaoSharedService>().OpenChangeMotorista());
            Assert.IsType<MotoristaPage>(Tela);
            await Tocar("validar");
            Assert.Equal(ConfiguracaoResource.MatriculaNotFound, UltimoAlerta);
            await Executar(Vm<MotoristaViewModel>().LerQrCodeCommand);
            await LerQrCode("5678");
            Assert.Empty(Tela.Navigation.ModalStack);
            Assert.Equal(("5678", "1234"), (Sessao.Motorista.Matricula, Sessao.MotoristaAnterior.Matricula));
            Assert.Equal("1234", (string)Postado("fimSessao").Single()["MatriculaMotorista"]);
            Assert.Equal("5678", (string)Postado("sessao").Last()["MatriculaMotorista"]);

            await Fazer(() => Resolve<IConfiguracaoSharedService>().OpenChangeVeiculo());
            await EscolherVeiculo("1003");
            Assert.Empty(Tela.Navigation.ModalStack);
            Assert.Equal(("1003", "1001"), (Sessao.Veiculo.Identificador, Sessao.VeiculoAnterior.Identificador));
            Assert.Equal(new[] { "motorista", "veiculo" }, avisos);
            Assert.Equal(SessionState.Operacao, Resolve<ISessionService>().SessionState);
            MessagingCenter.Unsubscribe<IChangeMotorista>(this, "update_motorista_message");
            MessagingCenter.Unsubscribe<IChangeVeiculo>(this, "update_veiculo_message");
        }

        [Fact]
        public async Task ComAvlOSetupSegueComoFullEOLoginDoMotoristaVaiParaOAvl()
        {
            await Iniciar();
            var avl = new AvlUnit(Resolve<ICommunicationService>(), new AvlUnit.Settings { Servidor = TestHost.ServerUrl });
            var entrega = Resolve<ICommunicationService>().Register();
            avl.SendStatus();
            // What the Bus app's main screen does on the AVL's first packet (004 MainViewModel.CheckAvlConnection).
            var info = Resolve<IAvlInfoService>();
            Sessao.SetAppType("Full");
            Sessao.SetIpPorta(info.IpPorta);
            Sessao.SetSerialAVL(info.SerialAVL);
            await AbrirSetup();

            Assert.IsType<MotoristaPage>(Tela);
            Assert.Equal(Cnpj, Sessao.CnpjEmpresa);
            Assert.Equal("Full", (string)Postado("dispositivo").Single()["AppType"]);
            await Fazer(avl.SendStatus);
            await EscolherMotorista("1234");
            Assert.IsType<OperacaoPage>(Tela);
            await Executar(Vm<OperacaoViewModel>().ItemClickCommand, Vm<OperacaoViewModel>().Items[0]);

            Assert.Equal(("AVL00001", "XYZ9K87"), ((string)Postado("sessao").Single()["AvlId"], Sessao.Veiculo.Placa));
            Assert.Contains("31-32-33-34", BitConverter.ToString(Resolve<ICommunicationService>().Deliver(entrega.Token).Data));
            entrega.Cancel();
        }
    }
}
