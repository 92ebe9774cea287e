using System.Windows.Input;
using Dalnolia.Mobile.Apontamento;
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Platform.Host;
using Dalnolia.Mobile.Plugin;
using Dalnolia.Mobile.Services;
using Dalnolia.Mobile.Shared;
using Realms;
using Xamarin.Forms;
using Xunit;

namespace Dalnolia.Mobile.Tests
{
    using FormsHost = Dalnolia.Mobile.Headless.FormsHost;

    public class ApontamentoTests
    {
        // Test doubles for the 004 (Bus app) services the module resolves; 004 is not in the build yet.
        private class Analytics : IAnalyticsService
        {
            public List<string> Erros { get; } = new List<string>();
            public void RegisterError(Exception ex, IDictionary<string, string> parameters = null) => Erros.Add(ex.Message);
            public void RegisterEvent(string eventName, IDictionary<string, string> parameters = null) { }
        }

        private class Configuracao : IConfiguracaoSharedService
        {
            public int MacrosFinalizadas { get; private set; }
            public Task OpenChangeMotorista(string matricula = null) => Task.CompletedTask;
            public Task OpenChangeVeiculo() => Task.CompletedTask;
            public Task OpenAdicionarLinha() => Task.CompletedTask;
            public Task OpenQrcodeReader() => Task.CompletedTask;
            public bool PossuiChat() => false;
            public bool PossuiNavegador() => false;
            public void RegisterAVLUser(string matricula) { }
            public bool VincularDeviceAvl(int operacaoId) => false;
            public Task EfetuarVinculoDeviceAvl(int operacaoId) => Task.CompletedTask;
            public Task MacroFinalizada() { MacrosFinalizadas++; return Task.CompletedTask; }
        }

        private class Leitor : ILerQrCodeComplete
        {
            public string Value { get; set; }
        }

        // What the App and the Android head register for this module.
        private class TestApp : DalnoliaSetupApplication
        {
            public TestApp() : base(TestHost.Platform)
            {
                Resources.MergedDictionaries.Add(new CommonStylePhone());
            }

            protected override void RegisterTypes()
            {
                IoCContainer.Instance.RegisterSingleton<IOpAssistUserSessionService, OpAssistUserSessionService>();
                IoCContainer.Instance.RegisterSingleton<IAnalyticsService, Analytics>();
                IoCContainer.Instance.RegisterSingleton<IConfiguracaoSharedService, Configuracao>();
                AvlPluginSetup.Init();
                ModuloApontamento.Init();
                RequestSyncService.Map(RequestSyncType.SendApontamentosRequest, () => IoCContainer.Instance.Resolve<IApontamentoSyncService>());
            }
        }

        private static IOpAssistUserSessionService Sessao => IoCContainer.Instance.Resolve<IOpAssistUserSessionService>();

        private static async Task IniciarAsync(string operacao)
        {
            await TestHost.StartAsync();
            await FormsHost.InvokeAsync(() => Application.Current = new TestApp());
            Sessao.SetIpPorta(TestHost.ServerUrl);
            Sessao.SetOperacao(operacao, "11222333000181");
            Sessao.SetDeviceId("358240051111110");
            await IoCContainer.Instance.Resolve<IDownloadApontamentoSharedService>().LoadArvoreFromServerAsync();
        }

        private static Realm Banco() => Realm.GetInstance(new RealmConfiguration("apontamento.db"));

        private static async Task<T> AbrirModuloAsync<T>()
        {
            await FormsHost.InvokeAsync(() => IoCContainer.Instance.Resolve<INavigationService>().NavigateAndClearBackStackAsync<MainViewModel>());
            await FormsHost.IdleAsync();
            return (T)FormsHost.CurrentPage.BindingContext;
        }

        /// <summary>Does on the UI thread what the driver does on the page, and waits until the screen settles.</summary>
        private static async Task NaTelaAsync(Action acao)
        {
            await FormsHost.InvokeAsync(acao);
            await FormsHost.IdleAsync();
        }

        private static Task ExecutarAsync(ICommand comando) => NaTelaAsync(() => comando.Execute(null));

        /// <summary>Picks the value from the list, or types it, and confirms.</summary>
        private static Task ApontarAsync(ApontamentoViewModel vm, string valor) => NaTelaAsync(() =>
        {
            if (vm.IsValorValido)
            {
                vm.ItemClickCommand.Execute(vm.Items.Single(i => i.Descricao == valor));
                return;
            }
            vm.ValorCampo = valor;
            vm.ItemClickCommand.Execute(vm.Item.ElementoArvore);
        });

