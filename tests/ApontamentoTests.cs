/*
 * End-to-end xUnit tests of the macro recording module. Each test signs in on an operation, stores
 * the macro trees from the test server in the local Realm file, then drives the module's view
 * models on the UI thread. Each test checks the screen, the packets stored on the device and the
 * requests posted to the server. The helpers open the module from the Home menu, answer the
 * current field by picking or typing a value, and flatten the stored packets so a whole macro is
 * compared in one assertion. IniciarAsync has to run before the module is opened, because the
 * trees must already be stored.
 */
using Dalnolia.Mobile.Apontamento;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin.Host;
using Realms;
using Xunit;
using static Dalnolia.Mobile.Tests.TestHost;

namespace Dalnolia.Mobile.Tests
{
    using FormsHost = Dalnolia.Mobile.Headless.FormsHost;

    public class ApontamentoTests
    {
        /// <summary>A session on the operation, its macro trees downloaded.</summary>
        private static async Task IniciarAsync(string operacao)
        {
            // Signs in first, because the tree download runs inside that session.
            await SignInAsync(operacao);
            await Resolve<IDownloadApontamentoSharedService>().LoadArvoreFromServerAsync();
        }

        /// <summary>
        /// Opens a new instance on the module's database file on each call, so a read sees what the
        /// module has written up to now; callers dispose it.
        /// </summary>
        private static Realm Banco() => Realm.GetInstance(new RealmConfiguration("apontamento.db"));

        /// <summary>Opens the module from the menu, as Home does.</summary>
        private static async Task<T> AbrirModuloAsync<T>()
        {
            // The module picks its own first page, so T must match it: ApontamentoViewModel while
            // a macro is open, MacroConcluidaViewModel once it has finished.
            await Ui(() => Resolve<Bus.IHomeService>().NavigateToAsync(MenuItemType.Apontamento));
            return Vm<T>();
        }

        /// <summary>Picks the value from the list, or types it, and confirms.</summary>
        private static Task ApontarAsync(ApontamentoViewModel vm, string valor) => Ui(() =>
        {
            // A field with a list of valid values takes the list item itself. Single fails the
            // test if the filter hides the value or if two items share it.
            if (vm.IsValorValido)
            {
                vm.ItemClickCommand.Execute(vm.Items.Single(i => i.Descricao == valor));
                return;
            }
            // A free field is typed and then confirmed through the current item's tree element.
            vm.ValorCampo = valor;
            vm.ItemClickCommand.Execute(vm.Item.ElementoArvore);
        });

        /// <summary>
        /// Turns each stored packet into a pair of its function and its fields, such as ("01",
        /// "0101=200 0102=004512 0103=4521"). Realm results are copied with ToList first, so the
        /// projection runs in memory.
        /// </summary>
        private static List<(string Funcao, string Campos)> Pacotes(Realm banco) => banco.All<Dalnolia.Mobile.Apontamento.Apontamento>().ToList()
            .Select(a => (a.IdFuncao, string.Join(" ", a.CamposApontamento.ToList().Select(c => $"{c.IdCampo}={c.ValorCampo}")))).ToList();

        [Fact]
        public async Task DownloadStoresTreesElementsVisibilitiesAndRulesOnceEvenWhenRepeated()
        {
            await IniciarAsync("1");
            // A second download of the same trees; the counts below must not grow.
            await Resolve<IDownloadApontamentoSharedService>().LoadArvoreFromServerAsync();

            using var banco = Banco();
            // Both operations' trees are stored, although the session is on operation 1.
            Assert.Equal(new[] { 1, 2 }, banco.All<ArvoreMacro>().ToList().Select(a => a.CodigoOperacao).OrderBy(o => o));
            var arvore = banco.Find<ArvoreMacro>("arvore-1");
            Assert.Equal(16, arvore.ElementosArvore.Count());
            Assert.Equal(new[] { 14 }, banco.Find<ElementoArvore>("1-0103").Flags);
            Assert.Equal(new[] { "01", "020102" }, arvore.Visibilidades.ToList().Select(v => v.PosicaoVisibilidade));
            var regras = banco.Find<Visibilidade>("1-v01").RegrasVisibilidade.ToList();
            Assert.Equal(10, regras.Count);
            Assert.Equal("ValorValido", regras.Single(r => r.PosicaoVisivel == "010102").TipoElementoRegra);
            // 19 rules across every visibility, so the repeated download added no rule.
            Assert.Equal(19, banco.All<RegraVisibilidade>().Count());
        }

