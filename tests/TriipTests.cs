/*
 * End-to-end tests of the trip module: line download, regular and charter trips, tickets, and the
 * regulator's logs and their sync. Pages are driven the way a user drives them. Buttons are
 * pressed through their controllers, so a disabled one does nothing, and each screen is identified
 * by casting the page's binding context. Stored records are read straight from the Realm store
 * behind HoraExtraService. Each test signs in and maps the platform's log sync to a no-op, so that
 * logs stay on the device until a test reads them or runs a sync itself. After an app restart that
 * mapping is set again. The speed-sample helper reaches LogAnttService's private timer, so that
 * its per-minute sample fires at once.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;
using Dalnolia.Mobile.Plugin.Host;
using Dalnolia.Mobile.Platform.Host;
using Dalnolia.Mobile.Services;
using Dalnolia.Mobile.Triip;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Windows.Input;
using Realms;
using Xamarin.Forms;
using Xunit;
using static Dalnolia.Mobile.Tests.TestHost;

namespace Dalnolia.Mobile.Tests
{
    using FormsHost = Dalnolia.Mobile.Headless.FormsHost;

    public class TriipTests
    {
        /// <summary>
        ///     Leaves out the platform's own log sync (RequestSyncType.Logs): these tests read the logs on the device, which it
        ///     would send away at any moment; the sync is run by hand in its own test.
        /// </summary>
        private class SemSync : ISyncService
        {
            /// <summary>
            /// Completes at once without doing anything, so the log sync mapped to it sends
            /// nothing.
            /// </summary>
            public Task ExecuteAsync() => Task.CompletedTask;
        }

        /// <summary>A signed-in session (server, configuration and lines, operation 1, driver 1234, vehicle 1001) on the App.</summary>
        private static async Task IniciarAsync(bool configuracao = true)
        {
            await SignInAsync(configuracao: configuracao);
            // Mapped after sign-in; the factory hands out a new no-op each time the sync is asked
            // for.
            RequestSyncService.Map(RequestSyncType.Logs, () => new SemSync());
        }

        /// <summary>Opens the module from the menu, as Home does.</summary>
        private static Task Abrir(MenuItemType modulo) => Ui(() => Resolve<Bus.IHomeService>().NavigateToAsync(modulo));

        /// <summary>
        /// Casting this to a view-model type is also the check of which screen is up, because a
        /// wrong screen fails the cast.
        /// </summary>
        private static object Vm => Screen.BindingContext;

        /// <summary>Presses the button of the page on screen bound to the command, as the user does (a disabled one does nothing).</summary>
        private static Task Tocar(ICommand comando, object parametro = null) => Ui(() =>
            ((IButtonController)Descendants(Screen).OfType<Button>().First(b => b.Command == comando && (parametro == null || Equals(b.CommandParameter, parametro)))).SendClicked());

        /// <summary>
        /// Opens the store on each call and copies the results to a list, so each read reflects
        /// every write made so far.
        /// </summary>
        private static List<T> Todos<T>() where T : RealmObject
        {
            using var realm = new HoraExtraService().GetRealmInstance();
            return realm.All<T>().ToList();
        }

        [Fact]
        public async Task DownloadStoresTheOperationsTimetableWithASignInToken()
        {
            // Signs in without the configuration step, so the download calls below are what fill
            // the line tables that are checked.
            await IniciarAsync(configuracao: false);
            var download = Resolve<IDownloadMonitriipSharedService>();

            // Operation 99 has no lines on the server: only operation 1's are kept.
            await download.LoadLinhasAsync(new[] { new KeyValueParameter<int, string>(1, "11222333000181"), new KeyValueParameter<int, string>(99, "11222333000181") });

            var linhas = Todos<Linha>();
            Assert.Equal(new[] { "101", "202", "303" }, linhas.Select(l => l.CodigoInterno).OrderBy(c => c));
            // Every stored line carries the CNPJ and operation id it was asked for.
            Assert.All(linhas, l => Assert.Equal(("11222333000181", 1), (l.Cnpj, l.IdOperacao)));
            var s101 = Todos<Servico>().Single(s => s.Codigo == "S101");
            Assert.Equal(("123456", "Convencional"), (s101.Linha.CodigoAntt, s101.TiposServico.Single().Descricao));
            // Sentido 1 is the outbound schedule: it covers 12 months and 7 departures, and the
            // first departure has two times.
            var ida = s101.Programacoes.ToList().Single(p => p.Sentido == 1);
            Assert.Equal(12, ida.Meses.Count);
            Assert.Equal(7, ida.Saidas.Count());
            Assert.Equal(new[] { "07:30", "18:00" }, ida.Saidas.ToList().First().Horarios);
            // A finished download records when the lines were last updated.
            Assert.NotNull(Resolve<ISessionService>().DataAtualizacaoLinha);

            // The refresh asks again for the stored operations, with a token still valid (no new sign-in).
            var tokens = Posted("token").Count;
            await download.LoadAtualizacaoLinhasAsync();
            // The refresh replaces the stored data instead of adding to it: still 3 lines and 5
            // schedules.
            Assert.Equal(3, Todos<Linha>().Count);
            Assert.Equal(5, Todos<Programacao>().Count);
            Assert.Equal(tokens, Posted("token").Count);
        }

        [Fact]
        public async Task RegularTripFromLineChoiceToTheEndOfBothLines()
        {
            await IniciarAsync();
            await Abrir(MenuItemType.Taxi);
            Assert.IsType<LinhaPage>(Screen);

            // Two lines with no common time are refused; two that share times go on.
            await Choose<LinhaWrapper>(l => l.Identificador is "101" or "303");
            // The refusal comes as an alert, and the line screen stays.
            Assert.Equal(Resource.LinhasSemDadosCompativeis, LastAlert.Message);
            Assert.IsType<LinhaPage>(Screen);
            // Without confirming, this changes only the selection of 303, so the next pick
            // confirms 101 with 202.
            await Choose<LinhaWrapper>(l => l.Identificador == "303", confirm: false);
            await Choose<LinhaWrapper>(l => l.Identificador == "202");

            Assert.IsType<DestinoPage>(Screen);
            Assert.Equal(new[] { "Cidade A", "Cidade B" }, ((DestinoViewModel)Vm).Items.Select(d => d.Descricao).OrderBy(d => d));
            await Choose<DestinoWrapper>(d => d.Descricao == "Cidade B");
            await Choose<TipoViagemWrapper>(t => t.TipoViagem == TipoViagem.Regular);
            // Of the chosen lines' times, only 07:30 is shared.
            Assert.Equal(new[] { "07:30" }, ((HorarioProgramadoViewModel)Vm).Items.Select(h => h.Horario));
            await Choose<HorarioProgramadoWrapper>(h => h.Horario == "07:30");

            var resumo = (ResumoBusViewModel)Vm;
            Assert.Equal(("07:30", "JOÃO DA SILVA"), (resumo.Item.HorarioViagem, resumo.Item.Motorista));
            await Tocar(resumo.ConfirmClickCommand);
            await Tocar(((InicioViagemViewModel)Vm).ComecarClickCommand);
            // A single running item for the trip just started.
            Assert.Single(((EmViagemViewModel)Vm).Items);

            await Tocar(((EmViagemViewModel)Vm).PausarClickCommand);
            await Choose<MotivoParadaWrapper>(m => m.Id == CodigoMotivoParada.SolicitacaoPassageiro);
            var pausada = (ViagemPausadaViewModel)Vm;
            Assert.Single(pausada.Item.Linhas);

            // A second line joins the running trip (only one may be picked now), at an extra time.
            await Tocar(pausada.AdicionarLinhaClickCommand);
            // When a line is added to a running trip, the list allows a single selection.
            Assert.Equal(1, Screen.FindByName<ListViewConfirm>("ListLinhas").MaxSelectCount);
            await Choose<LinhaWrapper>(l => l.Identificador == "303");
            await Choose<DestinoWrapper>(d => d.Descricao == "Cidade D");
            await Choose<TipoViagemWrapper>(t => t.TipoViagem == TipoViagem.Extra);

            // The extra line's number must have two digits before confirm is enabled.
            var extra = (HorarioExtraViewModel)Vm;
            await Enter("codigo", "1");
            await Enter("horario", "10:45");
            await Tocar(extra.ConfirmClickCommand);
            // With a one-digit number, confirm stays disabled and the screen stays.
            Assert.IsType<HorarioExtraPage>(Screen);
            await Enter("codigo", "01");
            await Tocar(extra.ConfirmClickCommand);
            resumo = (ResumoBusViewModel)Vm;
            // The extra line's summary shows the typed time and its own route and destination.
            Assert.Equal(("10:45", "Cidade C - Cidade D", "Cidade D"), (resumo.Item.HorarioViagem, resumo.Item.Linha, resumo.Item.Destino));
            await Tocar(resumo.ConfirmClickCommand);
            await Tocar(((InicioViagemViewModel)Vm).ComecarClickCommand);
            Assert.Equal(2, ((EmViagemViewModel)Vm).Items.Count);

            await Tocar(((EmViagemViewModel)Vm).PausarClickCommand);
            await Choose<MotivoParadaWrapper>(m => m.Id == CodigoMotivoParada.SolicitacaoMotorista);
            pausada = (ViagemPausadaViewModel)Vm;
            Assert.Equal(2, pausada.Item.Linhas.Count);

            // Continue (a restart reopens the running trip), then end one line and, at last, the trip.
            await Tocar(pausada.ContinuarClickCommand);
            // After a restart, the app reopens on the running trip. The log sync mapping is set
            // again, as at sign-in.
            await StartAppAsync(restart: true);
            RequestSyncService.Map(RequestSyncType.Logs, () => new SemSync());
            Assert.IsType<EmViagemPage>(Screen);
            await Tocar(((EmViagemViewModel)Vm).PausarClickCommand);
            await Choose<MotivoParadaWrapper>(m => m.Id == CodigoMotivoParada.SolicitacaoMotorista);
            pausada = (ViagemPausadaViewModel)Vm;
            // Ending one line rebuilds the paused screen, so its view model is read again.
            await Ui(() => pausada.TerminarClickCommand.Execute(pausada.Item.Linhas[0]));
            pausada = (ViagemPausadaViewModel)Vm;
            Assert.Single(pausada.Item.Linhas);
            await Ui(() => pausada.TerminarClickCommand.Execute(pausada.Item.Linhas[0]));
            // Ending the last line ends the trip and returns to Home.
            Assert.IsType<Bus.HomePage>(Screen);

            var sessao = Resolve<ISessionService>();
            Assert.Equal((SessionState.Linha, false), (sessao.SessionState, sessao.IsViagemEmAndamento));
            var registros = Todos<LogInicioFimViagemRegular>().Select(l => (l.IdentificacaoLinha, l.CodigoTipoViagem, l.TipoRegistroViagem)).OrderBy(r => r);
            // Each of the three lines has a start (0) and an end (1) record. The extra line is
            // typed "01" and the regular lines "00".
            Assert.Equal(new[] { ("12345601", "00", 0), ("12345601", "00", 1), ("65432102", "00", 0), ("65432102", "00", 1), ("77788801", "01", 0), ("77788801", "01", 1) }, registros);
        }
        [Fact]
        public async Task CharterTripFromAuthorizationCodeToTheEnd()
        {
            await IniciarAsync();
            // This menu entry opens the charter flow, which starts at the authorization code.
            await Abrir(MenuItemType.Bus);

            // An empty authorization code is refused (confirm stays disabled).
            var codigo = (CodigoAutorizacaoViewModel)Vm;
            await Tocar(codigo.ConfirmClickCommand);
            Assert.IsType<CodigoAutorizacaoPage>(Screen);
            await Enter("codigo", "AUT-2024-001");
            await Tocar(codigo.ConfirmClickCommand);

            Assert.Equal(new[] { "Ida", "Volta" }, ((DestinoViewModel)Vm).Items.Select(d => d.Descricao));
            await Choose<DestinoWrapper>(d => d.Descricao == "Volta");
            var resumo = (ResumoFretamentoViewModel)Vm;
            Assert.Equal(("AUT-2024-001", "Volta", "JOÃO DA SILVA"), (resumo.Item.CodigoAutorizacao, resumo.Item.Tipo, resumo.Item.Motorista));
            // A fresh charter summary has one toolbar item; after a pause it comes back in
            // Continuar mode without it.
            Assert.Single(Screen.ToolbarItems);

            await Tocar(resumo.ViagemClickCommand);
            Assert.Equal("AUT-2024-001", ((EmViagemViewModel)Vm).Items.Single().Linha);
            await Tocar(((EmViagemViewModel)Vm).PausarClickCommand);
            await Choose<MotivoParadaWrapper>(m => m.Id == CodigoMotivoParada.AcidenteVia);
            resumo = (ResumoFretamentoViewModel)Vm;
            Assert.Equal(TipoResumo.Continuar, resumo.TipoResumo);
            Assert.Empty(Screen.ToolbarItems);

            await Tocar(resumo.ViagemClickCommand);
            await Tocar(((EmViagemViewModel)Vm).PausarClickCommand);
            // Ending from the stop-reason screen ends the charter trip and returns Home.
            await Tocar(((MotivoParadaViewModel)Vm).TerminarClickCommand);
            Assert.IsType<Bus.HomePage>(Screen);

            var registros = Todos<LogInicioFimViagemFretamento>();
            // Records are ordered by event time, so the start must come before the end.
            Assert.Equal(new[] { (int)TipoRegistroViagem.Inicio, (int)TipoRegistroViagem.Fim }, registros.OrderBy(r => r.DataHoraEvento).Select(r => r.TipoRegistroViagem));
            Assert.All(registros, r => Assert.Equal(("AUT-2024-001", (int)SentidoLinha.Volta), (r.CodigoAutorizacao, r.SentidoLinha)));
            // The one stop record keeps the reason chosen at the pause.
            Assert.Equal((int)CodigoMotivoParada.AcidenteVia, Todos<LogDetectorParada>().Single().CodigoMotivoParada);
            Assert.False(Resolve<ISessionService>().IsViagemEmAndamento);
        }

        [Fact]
        public async Task MenuListsTheStepsDoneAndOpensThePickedOne()
        {
            await IniciarAsync();
            await Abrir(MenuItemType.Taxi);
            await Choose<LinhaWrapper>(l => l.Identificador == "101");
            await Choose<DestinoWrapper>(d => d.Descricao == "Cidade B");
            Assert.IsType<TipoViagemPage>(Screen);

            // The toolbar's single item opens the step menu.
            await Ui(() => Screen.ToolbarItems.Single().Command.Execute(null));
            var menu = (MenuViewModel)Vm;
            Assert.Equal(("JOÃO DA SILVA", "1234"), (menu.Nome, menu.Matricula));
            // Only the steps already passed are enabled.
            Assert.Equal(new[] { ("Linha", true), ("Destino", true), ("Tipo", true), ("Horário", false), ("Resumo", false) },
                menu.Items.Select(i => (i.Text, i.IsEnabled)));

            // A step not reached yet cannot be picked; a step done opens its screen.
            await Tocar(menu.ItemClickCommand, menu.Items.Single(i => i.Text == "Resumo"));
            // A disabled step's button does nothing, so the menu stays.
            Assert.IsType<MenuPage>(Screen);
            await Tocar(menu.ItemClickCommand, menu.Items.Single(i => i.Text == "Destino"));
            Assert.IsType<DestinoPage>(Screen);
            // Opening a step leaves just that page on the navigation stack.
            Assert.Single(Screen.Navigation.NavigationStack);
        }

        [Fact]
        public async Task PausedTripChangesDriverAndVehicleAndOpensAddLine()
        {
            await IniciarAsync();
            var sessao = Resolve<ISessionService>();
            // Builds a started regular trip straight in the session, with its start log. With the
            // Continuar summary type, the module opens on the paused screen.
            sessao.SetServicosCodigo(new[] { "S101" }, "123456");
            sessao.SetSentidoLinhaBus(1);
            sessao.SetProgramacoesEmEdicaoCodigo(new[] { "P101I" });
            sessao.SetDataHoraViagem(DateTimeOffset.Now, "00");
            await Resolve<ILogAnttService>().SaveLogInicioFimViagemRegularAsync(TipoRegistroViagem.Inicio, sessao.Veiculo,
                new ViagemEmExecucao { Programacoes = sessao.ProgramacoesEmEdicaoCodigo, TipoViagem = "00", GuidViagem = sessao.GuidViagemEmEdicao });
            sessao.IniciarViagem();
            sessao.SetTipoResumo(TipoResumo.Continuar);

            // The module reopens the paused trip where it was.
            await Abrir(MenuItemType.Taxi);
            var pausada = (ViagemPausadaViewModel)Vm;
            // Opens the driver screen from the paused trip, validates the registration, confirms,
            // and expects to be back on the paused screen.
            async Task TrocarMotorista(string matricula)
            {
                await Tocar(pausada.TrocarMotoristaClickCommand);
                Assert.IsType<Configuracao.MotoristaPage>(Screen);
                await Enter("matricula", matricula);
                await Tap("validar");
                await Tap("btnConfirm");
                Assert.IsType<ViagemPausadaPage>(Screen);
            }

            // The driver screen opens; picking the same driver again logs no change of shift.
            await TrocarMotorista("1234");
            // Confirming the driver who is already on shift writes no shift record.
            Assert.Empty(Todos<LogJornadaTrabalhoMotorista>());
            await TrocarMotorista("5678");
            Assert.Equal("MARIA SOUZA", pausada.Item.Motorista);
            // A real change writes the old driver's shift end (0) and the new driver's shift start
            // (1).
            Assert.Equal(new[] { ("12345678909", 0), ("98765432100", 1) },
                Todos<LogJornadaTrabalhoMotorista>().Select(j => (j.CPFMotorista, j.TipoRegistroEvento)).OrderBy(j => j.Item2));

            // The vehicle screen opens; a new vehicle makes the trip continue as a transfer.
            await Tocar(pausada.TrocarVeiculoClickCommand);
            Assert.IsType<Configuracao.VeiculoPage>(Screen);
            await Choose<VeiculoWrapper>(v => v.Identificador == "1002");
            Assert.IsType<ViagemPausadaPage>(Screen);
            // After a vehicle change, the trip is marked as a transfer.
            Assert.Equal(("1002 - XYZ9K87", true), (pausada.Item.Veiculo, sessao.ViagemTransbordo));

            await Tocar(pausada.AdicionarLinhaClickCommand);
            Assert.IsType<LinhaPage>(Screen);
            // Adding a line to the paused trip allows a single line selection, as in the running
            // trip.
            Assert.Equal(1, Screen.FindByName<ListViewConfirm>("ListLinhas").MaxSelectCount);
        }
    
        /// <summary>The code on CARLA DIAS's ticket (line 12345601, today 07:30): série, number, line, trip, fare, phone, stops.</summary>
        private static string BilheteCarla => "000120" + "000103" + "12345601" + DateTime.Today.AddHours(7.5).ToString("yyyyMMddHHmmss") + "00" + "0000012550" + "0000" + "011987650003" + "000010" + "000020";

        /// <summary>Today's 07:30 trip of the lines (Cidade A to Cidade B) chosen on the screens, up to its start screen.</summary>
        private static async Task<InicioViagemViewModel> EscolherViagem0730Async(params string[] linhas)
        {
            // Every identifier given is selected and confirmed together on the line screen.
            await Abrir(MenuItemType.Taxi);
            await Choose<LinhaWrapper>(l => linhas.Contains(l.Identificador));
            await Choose<DestinoWrapper>(d => d.Descricao == "Cidade B");
            await Choose<TipoViagemWrapper>(t => t.TipoViagem == TipoViagem.Regular);
            await Choose<HorarioProgramadoWrapper>(h => h.Horario == "07:30");
            await Tocar(((ResumoBusViewModel)Vm).ConfirmClickCommand);
            return (InicioViagemViewModel)Vm;
        }

        [Fact]
        public async Task TicketsBeforeDepartureAreListedBoardedAndCounted()
        {
            await IniciarAsync();
            var inicio = await EscolherViagem0730Async("101", "202");
            // Four tickets sold for the two lines, none boarded yet.
            Assert.Equal(("4 Passagens", "0 Passageiros"), (inicio.Item.Passagens, inicio.Item.Embarques));

            // Two sold tickets picked from the list, one of each line.
            await Tocar(inicio.BilheteClickCommand, TipoBilhete.Embarque);
            Assert.Equal(new[] { "ANA PEREIRA", "BRUNO LIMA", "CARLA DIAS", "EDUARDA NUNES" }, ((ListaBilhetesViewModel)Vm).Items.Select(b => b.Nome));
            await Choose<BilheteWrapper>(b => b.Nome is "ANA PEREIRA" or "EDUARDA NUNES");
            // Boarding through the list adds one passenger per picked ticket.
            Assert.Equal("2 Passageiros", inicio.Item.Embarques);

            // A number the search does not find (typed with a dash) is offered for manual insertion: a sold ticket's
            // number boards that ticket; a new number, inserted twice, is refused the second time.
            foreach (var numero in new[] { "000-102", "777-888", "777-888" })
            {
                await Tocar(inicio.BilheteClickCommand, TipoBilhete.Embarque);
                // The first entry on the list screen is its search box. A dashed number matches no
                // ticket, so the insertion link shows.
                await Ui(() => Descendants(Screen).OfType<Entry>().First().Text = numero);
                // The first search shows the link at once.
                var link = Descendants(Screen).OfType<HyperlinkLabel>().Last();
                Assert.True(((VisualElement)link.Parent).IsVisible && link.IsVisible);
                await Ui(() => link.GestureRecognizers.OfType<TapGestureRecognizer>().Single().Command.Execute(null));
                var servicos = Screen.FindByName<ListView>("listView");
                // The inserted ticket is tied to service S101.
                await Ui(() => servicos.SelectedItem = ((InserirBilheteViewModel)Vm).Items.Single(i => i.Servico == "S101"));
                await Enter("valor", numero.Replace("-", ""));
                await Tocar(((InserirBilheteViewModel)Vm).ConfirmClickCommand);
            }
            // Only the second insertion of the new number is refused; the earlier sold ticket and
            // the first new number were boarded.
            Assert.Equal(Resource.BilheteDuplicado, LastAlert.Message);
            await Ui(() => Resolve<INavigationService>().NavigateBackAsync());
            await Ui(() => Resolve<INavigationService>().NavigateBackAsync());
            // 5 tickets, one of them newly inserted. 4 boarded: the two picked, the sold 000102
            // and the new 777888.
            Assert.Equal(("5 Passagens", "4 Passageiros"), (inicio.Item.Passagens, inicio.Item.Embarques));

            // The third sold ticket read from its QR code; read again, it is refused.
            await Tocar(inicio.LerCodigoBarrasClickCommand);
            await Scan(BilheteCarla);
            // A successful read names the ticket's number in the alert.
            Assert.Equal(("A leitura foi realizada com sucesso!", "Nº Bilhete: 000103"), (LastAlert.Title, LastAlert.Message));
            await Scan(BilheteCarla);
            Assert.Equal(Resource.BilheteDuplicado, LastAlert.Message);
            await Ui(() => Resolve<INavigationService>().NavigateBackAsync());
            Assert.Equal(("5 Passagens", "5 Passageiros"), (inicio.Item.Passagens, inicio.Item.Embarques));

            // The boarding log holds the five, linked to the trip, and is released for the sync at departure.
            await Tocar(inicio.ComecarClickCommand);
            var log = Todos<LogViagemEmbarque>().Single();
            Assert.True(log.CanSync);
            // The entry type records how each ticket boarded: 3 picked from the list, 2 inserted
            // by hand, 1 read from the QR code.
            Assert.Equal(new[] { ("000101", 3), ("000102", 2), ("000103", 1), ("000201", 3), ("777888", 2) },
                log.Bilhetes.Select(b => (b.NumBilheteEmbarque, b.CodigoAnttTipoEntrada)).OrderBy(b => b));
            Assert.All(log.Bilhetes, b => Assert.Equal(Todos<LogInicioFimViagemRegular>().First().GuidViagem, b.GuidViagem));
        }

        /// <summary>The running trip's per-minute speed sample, taken now (its timer shortened) with the bus at the given fix.</summary>
        private static async Task AmostraDeVelocidadeAsync(double lat, double lon, int velocidade)
        {
            // The single fix the device reports while the sample is taken.
            DeviceSettings.Current.Positions = new List<LocationResult> { new() { Lat = lat, Lon = lon, Speed = velocidade, LastKnownPDOP = 0.9 } };
            // Takes the private timer of the resolved log service instance by reflection, since
            // the sample runs on that timer.
            var timer = (System.Timers.Timer)typeof(LogAnttService).GetField("_timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Resolve<ILogAnttService>());
            timer.Interval = 20;
            // Polls every 20 ms, up to 100 times (about two seconds), until a sample is stored.
            for (var espera = 0; espera < 100 && !Todos<LogVelocidadeTempoLocalizacao>().Any(); espera++)
                await Task.Delay(20);
            // The one-minute interval comes back right away, so no second sample is taken during
            // the test.
            timer.Interval = TimeSpan.FromMinutes(1).TotalMilliseconds;
            await FormsHost.IdleAsync();
        }

        [Fact]
        public async Task AnttLogsAreWrittenAtTheShiftAndTripEvents()
        {
            await IniciarAsync();
            var sessao = Resolve<ISessionService>();
            var usuario = Resolve<IOpAssistUserSessionService>();

            // A swap on the charter summary marks a trip in progress before its start: Home's log service still builds.
            sessao.SetTipoResumo(TipoResumo.Continuar);
            Resolve<ILogsANTTMonitriipSharedService>();
            sessao.SetTipoResumo(TipoResumo.Comecar);

            var inicio = await EscolherViagem0730Async("101");
            await Tocar(inicio.ComecarClickCommand);
            // One sample while the trip runs.
            await AmostraDeVelocidadeAsync(-23.5405, -46.6333, 62);
            await Tocar(((EmViagemViewModel)Vm).PausarClickCommand);
            await Choose<MotivoParadaWrapper>(m => m.Id == CodigoMotivoParada.DefeitoVeiculo);

            // A passenger boards while the trip is paused (the start screen left before stays deaf).
            await Tocar(((ViagemPausadaViewModel)Vm).GerenciarPassageirosClickCommand);
            await Tocar(((InicioViagemViewModel)Vm).LerCodigoBarrasClickCommand);
            await Scan(BilheteCarla);
            await Ui(() => Resolve<INavigationService>().NavigateBackAsync());
            // Departing again from the start screen returns to the paused trip.
            await Tocar(((InicioViagemViewModel)Vm).ComecarClickCommand);
            var pausada = (ViagemPausadaViewModel)Vm;
            // Ending the only line ends the trip.
            await Ui(() => pausada.TerminarClickCommand.Execute(pausada.Item.Linhas[0]));

            // The end of the session, as Home does it.
            sessao.FinalizarViagem();
            usuario.SetHoraFimSessao();
            await Resolve<ILogsANTTMonitriipSharedService>().LogFimJornadaMotorista();

            // The shift start (1) carries the session's start time and the shift end (0) its end
            // time.
            Assert.Equal(new[] { (1, usuario.HoraInicioSessao), (0, usuario.HoraFimSessao) },
                Todos<LogJornadaTrabalhoMotorista>().OrderByDescending(j => j.TipoRegistroEvento).Select(j => (j.TipoRegistroEvento, j.DataHoraEvento)));
            Assert.All(Todos<LogJornadaTrabalhoMotorista>(), j => Assert.Equal("12345678909", j.CPFMotorista));
            var viagem = Todos<LogInicioFimViagemRegular>();
            Assert.Equal(new[] { 0, 1 }, viagem.Select(v => v.TipoRegistroViagem).OrderBy(t => t));
            // Start and end of the trip share one trip id, line and plate.
            Assert.Single(viagem.Select(v => (v.GuidViagem, v.IdentificacaoLinha, v.PlacaVeiculo)).Distinct());
            var embarque = Todos<LogViagemEmbarque>().Single();
            Assert.Equal((true, "000103", viagem[0].GuidViagem), (embarque.CanSync, embarque.Bilhetes.Single().NumBilheteEmbarque, embarque.Bilhetes.Single().GuidViagem));
            // Keeps the first start screen's view model alive up to here, so the single boarding
            // asserted above was checked while that screen could still have reacted.
            GC.KeepAlive(inicio);
            var parada = Todos<LogDetectorParada>().Single();
            Assert.Equal(((int)CodigoMotivoParada.DefeitoVeiculo, "ABC1D23", "1234"), (parada.CodigoMotivoParada, parada.PlacaVeiculo, parada.MatriculaMotorista));
            // The sample: speed, metres from the trip's start point, ignition (the phone charging) and position.
            Assert.All(Todos<LogVelocidadeTempoLocalizacao>(), v => Assert.Equal((62L, 1112L, 1, -23.5405), (v.VelocidadeAtual, v.DistanciaPercorrida, v.SituacaoIgnicaoMotor, v.Latitude)));
        }

        [Fact]
        public async Task MonitriipSyncSendsEachLogToAnttThenToTheCompanyAndRemovesWhatBothTook()
        {
            await IniciarAsync();
            var sessao = Resolve<ISessionService>();
            var usuario = Resolve<IOpAssistUserSessionService>();
            var veiculo = usuario.Veiculo;
            var logs = Resolve<ILogAnttService>();

            // Logs of each kind: a regular trip with a boarding, a speed sample and a stop made with a
            // vehicle that has no plate (a field the regulator requires), a driver change, and a charter trip.
            sessao.SetServicosCodigo(new[] { "S101" }, "123456");
            sessao.SetSentidoLinhaBus(1);
            sessao.SetProgramacoesEmEdicaoCodigo(new[] { "P101I" });
            sessao.SetDataHoraViagem(DateTimeOffset.Now, "00");
            var viagem = new ViagemEmExecucao { Programacoes = sessao.ProgramacoesEmEdicaoCodigo, TipoViagem = "00", GuidViagem = sessao.GuidViagemEmEdicao };
            // One ticket boarded through the bilhete service, logged as a manual insertion.
            await logs.SaveLogBilheteEmbarqueAsync(new[] { Resolve<IBilheteService>().EmbarcarPassagemBilhete("123456", "S101").Item1 }, TipoBilhete.Embarque, AnttTipoEntrada.InsercaoManual);
            await logs.SaveLogInicioFimViagemRegularAsync(TipoRegistroViagem.Inicio, sessao.Veiculo, viagem);
            await logs.SaveLogJornadaTrabalhoMotoristaAsync(TipoRegistroEvento.Inicio, sessao.Motorista);
            sessao.IniciarViagem();
            // Releases the boarding log for the sync, as departure does in the app.
            logs.AtivarLogBilhetes();
            await AmostraDeVelocidadeAsync(-23.5405, -46.6333, 62);
            // A vehicle with an empty plate only for the stop log, then the original one again.
            usuario.SetVeiculo(new VeiculoWrapper { Codigo = "3", Identificador = "1003", Placa = "" });
            await logs.SaveLogDetectorParada(CodigoMotivoParada.TrocaProgramadaVeículo);
            usuario.SetVeiculo(veiculo);
            await logs.SaveLogJornadaTrabalhoMotoristaAsync(TipoRegistroEvento.Fim, sessao.Motorista);
            // A second driver starts a shift after the first driver's shift end.
            usuario.SetMotorista(new MotoristaWrapper { Codigo = "2", Matricula = "5678", Nome = "MARIA SOUZA", Cpf = "98765432100" });
            await logs.SaveLogJornadaTrabalhoMotoristaAsync(TipoRegistroEvento.Inicio, sessao.Motorista);
            await logs.SaveLogInicioFimViagemRegularAsync(TipoRegistroViagem.Fim, sessao.Veiculo, viagem);
            sessao.SetCodigoAutorizacao("AUT-77");
            sessao.SetSentidoLinhaFretamento(1);
            await logs.SaveLogInicioFimViagemFretamentoAsync(TipoRegistroViagem.Inicio, sessao.Veiculo);
            // Counts the logs of all six kinds still on the device.
            int NoAparelho() => Todos<LogInicioFimViagemRegular>().Count + Todos<LogInicioFimViagemFretamento>().Count + Todos<LogViagemEmbarque>().Count
                + Todos<LogDetectorParada>().Count + Todos<LogJornadaTrabalhoMotorista>().Count + Todos<LogVelocidadeTempoLocalizacao>().Count;
            var pendentes = NoAparelho();
            var empresa = new[] { "inicioFimViagemRegular", "inicioFimViagemFretado", "bilheteEmbarque", "detectorParada", "jornadaTrabalhoMotorista", "velocidadeTempoLocalizacao" };
            // Every copy of a log sent to the company, across its six endpoints.
            List<JsonNode> Copias() => empresa.SelectMany(t => Posted("log/" + t)).ToList();
            List<JsonNode> Antt(string tipo) => Posted("antt/" + tipo);

            // With a token the regulator does not take nothing is taken: every log stays, and its failed try is copied (POST) to the company.
            var antt = TestHost.Server.Data("triip")["antt"];
            // Changes the token the test server expects from the regulator, so that the client's
            // calls are refused.
            antt["token"] = "outro";
            await Resolve<IMonitriipSyncService>().ExecuteAsync();
            Assert.Equal(pendentes, Copias().Count);
            // Each copy is a POST carrying error code 99 from the refused call.
            Assert.All(Copias(), c => Assert.Equal(("POST", "99"), ((string)c["Metodo"], (string)JsonNode.Parse((string)c["Log"]["RespostaAnttErros"])[0]["Codigo"])));
            // Nothing was removed, because the regulator took nothing.
            Assert.Equal(pendentes, NoAparelho());

            // With it, the regulator takes every log but the stop without a plate, which it refuses with its errors; the
            // company gets each answer (PUT) and the device keeps nothing.
            antt["token"] = "<ANTT_TOKEN>";
            await Resolve<IMonitriipSyncService>().ExecuteAsync();
            var recebidos = new[] { "InicioFimViagemRegular", "InicioFimViagemFretado", "BilheteEmbarque", "DetectorParada", "JornadaTrabalhoMotorista", "VelocidadeTempoLocalizacao" }.SelectMany(Antt).ToList();
            // The stop log without a plate is the one not received.
            Assert.Equal(pendentes - 1, recebidos.Count);
            // Each log the regulator receives carries a driver name.
            Assert.DoesNotContain(recebidos, r => string.IsNullOrEmpty((string)r["nomeMotorista"]));
            // Each device log gets exactly two copies: the first run's POST and this run's PUT.
            Assert.Equal(pendentes, Copias().GroupBy(c => (string)c["Log"]["IdLogDispositivo"]).Count(g => g.Select(c => (string)c["Metodo"]).SequenceEqual(new[] { "POST", "PUT" })));
            var recusa = Posted("log/detectorParada").Last()["Log"];
            Assert.Equal((400, "Log recusado"), ((int)recusa["RespostaAnttCodigo"], (string)recusa["RespostaAnttMensagem"]));
            Assert.Contains("placaVeiculo", (string)recusa["RespostaAnttErros"]);
            // The first three journey copies are the first run's POSTs. Skipping them leaves this
            // run's PUTs, which carry the regulator's success message and transaction id.
            var jornadas = Posted("log/jornadaTrabalhoMotorista").Skip(3).Select(c => c["Log"]);
            Assert.All(jornadas, j => Assert.Equal(("Log inserido com sucesso", (string)Antt("JornadaTrabalhoMotorista").Single(a => (string)a["idLogDispositivo"] == (string)j["IdLogDispositivo"])["idTransacao"]),
                ((string)j["RespostaAnttMensagem"], (string)j["RespostaAnttId"])));
            // Three shift records: the first driver's start and end, and the second driver's
            // start.
            Assert.Equal(new[] { ("12345678909", 0), ("12345678909", 1), ("98765432100", 1) },
                Antt("JornadaTrabalhoMotorista").Select(j => ((string)j["cpfMotorista"], (int)j["tipoRegistroEvento"])).OrderBy(j => j));
            Assert.Equal("123456", (string)Antt("BilheteEmbarque").Single()["bilhetes"][0]["numeroBilheteEmbarque"]);
            // The refused stop log goes too, once the company has its answer.
            Assert.Equal(0, NoAparelho());
        }
}
}