        private static List<(string Funcao, string Campos)> Pacotes(Realm banco) => banco.All<Dalnolia.Mobile.Apontamento.Apontamento>().ToList()
            .Select(a => (a.IdFuncao, string.Join(" ", a.CamposApontamento.ToList().Select(c => $"{c.IdCampo}={c.ValorCampo}")))).ToList();

        [Fact]
        public async Task DownloadStoresTreesElementsVisibilitiesAndRulesOnceEvenWhenRepeated()
        {
            await IniciarAsync("1");
            await IoCContainer.Instance.Resolve<IDownloadApontamentoSharedService>().LoadArvoreFromServerAsync();

            using var banco = Banco();
            Assert.Equal(new[] { 1, 2 }, banco.All<ArvoreMacro>().ToList().Select(a => a.CodigoOperacao).OrderBy(o => o));
            var arvore = banco.Find<ArvoreMacro>("arvore-1");
            Assert.Equal(16, arvore.ElementosArvore.Count());
            Assert.Equal(new[] { 14 }, banco.Find<ElementoArvore>("1-0103").Flags);
            Assert.Equal(new[] { "01", "020102" }, arvore.Visibilidades.ToList().Select(v => v.PosicaoVisibilidade));
            var regras = banco.Find<Visibilidade>("1-v01").RegrasVisibilidade.ToList();
            Assert.Equal(10, regras.Count);
            Assert.Equal("ValorValido", regras.Single(r => r.PosicaoVisivel == "010102").TipoElementoRegra);
            Assert.Equal(19, banco.All<RegraVisibilidade>().Count());
        }

        [Fact]
        public async Task RecordingWalksTheTreeStoresOnePacketPerFunctionAndFinishesTheMacro()
        {
            await IniciarAsync("1");
            var alertas = FormsHost.Alerts.Count;
            var vm = await AbrirModuloAsync<ApontamentoViewModel>();

            Assert.IsType<ApontamentoPage>(FormsHost.CurrentPage);
            Assert.Equal("Linha", vm.Title);
            Assert.True(vm.IsValorValido && vm.ShowSearch == true);
            await NaTelaAsync(() => vm.TextFilter = "xyz");
            Assert.Empty(vm.Items);
            await NaTelaAsync(() => vm.TextFilter = "RODO");
            await ApontarAsync(vm, "Linha 200 - Rodoviária");

            Assert.Equal("Catraca inicial", vm.Title);
            Assert.Equal("Em viagem", vm.DescricaoAtividade);
            Assert.False(vm.IsValorValido);
            Assert.Equal(6, vm.MaxLengthCampo);
            await ExecutarAsync(vm.LerQrCodeCommand);
            await NaTelaAsync(() => MessagingCenter.Send<ILerQrCodeComplete>(new Leitor { Value = "004512" }, "ILerQrCodeComplete"));
            Assert.Equal("004512", vm.ValorCampo);
            await ApontarAsync(vm, vm.ValorCampo);

            Assert.Equal("Ordem de serviço", vm.Title);
            Assert.True(vm.MaxLengthCampo > 0);
            await ApontarAsync(vm, "4521");
            Assert.Equal("Valor Encontrado: OS 4521 - Viação Dalnolia - Linha 200",
                string.Concat(FormsHost.Alerts.Skip(alertas).Select(a => a.Title + a.Message)));

            Assert.Equal("Ocorrência", vm.Title);
            Assert.False(vm.ShowSearch);
            await ApontarAsync(vm, "Sem ocorrência");

            Assert.Equal(1, ((Configuracao)IoCContainer.Instance.Resolve<IConfiguracaoSharedService>()).MacrosFinalizadas);
            using (var banco = Banco())
            {
                Assert.Equal(new[] { ("01", "0101=200 0102=004512 0103=4521"), ("02", "0201=0") }, Pacotes(banco));
                Assert.DoesNotContain(banco.All<Dalnolia.Mobile.Apontamento.Apontamento>().ToList(), a => a.StatusApontamento == Constants.APONTAMENTO_PENDENTE);
                Assert.Equal("010102", banco.All<CampoApontamento>().ToList().Single(c => c.IdCampo == "0101").IdValorValido);
            }

            var concluida = await AbrirModuloAsync<MacroConcluidaViewModel>();
            Assert.IsType<MacroConcluidaPage>(FormsHost.CurrentPage);
            Assert.False(concluida.MacroCorrompida);
            Assert.Empty(FormsHost.Errors);
        }