        [Fact]
        public async Task RecordingWalksTheTreeStoresOnePacketPerFunctionAndFinishesTheMacro()
        {
            await IniciarAsync("1");
            // Only the alerts raised from here on are read later.
            var alertas = FormsHost.Alerts.Count;
            var vm = await AbrirModuloAsync<ApontamentoViewModel>();

            Assert.IsType<ApontamentoPage>(Screen);
            Assert.Equal("Linha", vm.Title);
            Assert.True(vm.IsValorValido && vm.ShowSearch == true);
            // A filter that matches nothing empties the list.
            await Ui(() => vm.TextFilter = "xyz");
            Assert.Empty(vm.Items);
            // The filter ignores case: "RODO" still keeps the "Rodoviária" line, which
            // ApontarAsync then finds.
            await Ui(() => vm.TextFilter = "RODO");
            await ApontarAsync(vm, "Linha 200 - Rodoviária");

            Assert.Equal("Catraca inicial", vm.Title);
            Assert.Equal("Em viagem", vm.DescricaoAtividade);
            Assert.False(vm.IsValorValido);
            Assert.Equal(6, vm.MaxLengthCampo);
            // The QR code reader opens as a page of its own; the scanned text fills the field.
            await Run(vm.LerQrCodeCommand);
            Assert.IsType<Configuracao.LerQrCodePage>(Screen);
            await Scan("004512");
            Assert.Equal("004512", vm.ValorCampo);
            await ApontarAsync(vm, vm.ValorCampo);

            Assert.Equal("Ordem de serviço", vm.Title);
            Assert.True(vm.MaxLengthCampo > 0);
            await ApontarAsync(vm, "4521");
            // The value the server finds is shown in one alert, whose title and message together
            // give this text.
            Assert.Equal("Valor Encontrado: OS 4521 - Viação Dalnolia - Linha 200",
                string.Concat(FormsHost.Alerts.Skip(alertas).Select(a => a.Title + a.Message)));

            Assert.Equal("Ocorrência", vm.Title);
            Assert.False(vm.ShowSearch);
            await ApontarAsync(vm, "Sem ocorrência");

            using (var banco = Banco())
            {
                // One packet per function. The listed line is stored by its code (200), not by its
                // description, and "Sem ocorrência" is stored as 0.
                Assert.Equal(new[] { ("01", "0101=200 0102=004512 0103=4521"), ("02", "0201=0") }, Pacotes(banco));
                // Once the macro ends, no packet is left pending.
                Assert.DoesNotContain(banco.All<Dalnolia.Mobile.Apontamento.Apontamento>().ToList(), a => a.StatusApontamento == Constants.APONTAMENTO_PENDENTE);
                // The listed answer also keeps the id of the valid value that was picked.
                Assert.Equal("010102", banco.All<CampoApontamento>().ToList().Single(c => c.IdCampo == "0101").IdValorValido);
            }

            // Opening the module after the macro's end shows the finished screen instead of a new
            // macro.
            var concluida = await AbrirModuloAsync<MacroConcluidaViewModel>();
            Assert.IsType<MacroConcluidaPage>(Screen);
            Assert.False(concluida.MacroCorrompida);
        }

        [Fact]
        public async Task NovaAtividadeOnTheFinishedScreenStartsANewMacro()
        {
            await IniciarAsync("2");
            var vm = await AbrirModuloAsync<ApontamentoViewModel>();
            foreach (var valor in new[] { "Contrato Escolar", "32", "Viagem concluída" })
                await ApontarAsync(vm, valor);
            var concluida = await AbrirModuloAsync<MacroConcluidaViewModel>();

            await Run(concluida.NovaMacroCommand);
            // The new macro replaces the screen without going through the menu, so its view model
            // is read from the page.
            vm = (ApontamentoViewModel)Screen.BindingContext;
            Assert.Equal("Contrato", vm.Title);
            // Leaving and opening the module again before answering resumes the new macro at the same field.
            vm = await AbrirModuloAsync<ApontamentoViewModel>();
            Assert.Equal("Contrato", vm.Title);
            await ApontarAsync(vm, "Contrato Turismo");

            Assert.Equal("Passageiros", vm.Title);
            using var banco = Banco();
            // The new macro's first packet stores "Contrato Turismo" as 2.
            Assert.Equal(("01", "0101=2"), Pacotes(banco).Last());
        }