        [Fact]
        public async Task NovaAtividadeOnTheFinishedScreenStartsANewMacro()
        {
            await IniciarAsync("2");
            var vm = await AbrirModuloAsync<ApontamentoViewModel>();
            foreach (var valor in new[] { "Contrato Escolar", "32", "Viagem concluída" })
                await ApontarAsync(vm, valor);
            var concluida = await AbrirModuloAsync<MacroConcluidaViewModel>();

            await ExecutarAsync(concluida.NovaMacroCommand);
            vm = (ApontamentoViewModel)FormsHost.CurrentPage.BindingContext;
            Assert.Equal("Contrato", vm.Title);
            // Leaving and opening the module again before answering resumes the new macro at the same field.
            vm = await AbrirModuloAsync<ApontamentoViewModel>();
            Assert.Equal("Contrato", vm.Title);
            await ApontarAsync(vm, "Contrato Turismo");

            Assert.Equal("Passageiros", vm.Title);
            using var banco = Banco();
            Assert.Equal(("01", "0101=2"), Pacotes(banco).Last());
            Assert.Empty(FormsHost.Errors);
        }

        [Fact]
        public async Task SendingPostsTheClosedPacketsMarksThemSentAndKeepsThemWhenTheServerIsUnreachable()
        {
            await IniciarAsync("2");
            Sessao.SetIpPorta("127.0.0.1:1");
            var vm = await AbrirModuloAsync<ApontamentoViewModel>();
            foreach (var valor in new[] { "Contrato Escolar", "32", "Viagem concluída" })
                await ApontarAsync(vm, valor);
            var analytics = (Analytics)IoCContainer.Instance.Resolve<IAnalyticsService>();
            Assert.True(SpinWait.SpinUntil(() => analytics.Erros.Count > 0, 5000));
            await FormsHost.IdleAsync();
            Assert.Empty(TestHost.Server.PostedOf("apontamento"));

            Sessao.SetIpPorta(TestHost.ServerUrl);
            for (var i = 0; i < 2; i++)
            {
                await FormsHost.InvokeAsync(() => IoCContainer.Instance.Resolve<IApontamentoSyncService>().ExecuteAsync());
                await FormsHost.IdleAsync();
            }

            var enviado = Assert.Single(TestHost.Server.PostedOf("apontamento"));
            Assert.Equal("01", (string)enviado["IdFuncao"]);
            Assert.Equal(1, (int)enviado["IdPacote"]);
            Assert.Equal(new[] { "1", "32", "1" }, enviado["ListaCampos"].AsArray().Select(c => (string)c["ValorCampo"]));
            using var banco = Banco();
            Assert.Equal(Constants.APONTAMENTO_ENVIADO, banco.Find<Dalnolia.Mobile.Apontamento.Apontamento>((string)enviado["Id"]).StatusApontamento);
        }

        [Fact]
        public async Task AFieldFlaggedForAServerQueryTellsTheDriverWhenTheServerKnowsNoSuchValue()
        {
            await IniciarAsync("1");
            var alertas = FormsHost.Alerts.Count;
            var vm = await AbrirModuloAsync<ApontamentoViewModel>();
            await ApontarAsync(vm, "Linha 100 - Centro");
            await ApontarAsync(vm, "000100");

            // An empty value: the server does not know it; the driver retries (the default answer) until
            // the third refusal, after which the value goes on as typed.
            await ApontarAsync(vm, "");
            var consultas = TestHost.Server.PostedOf("consulta");
            Assert.Equal(3, consultas.Count);
            Assert.All(consultas, c => Assert.Equal("0103", (string)c["IdCampo"]));
            Assert.Equal(new[] { "0101", "0102", "0103" }, consultas[0]["ListaCampos"].AsArray().Select(c => (string)c["IdCampo"]));
            var recusas = FormsHost.Alerts.Skip(alertas).ToList();
            Assert.Equal(3, recusas.Count);
            Assert.All(recusas, a => Assert.Equal("Pesquisa sem resultado", a.Title));
            Assert.Equal("Ocorrência", vm.Title);
        }
    }
}