        [Fact]
        public async Task SendingPostsTheClosedPacketsMarksThemSentAndKeepsThemWhenTheServerIsUnreachable()
        {
            await IniciarAsync("2");
            // Offline, the send the macro's end asks for does not run.
            DeviceSettings.Current.Connected = false;
            var vm = await AbrirModuloAsync<ApontamentoViewModel>();
            foreach (var valor in new[] { "Contrato Escolar", "32", "Viagem concluída" })
                await ApontarAsync(vm, valor);
            DeviceSettings.Current.Connected = true;
            // An address where nothing answers, so this sync posts nothing and the packets stay
            // closed but unsent.
            Session.SetIpPorta("127.0.0.1:1");
            await Ui(() => Resolve<IApontamentoSyncService>().ExecuteAsync());
            Assert.Empty(Posted("apontamento"));

            Session.SetIpPorta(ServerUrl);
            // Runs twice: the Single below shows that a packet marked sent is not posted again.
            for (var i = 0; i < 2; i++)
                await Ui(() => Resolve<IApontamentoSyncService>().ExecuteAsync());

            var enviado = Assert.Single(Posted("apontamento"));
            Assert.Equal("01", (string)enviado["IdFuncao"]);
            Assert.Equal(1, (int)enviado["IdPacote"]);
            // The three answers as stored: the listed contract as 1, the typed 32, and the closing
            // situation as 1.
            Assert.Equal(new[] { "1", "32", "1" }, enviado["ListaCampos"].AsArray().Select(c => (string)c["ValorCampo"]));
            using var banco = Banco();
            Assert.Equal(Constants.APONTAMENTO_ENVIADO, banco.Find<Dalnolia.Mobile.Apontamento.Apontamento>((string)enviado["Id"]).StatusApontamento);
        }

        [Fact]
        public async Task AFieldFlaggedForADriverChangeStoresTheRegistrationConfirmedOnTheChangeScreen()
        {
            await IniciarAsync("2");
            using (var banco = Banco())
                banco.Write(() => banco.Find<ElementoArvore>("2-0102").Flags.Add(Constants.MACRO_TROCA_MOTORISTA));
            var vm = await AbrirModuloAsync<ApontamentoViewModel>();
            await ApontarAsync(vm, "Contrato Escolar");

            // Another driver's registration opens the change screen with it; confirming there stores it.
            await ApontarAsync(vm, "5678");
            // The change screen's confirm is what changes the session's driver and returns to the
            // macro.
            await Run(Vm<Configuracao.MotoristaViewModel>().ConfirmClickCommand);
            Assert.Equal("5678", Session.Motorista.Matricula);
            Assert.Equal("Situação", vm.Title);
            await ApontarAsync(vm, "Viagem concluída");
            using var dados = Banco();
            // The registration typed in the flagged field is stored as the answer.
            Assert.Equal(("01", "0101=1 0102=5678 0103=1"), Pacotes(dados).Last());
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
            // One query per attempt, three in all, each naming the field being answered.
            var consultas = Posted("consulta");
            Assert.Equal(3, consultas.Count);
            Assert.All(consultas, c => Assert.Equal("0103", (string)c["IdCampo"]));
            // Each query carries the macro's fields up to and including the one queried.
            Assert.Equal(new[] { "0101", "0102", "0103" }, consultas[0]["ListaCampos"].AsArray().Select(c => (string)c["IdCampo"]));
            var recusas = FormsHost.Alerts.Skip(alertas).ToList();
            Assert.Equal(3, recusas.Count);
            Assert.All(recusas, a => Assert.Equal("Pesquisa sem resultado", a.Title));
            // After the third refusal the macro moves on to the next field.
            Assert.Equal("Ocorrência", vm.Title);
        }
    }
}
