/*
 * Runs a macro form kept as a tree of elements, visibilities and visibility rules in Realm, and
 * turns the values the driver enters into packets that are queued and posted to the server. The
 * trees come from the server through LoadArvoreFromServerAsync or LoadNewArvoreFromServerAsync.
 * GetArvoreMacroAsync picks one tree and copies it into wrapper objects. Then
 * GetElementoParaApontarAsync and StoreValorApontadoAsync alternate: the first moves to the next
 * element the driver must fill, and the second stores the value and advances the walk. The walk
 * state lives in instance fields: the current tree, element and visibility, a rule index, and
 * stacks of saved visibilities. UpdateStatusMacroEmAndamento snapshots this state so
 * LoadMacroEmAndamento can resume a run, and packets move from pending to ready and then to sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;
using Refit;
using Xamarin.Forms;
using Dalnolia.Mobile.Plugin;
using Newtonsoft.Json;

namespace Dalnolia.Mobile.Apontamento
{
    /// <summary>
    /// Holds the state of one macro run in instance fields, so the setup, walk and store calls for
    /// a run must all go to the same instance.
    /// </summary>
    public class ApontamentoService : BaseService, IApontamentoService, IDownloadApontamentoSharedService, IStatusMacro
    {
        #region Fields

        /// <summary>
        /// Wrapper copy of the tree being run, filled by GetArvoreMacroAsync or
        /// LoadMacroEmAndamento; most lookups still go back to Realm by its Id.
        /// </summary>
        private ArvoreMacroWrapper _arvoreMacroAtual;
        /// <summary>
        /// Element the walk is positioned on; null before the first element of a run and after
        /// FinalizarMacro, which makes LoadProximoElementoMacroAsync start again from the tree's
        /// first element.
        /// </summary>
        private ElementoArvoreWrapper _elementoArvoreAtual;
        /// <summary>
        /// Visibility whose ordered rules name, through PosicaoVisivel, the elements to visit next;
        /// _indiceRegraVisibilidadeAtual points into its rule list.
        /// </summary>
        private VisibilidadeWrapper _visibilidadeAtual;
        /// <summary>
        /// Last result handed to the caller; its ValoresValidosElemento decides whether a later
        /// store or server query is treated as a choice among valid values or as free text.
        /// </summary>
        private CampoParaApontarWrapper _campoParaApontar;
        /// <summary>
        /// Visibilities pushed when a visibility with SalvarVisibilidadeAtual is entered and popped
        /// by RestaurarVisibilidadeAnterior; serialized into the run status.
        /// </summary>
        private Stack<VisibilidadeWrapper> _visibilidades;
        /// <summary>
        /// Rule lists pushed and popped in step with _visibilidades, holding each saved
        /// visibility's list separately from the object itself.
        /// </summary>
        private Stack<IList<RegraVisibilidadeWrapper>> _regrasVisibilidade;
        /// <summary>
        /// Visibilities of Campo elements, pushed by IsCampoParaApontarValor and popped when a
        /// visibility has no Campo left to fill; this stack is not part of the saved run status.
        /// </summary>
        private Stack<VisibilidadeWrapper> _visibilidadesCampo;
        /// <summary>
        /// Position in _visibilidadeAtual.RegrasVisibilidade; a value equal to or above the rule
        /// count means the visibility has no more rules to walk.
        /// </summary>
        private int _indiceRegraVisibilidadeAtual;
        private readonly IControleHelper _controleHelper;
        private readonly IOpAssistUserSessionService _userSessionService;
        private readonly IAvlInfoService _vehicleInfoService;
        private readonly IAnalyticsService _analyticsService;
        private readonly IApontamentoStatusService _apontamentoStatusService;
        private readonly IBroadcastSenderService _broadcastSenderService;
        private readonly IRequestSyncService _requestSyncService;
        private readonly IUserInteractionService _userInteractionService;

        #endregion

        #region Public Declaration

        /// <summary>
        /// Fixed at construction: true when the session had no binding or an empty collector list;
        /// later removals from Coletores do not change it.
        /// </summary>
        private readonly bool SemColetores;
        /// <summary>
        /// Set from outside; when it is null, the ticket flags in HasStatusEspecial leave their
        /// elements for the driver to fill.
        /// </summary>
        public TicketPesagem TicketPesagem { get; set; }
        /// <summary>
        /// Copy of the binding's collectors; HasStatusEspecial takes them from the front, one per
        /// collector element.
        /// </summary>
        public IList<string> Coletores { get; set; }
        /// <summary>
        /// Set to true by flag 22 in TratarFlagsPosApontamento; nothing in this class sets it back
        /// to false.
        /// </summary>
        public bool IsInicioDescarga { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// The base service gets the server address from the session's IpPorta.
        /// </summary>
        public ApontamentoService(IControleHelper controleHelper
            , IOpAssistUserSessionService userSessionService
            , IAvlInfoService avlInfoService
            , IAnalyticsService analyticsService
            , IApontamentoStatusService apontamentoStatusService
            , IBroadcastSenderService broadcastSenderService
            , IRequestSyncService requestSyncService
            , IUserInteractionService userInteractionService)
            : base(userSessionService.IpPorta)
        {
            _controleHelper = controleHelper;
            _userSessionService = userSessionService;
            _vehicleInfoService = avlInfoService;
            _analyticsService = analyticsService;
            _apontamentoStatusService = apontamentoStatusService;
            _broadcastSenderService = broadcastSenderService;
            _requestSyncService = requestSyncService;
            _userInteractionService = userInteractionService;

            if (_userSessionService.VinculacaoAtual != null)
            {
                // ToList makes a new list, so removing collectors later leaves the session's own
                // collection untouched.
                Coletores = userSessionService.VinculacaoAtual.Coletores.ToList();
            }
            // With no binding Coletores stays null, which also counts as having no collectors.
            if (Coletores == null || Coletores.Count == 0)
            {
                SemColetores = true;
            }
            else
            {
                SemColetores = false;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Downloads every tree for the session's app type and writes each tree with its elements,
        /// visibilities and rules in a single write transaction. Add with update true replaces any
        /// stored object with the same primary key, so downloading again overwrites earlier copies
        /// instead of duplicating them.
        /// </summary>
        public async Task LoadArvoreFromServerAsync()
        {
            var accessToken = _userSessionService.AccessToken;
            var appType = _userSessionService.AppType;
            var arvoresResult = await Api.GetArvoreMacroAsync(accessToken, appType);
            // A null result writes nothing.
            if (arvoresResult != null)
            {
                using (var realm = GetRealmInstance())
                {
                    using (var transaction = realm.BeginWrite())
                    {
                        foreach (var arvoreResult in arvoresResult)
                        {
                            var arvoreMacro = ToArvoreMacro(arvoreResult);

                            realm.Add(arvoreMacro, true);

                            foreach (var elementoResult in arvoreResult.ElementoArvore)
                            {
                                var elementoArvore = ToElementoArvore(elementoResult);
                                // Linking each element to its tree lets later code reach the
                                // elements through ArvoreMacro.ElementosArvore.
                                elementoArvore.ArvoreMacro = arvoreMacro;
                                // Flags are copied one at a time into the Realm list of the new
                                // element.
                                elementoResult.Flags.ToList().ForEach(f =>
                                {
                                    elementoArvore.Flags.Add(f);
                                });
                                realm.Add(elementoArvore, true);
                            }

                            foreach (var visibilidadeResult in arvoreResult.Visibilidades)
                            {
                                var visibilidade = ToVisibilidade(visibilidadeResult);
                                visibilidade.ArvoreMacro = arvoreMacro;
                                realm.Add(visibilidade, true);

                                foreach (var regraVisibilidadeResult in visibilidadeResult.RegrasVisibilidade)
                                {
                                    var regraVisibilidade = ToRegraVisibilidade(regraVisibilidadeResult);
                                    regraVisibilidade.Visibilidade = visibilidade;
                                    // Each rule records the type of the element it points to,
                                    // looked up in the same downloaded tree by position, so
                                    // ToRegraVisibilidadeWrapper can give the type without a
                                    // lookup; First throws when no element has that position, and
                                    // the transaction is then disposed without a commit.
                                    regraVisibilidade.TipoElementoRegra = arvoreResult.ElementoArvore.First(e => e.Posicao == regraVisibilidade.PosicaoVisivel).TipoElemento.ToString();
                                    realm.Add(regraVisibilidade, true);
                                }
                            }
                        }

                        // The commit comes after all trees, so a throw on any tree leaves none of
                        // them saved.
                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Same download and upsert as LoadArvoreFromServerAsync, but for the single tree of one
        /// operation, followed by an analytics event and a notice to IStatusMacro subscribers.
        /// </summary>
        public async Task LoadNewArvoreFromServerAsync(int idOperacao)
        {
            var arvoreResult = await Api.GetArvoreMacroOperacaoAsync(idOperacao, _userSessionService.AccessToken, _userSessionService.AppType);
            if (arvoreResult != null)
            {
                using (var realm = GetRealmInstance())
                {
                    using (var transaction = realm.BeginWrite())
                    {
                        var arvoreMacro = ToArvoreMacro(arvoreResult);

                        realm.Add(arvoreMacro, true);

                        foreach (var elementoResult in arvoreResult.ElementoArvore)
                        {
                            var elementoArvore = ToElementoArvore(elementoResult);
                            elementoResult.Flags.ToList().ForEach(f =>
                            {
                                elementoArvore.Flags.Add(f);
                            });
                            elementoArvore.ArvoreMacro = arvoreMacro;

                            realm.Add(elementoArvore, true);
                        }

                        foreach (var visibilidadeResult in arvoreResult.Visibilidades)
                        {
                            var visibilidade = ToVisibilidade(visibilidadeResult);
                            visibilidade.ArvoreMacro = arvoreMacro;
                            realm.Add(visibilidade, true);

                            foreach (var regraVisibilidadeResult in visibilidadeResult.RegrasVisibilidade)
                            {
                                var regraVisibilidade = ToRegraVisibilidade(regraVisibilidadeResult);
                                regraVisibilidade.Visibilidade = visibilidade;
                                // Rule type is read from the downloaded element with the rule's
                                // position, as in the full download.
                                regraVisibilidade.TipoElementoRegra = arvoreResult.ElementoArvore.First(e => e.Posicao == regraVisibilidade.PosicaoVisivel).TipoElemento.ToString();
                                realm.Add(regraVisibilidade, true);
                            }
                        }

                        transaction.Commit();

                        _analyticsService.RegisterEvent("Árvore Macro atualizada");
                    }
                }

                // Sent after the realm is disposed and only when the server returned a tree.
                MessagingCenter.Send<IStatusMacro>(this, "macro_atualizada");
            }
        }

        /// <summary>
        /// Posts each ready packet one at a time and marks it sent after the server accepts it. A
        /// failed post is logged with server and vehicle and the loop moves on, leaving that packet
        /// ready for a later call.
        /// </summary>
        public async Task PostApontamentoAsync()
        {
            IEnumerable<ApontamentoRequest> apontamentos;
            using (var realm = GetRealmInstance())
            {
                // GetApontamentosToSend returns a materialized list, so the requests stay usable
                // after this realm is closed.
                apontamentos = GetApontamentosToSend(realm);
            }
            foreach (var apontamento in apontamentos)
            {
                try
                {
                    await Api.PostApontamentoAsync(_userSessionService.AccessToken, _userSessionService.AppType, apontamento);

                    using (var realm = GetRealmInstance())
                    {
                        using (var transaction = realm.BeginWrite())
                        {
                            // The packet is found again by the request's Id in a new realm,
                            // because the objects read before the post belong to a closed realm.
                            var apToSend = realm.Find<Apontamento>(apontamento.Id);
                            apToSend.StatusApontamento = Constants.APONTAMENTO_ENVIADO;
                            realm.Add(apToSend, true);
                            transaction.Commit();
                        }
                    }

                    _analyticsService.RegisterEvent("Enviou Apontamento");
                }
                catch (Exception ex)
                {
                    // Server address and vehicle serial go along with the exception so failed
                    // posts can be told apart.
                    var properties = new Dictionary<string, string>
                    {
                        { "Server", _userSessionService.IpPorta },
                        { "Veículo", _userSessionService.SerialAVL },
                    };
                    _analyticsService.RegisterError(ex, properties);
                }
            }
        }

        /// <summary>
        /// Builds a request from the pending packet plus the value being queried, posts it to the
        /// query endpoint and maps the answer, without writing anything locally. valor holds the
        /// position of the valid value whose Posicao equals posicaoElemento and whose Valor equals
        /// valorConsulta, null when none matches, and stays empty when the current field has no
        /// valid values.
        /// </summary>
        public async Task<ConsultaMacroWrapper> SendConsultaServidorAsync(string valorConsulta, string posicaoElemento)
        {
            var valor = string.Empty;
            if (IsApontamentoValorValido())
            {
                valor = _campoParaApontar.ValoresValidosElemento.FirstOrDefault(v => v.Posicao == posicaoElemento && v.Valor == valorConsulta)?.Posicao;
            }

            // Takes the last pending packet, if any, so the query carries the fields already
            // stored for it.
            var apontamento = GetRealmInstance().All<Apontamento>().LastOrDefault(a => a.StatusApontamento == Constants.APONTAMENTO_PENDENTE);

            ApontamentoRequest apontamentoRequest;

            if (apontamento == null)
            {
                // With no pending packet the header is built from the current tree and element;
                // IdFuncao is the first two characters of the element position, so "0102" gives
                // "01".
                apontamentoRequest = new ApontamentoRequest
                {
                    Id = Guid.NewGuid().ToString(),
                    CabecalhoPacote = "33",
                    NumeroSerieAVL = _userSessionService.SerialAVL,
                    NumeroSerieMobile = _userSessionService.DeviceId,
                    VersaoArvore = _arvoreMacroAtual.Versao,
                    Crc = _arvoreMacroAtual.Crc,
                    CodigoCliente = string.Empty,
                    Sessao = _apontamentoStatusService.ControleAtual,
                    IdFuncao = _elementoArvoreAtual.Posicao.Substring(0, 2)
                };
            }
            else
            {
                apontamentoRequest = ToApontamentoRequest(apontamento);
            }

            var contadorApontamento = _apontamentoStatusService.ContadorApontamentos;
            // The packet number is one above the stored counter, for example "7" gives 8, and an
            // empty counter gives 1; the counter itself is not advanced here, unlike in
            // ObterIdPacoteApontamento.
            apontamentoRequest.IdPacote = string.IsNullOrEmpty(contadorApontamento) ? 1 : int.Parse(contadorApontamento) + 1;
            apontamentoRequest.IdCampo = posicaoElemento;
            apontamentoRequest.DataHora = DateTimeOffset.Now.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");

            // Starts from the pending packet's stored fields, or from an empty list when there is
            // none, and adds the queried value as one more field.
            var listaCampos = ToCampoApontamentoRequest(apontamento?.CamposApontamento?.ToList() ?? new List<CampoApontamento>());
            listaCampos.Add(new CampoApontamentoRequest
            {
                Id = Guid.NewGuid().ToString(),
                IdCampo = _elementoArvoreAtual.Posicao,
                ValorCampo = valorConsulta,
                IdValorValido = valor
            });

            apontamentoRequest.ListaCampos = listaCampos;

            var consultaResult = await Api.PostConsultaApontamentoAsync(_userSessionService.AccessToken, apontamentoRequest);

            return ToConsultaMacroWrapper(consultaResult);
        }

        /// <summary>
        /// Resends the packets already sent since a given date for a given vehicle serial. The
        /// request is stored in the status service first and cleared only after the post succeeds,
        /// so after a failure it stays stored. The packet counter is reset to "0" before anything
        /// is sent.
        /// </summary>
        public async Task PostPedidoBaixaApontamentosAsync(ParametroBaixaApontamento parametrosBaixa)
        {
            if (parametrosBaixa == null)
            {
                return;
            }

            try
            {
                _apontamentoStatusService.SetPedidoBaixaApontamentos(parametrosBaixa);
                _apontamentoStatusService.SetContadorApontamentos("0");

                // A date string that cannot be parsed throws here and ends up in the catch below.
                var dataInicioBaixa = DateTime.Parse(parametrosBaixa.DataInicioBaixaStr).ToLocalTime();

                var apontamentos = GetApontamentosBaixaToSend(dataInicioBaixa, parametrosBaixa.SerialAvlBaixa);

                foreach (var apontamento in apontamentos)
                {
                    // Each number is lowered by one only in the request objects; the stored
                    // packets keep their numbers, so a packet numbered 5 is resent as 4.
                    apontamento.IdPacote -= 1;
                }

                var pedidoBaixa = new BaixaApontamentosRequest
                {
                    KeyPedidoBaixa = parametrosBaixa.KeyPedidoBaixa,
                    Apontamentos = apontamentos
                };
                await Api.PostApontamentosBaixaAsync(_userSessionService.AccessToken, _userSessionService.AppType, pedidoBaixa);

                _apontamentoStatusService.SetPedidoBaixaApontamentos(null);
                _analyticsService.RegisterEvent("Enviou Apontamentos de Baixa");
            }
            catch (Exception ex)
            {
                _analyticsService.RegisterError(ex);
            }
        }

        /// <summary>
        /// True when a downloaded tree for the operation is still pending.
        /// </summary>
        public bool HasNovaMacroParaOperacao(int idOperacao)
        {
            return GetRealmInstance().All<ArvoreMacro>().Any(a => a.StatusArvoreMacro == Constants.MACRO_PENDENTE && a.CodigoOperacao == idOperacao);
        }

        /// <summary>
        /// True when any tree for the operation is stored, whatever its status.
        /// </summary>
        public async Task<bool> HasArvoreParaOperacao(int idOperacao)
        {
            return GetRealmInstance().All<ArvoreMacro>().FirstOrDefault(a => a.CodigoOperacao == idOperacao) != null;
        }

        /// <summary>
        /// A run counts as in progress while the status service holds an execution status, which
        /// UpdateStatusMacroEmAndamento sets and FinalizarMacro or a corrupt macro clears.
        /// </summary>
        public bool HasMacroEmAndamento() => _apontamentoStatusService.MacroEmExecucao != null;

        /// <summary>
        /// Rebuilds the walk state from the snapshot written by UpdateStatusMacroEmAndamento: tree
        /// and elements from Realm by Id, the current element and visibility, the two saved stacks
        /// from JSON, and the rule index.
        /// </summary>
        public async Task LoadMacroEmAndamento()
        {
            var status = _apontamentoStatusService.MacroEmExecucao;

            using (var realm = GetRealmInstance())
            {
                var arvoreMacro = realm.Find<ArvoreMacro>(status.IdArvore);
                _arvoreMacroAtual = ToArvoreMacroWrapper(arvoreMacro);

                _arvoreMacroAtual.ElementosArvore = new List<ElementoArvoreWrapper>();
                arvoreMacro.ElementosArvore.ToList().ForEach(e =>
                {
                    _arvoreMacroAtual.ElementosArvore.Add(ToElementoArvoreWrapper(e));
                });

                _elementoArvoreAtual = ToElementoArvoreWrapper(realm.Find<ElementoArvore>(status.IdElementoArvore));

                var visibilidade = realm.Find<Visibilidade>(status.IdVisibilidade);
                _visibilidadeAtual = ToVisibilidadeWrapper(visibilidade);
                _visibilidadeAtual.RegrasVisibilidade = new List<RegraVisibilidadeWrapper>();

                // A visibility that restores the previous one and has no rules of its own gets the
                // rules of the tree visibility at the first two characters of its position, so
                // "0103" reads the rules of "01".
                if (visibilidade.RestaurarVisibilidadeAnterior && visibilidade.RegrasVisibilidade.Count() == 0)
                {
                    var visibilidadeVisao = realm.Find<ArvoreMacro>(status.IdArvore)?.Visibilidades?.FirstOrDefault(v => v.PosicaoVisibilidade == visibilidade.PosicaoVisibilidade.Substring(0, 2));
                    if (visibilidadeVisao != null)
                    {
                        visibilidadeVisao.RegrasVisibilidade.ToList().ForEach(r=> {
                            _visibilidadeAtual.RegrasVisibilidade.Add(ToRegraVisibilidadeWrapper(r));
                        });
                    }
                }
                else
                {
                    visibilidade.RegrasVisibilidade.ToList().ForEach(r => {
                        _visibilidadeAtual.RegrasVisibilidade.Add(ToRegraVisibilidadeWrapper(r));
                    });
                }
            }

            if (!string.IsNullOrEmpty(status.PilhaVisibilidades))
            {
                // A null stack was saved as the JSON text null, which deserializes to null and
                // leaves the field as it is.
                var pilhaVisibilidadesWrapper = JsonConvert.DeserializeObject<IEnumerable<VisibilidadeWrapper>>(status.PilhaVisibilidades);
                if (pilhaVisibilidadesWrapper != null)
                {
                    // JSON lists a stack from top to bottom, so the list is reversed before
                    // building the stack: a saved stack with A on top of B gives [A,B], reversed
                    // to [B,A], pushed B then A, with A on top again.
                    var pilhaVisibilidades = new Stack<VisibilidadeWrapper>(pilhaVisibilidadesWrapper.Reverse());

                    _visibilidades = pilhaVisibilidades;
                }
            }

            if (!string.IsNullOrEmpty(status.PilhaRegrasVisibilidades))
            {
                var regrasVisibilidadeWrapper = JsonConvert.DeserializeObject<IEnumerable<IList<RegraVisibilidadeWrapper>>>(status.PilhaRegrasVisibilidades);
                if (regrasVisibilidadeWrapper != null)
                {
                    var pilhaRegrasVisibilidade = new Stack<IList<RegraVisibilidadeWrapper>>(regrasVisibilidadeWrapper.Reverse());

                    _regrasVisibilidade = pilhaRegrasVisibilidade;
                }
            }

            // The index is restored last, after the visibility it points into.
            _indiceRegraVisibilidadeAtual = status.IndiceRegraVisibilidade;
        }

        /// <summary>
        /// Chooses the tree for an operation, preferring a pending one over the current one, copies
        /// it with its elements, visibilities and rules into _arvoreMacroAtual, and marks it
        /// current in Realm. When a pending tree is taken, every tree already marked current is
        /// deleted first, for any operation.
        /// </summary>
        public async Task GetArvoreMacroAsync(int idOperacao)
        {
            var realm = GetRealmInstance();

            var arvoreMacro = realm.All<ArvoreMacro>().FirstOrDefault(a => a.CodigoOperacao == idOperacao && a.StatusArvoreMacro == Constants.MACRO_PENDENTE);

            if (arvoreMacro == null)
            {
                // Caso não exista uma arvore pendente para a operação, buscará pela arvore atual.
                arvoreMacro = realm.All<ArvoreMacro>().FirstOrDefault(a => a.CodigoOperacao == idOperacao && a.StatusArvoreMacro == Constants.MACRO_ATUAL);
            }
            else
            {
                // Remove macros anteriormente executadas para limpar a base local e fazer com que não sejam enviadas num novo apontamento de baixa do dia.
                var arvoresMacroRemover = realm.All<ArvoreMacro>().Where(a => a.StatusArvoreMacro == Constants.MACRO_ATUAL).AsEnumerable();
                // All current trees are deleted in one transaction before the pending one becomes
                // current.
                using (var transaction = realm.BeginWrite())
                {
                    foreach (var arv in arvoresMacroRemover)
                    {
                        realm.Remove(arv);
                    }
                    transaction.Commit();
                }
            }

            // With neither a pending nor a current tree for the operation, arvoreMacro is null and
            // this mapping throws.
            _arvoreMacroAtual = ToArvoreMacroWrapper(arvoreMacro);
            _arvoreMacroAtual.ElementosArvore = new List<ElementoArvoreWrapper>();
            // The wrapper gets the current status to match what the write below stores in Realm.
            _arvoreMacroAtual.StatusArvoreMacro = Constants.MACRO_ATUAL;

            // Elements keep the order of the Realm list; LoadProximoElementoMacroAsync starts a
            // fresh run from the first of them.
            arvoreMacro.ElementosArvore.ToList().ForEach(e => { _arvoreMacroAtual.ElementosArvore.Add(ToElementoArvoreWrapper(e)); });

            _arvoreMacroAtual.Visibilidades = new List<VisibilidadeWrapper>();
            foreach (var visibilidade in arvoreMacro.Visibilidades)
            {
                var visibilidadeWrapper = ToVisibilidadeWrapper(visibilidade);
                visibilidadeWrapper.RegrasVisibilidade = new List<RegraVisibilidadeWrapper>();
                visibilidade.RegrasVisibilidade.ToList().ForEach(r => { visibilidadeWrapper.RegrasVisibilidade.Add(ToRegraVisibilidadeWrapper(r)); });
                _arvoreMacroAtual.Visibilidades.Add(visibilidadeWrapper);
            }

            using (var transaction = realm.BeginWrite())
            {
                arvoreMacro.StatusArvoreMacro = Constants.MACRO_ATUAL;
                realm.Add(arvoreMacro, true);
                transaction.Commit();
            }

            // A new run clears the finished flag. A resumed run saves its execution state again; a
            // fresh start has no element yet, and its first element saves it.
            _apontamentoStatusService.SetIsMacroFinalizada(false);

            if (_elementoArvoreAtual != null)
                UpdateStatusMacroEmAndamento();
        }

        /// <summary>
        /// Moves the walk to the next element the driver must answer and returns it with its valid
        /// values. When the current visibility offers more than one function, the functions are
        /// returned as a list instead. Non-fillable elements are skipped, and elements that
        /// HasStatusEspecial fills on its own are stored and passed over. The run status is saved
        /// before each return.
        /// </summary>
        public async Task<CampoParaApontarWrapper> GetElementoParaApontarAsync()
        {
            await LoadProximoElementoMacroAsync();

            // A non-null result here means the driver must pick a function, and no element is
            // examined.
            _campoParaApontar = CheckMultiplasFuncoesVisibilidade();

            if (_campoParaApontar != null)
            {
                UpdateStatusMacroEmAndamento();
                return _campoParaApontar;
            }

            // Skips ahead until the current element is a Campo without flag 9 or the rules run
            // out.
            await CheckIsCampoParaApontarAsync();


            // HasStatusEspecial stores a value itself when it returns true, and that store already
            // advances the rule index, so each pass of this loop starts from the next element.
            while (await HasStatusEspecial(_elementoArvoreAtual))
            {
                await LoadProximoElementoMacroAsync();

                _campoParaApontar = CheckMultiplasFuncoesVisibilidade();
                if (_campoParaApontar != null)
                {
                    UpdateStatusMacroEmAndamento();
                    return _campoParaApontar;
                }

                await CheckIsCampoParaApontarAsync();


            }

            var valoresValidosElemento = BuscarValoresValidosElemento(_elementoArvoreAtual, _visibilidadeAtual);
            if (valoresValidosElemento == null || valoresValidosElemento.Count == 0)
            {
                // Static valid values come from the current visibility's rules; when there are
                // none, the dynamic values stored for this element position and the tree's
                // operation are tried.
                valoresValidosElemento = BuscarValoresValidosDinamicosElemento(_elementoArvoreAtual.Posicao, _arvoreMacroAtual.CodigoOperacao);
            }

            // An empty list becomes null, so IsApontamentoValorValido treats the field as free
            // text on the next store.
            _campoParaApontar = valoresValidosElemento != null && valoresValidosElemento.Count > 0
                ? new CampoParaApontarWrapper
                {
                    ElementoArvore = _elementoArvoreAtual,
                    ValoresValidosElemento = valoresValidosElemento,
                    IsListaFuncoes = false
                }
                : new CampoParaApontarWrapper
                {
                    ElementoArvore = _elementoArvoreAtual,
                    ValoresValidosElemento = null,
                    IsListaFuncoes = false
                };

            UpdateStatusMacroEmAndamento();

            return _campoParaApontar;
        }

        /// <summary>
        /// Stores the driver's answer and advances the walk. In function-list mode nothing is
        /// written: the chosen function becomes the current element with no visibility, so the next
        /// LoadProximoElementoMacroAsync enters that function's own visibility. Otherwise the value
        /// is written as a field of the pending packet, and the walk then moves on from either the
        /// element or the chosen valid value.
        /// </summary>
        public async Task StoreValorApontadoAsync(string valorApontado, string posicaoElemento, bool isListaFuncoes = false)
        {
            // isListaFuncoes = Elemento em que não há valores válidos explícitos e as funções podem ser múltiplas (Outros)
            if (isListaFuncoes)
            {
                // First throws when no element of the tree has the chosen position.
                _elementoArvoreAtual = _arvoreMacroAtual.ElementosArvore.First(e => e.Posicao == posicaoElemento);
                _visibilidadeAtual = null;
            }
            else
            {
                var idValorValido = string.Empty;
                if (IsApontamentoValorValido())
                {
                    // For a valid-value field, idValorValido is the position of the value matching
                    // both posicaoElemento and valorApontado; with no match it falls back to
                    // posicaoElemento itself, and for a free-text field it stays empty.
                    idValorValido = _campoParaApontar.ValoresValidosElemento.FirstOrDefault(v => v.Posicao == posicaoElemento && v.Valor == valorApontado)?.Posicao;
                    if (string.IsNullOrEmpty(idValorValido))
                    {
                        idValorValido = posicaoElemento;
                    }
                }

                using (var realm = GetRealmInstance())
                {
                    using (var transaction = realm.BeginWrite())
                    {
                        // Fields are appended to the pending packet found here, or to a new one.
                        var apontamento = realm.All<Apontamento>().FirstOrDefault(a => a.StatusApontamento == Constants.APONTAMENTO_PENDENTE);

                        if (apontamento == null)
                        {
                            // IdPacote, DataHora and location are left unset;
                            // PrepararApontamentoParaEnvio fills them when the packet is closed.
                            apontamento = new Apontamento
                            {
                                Id = Guid.NewGuid().ToString(),
                                
                                StatusApontamento = Constants.APONTAMENTO_PENDENTE,
                                CabecalhoPacote = "33",
                                NumeroSerieAVL = _userSessionService.SerialAVL,
                                NumeroSerieMobile = _userSessionService.DeviceId,
                                VersaoArvore = _arvoreMacroAtual.Versao,
                                Crc = _arvoreMacroAtual.Crc,
                                CodigoCliente = string.Empty,
                                Sessao = _apontamentoStatusService.ControleAtual,
                                IdFuncao = _elementoArvoreAtual.Posicao.Substring(0, 2),
                                IdCampo = string.Empty
                            };

                            realm.Add(apontamento, true);
                        }
                        else if (apontamento.IdFuncao != _elementoArvoreAtual.Posicao.Substring(0, 2))
                        {
                            // Se o campo a ser apontado pertence a uma função diferente do pacote anterior apontado então cria um novo pacote.
                            PrepararApontamentoParaEnvio(realm);

                            apontamento = new Apontamento
                            {
                                Id = Guid.NewGuid().ToString(),
                                
                                StatusApontamento = Constants.APONTAMENTO_PENDENTE,
                                CabecalhoPacote = "33",
                                NumeroSerieAVL = _userSessionService.SerialAVL,
                                NumeroSerieMobile = _userSessionService.DeviceId,
                                VersaoArvore = _arvoreMacroAtual.Versao,
                                Crc = _arvoreMacroAtual.Crc,
                                CodigoCliente = string.Empty,
                                Sessao = _apontamentoStatusService.ControleAtual,
                                IdFuncao = _elementoArvoreAtual.Posicao.Substring(0, 2),
                                IdCampo = string.Empty
                            };
                        }

                        // Each answer is a separate field linked to its packet; the packet's field
                        // list is what later becomes ListaCampos in the request.
                        var campoApontamento = new CampoApontamento
                        {
                            Id = Guid.NewGuid().ToString(),
                            IdCampo = _elementoArvoreAtual.Posicao,
                            ValorCampo = valorApontado,
                            IdValorValido = idValorValido,
                            Apontamento = apontamento
                        };

                        realm.Add(campoApontamento, true);

                        transaction.Commit();
                    }
                }

                // For a free-text answer the walk advances from the current element itself.
                if (!IsApontamentoValorValido())
                {
                    await VerificarCamposNaoExecutados(_elementoArvoreAtual);
                    await TratarFlagsPosApontamento(_elementoArvoreAtual);
                    return;
                }

                // For a valid-value answer the walk advances from the chosen value's element, so
                // its own flags and visibility decide what comes next.
                var elementoArvoreSelected = GetRealmInstance().Find<ArvoreMacro>(_arvoreMacroAtual.Id)?.ElementosArvore?
                    .First(e => e.Posicao == idValorValido);

                var elementoArvore = ToElementoArvoreWrapper(elementoArvoreSelected);

                await VerificarCamposNaoExecutados(elementoArvore);
                await TratarFlagsPosApontamento(elementoArvore);
            }

            
        }

        /// <summary>
        /// Reads the wrapper's execution status, which only FinalizarMacro sets to finished.
        /// </summary>
        public async Task<bool> IsMacroFinalizada()
        {
            return _arvoreMacroAtual.StatusExecucaoArvoreMacro == (int)StatusExecucaoArvoreMacro.Finalizada;
        }

        /// <summary>
        /// True when the current element carries MACRO_DESCARGA; false when there is no current
        /// element or it has no flags.
        /// </summary>
        public bool IsApontamentoDescarga()
        {
            return _elementoArvoreAtual?.Flags?.Any(f => f == Constants.MACRO_DESCARGA) == true;
        }

        /// <summary>
        /// Applies an external collection start or end event to the running macro. Unless the
        /// collection status already matches, it updates the status, finds the first valid value
        /// flagged for that event, positions the walk on it and stores its value as if the driver
        /// had chosen it. Returns null when the event is null or unknown, the status already
        /// matches, or no such valid value exists.
        /// </summary>
        public async Task<ElementoArvoreWrapper> RealizarApontamentoEvento(string evento)
        {
            var realm = GetRealmInstance();

            var elementos = realm.Find<ArvoreMacro>(_arvoreMacroAtual.Id)?.ElementosArvore?.ToList();

            ElementoArvore elementoEvento = null;
            if (evento != null)
            {
                switch (evento)
                {
                    case Constants.INICIO_COLETA_EVENT:
                        // The status and last event change even when no matching element is found
                        // below.
                        if (_apontamentoStatusService.StatusColeta != StatusColeta.Coletando)
                        {
                            _apontamentoStatusService.SetLastApontamentoEvento(Constants.INICIO_COLETA_EVENT);
                            _apontamentoStatusService.SetStatusColeta(StatusColeta.Coletando);
                            elementoEvento = elementos.FirstOrDefault(e => e.Flags.Contains(Constants.INICIO_COLETA) && e.TipoElemento == TipoElemento.ValorValido.ToString());
                        }
                        break;
                    case Constants.FIM_COLETA_EVENT:
                        if (_apontamentoStatusService.StatusColeta != StatusColeta.Deslocando)
                        {
                            _apontamentoStatusService.SetLastApontamentoEvento(Constants.FIM_COLETA_EVENT);
                            _apontamentoStatusService.SetStatusColeta(StatusColeta.Deslocando);
                            elementoEvento = elementos.FirstOrDefault(e => e.Flags.Contains(Constants.FIM_COLETA) && e.TipoElemento == TipoElemento.ValorValido.ToString());
                        }
                        break;
                }
            }

            if (elementoEvento == null)
            {
                return null;
            }

            // Valid values hang off their field: for "010302" the current element becomes field
            // "0103" and the visibility is the one at "01".
            if (elementoEvento.TipoElemento == TipoElemento.ValorValido.ToString())
            {
                _elementoArvoreAtual = ToElementoArvoreWrapper(elementos?.Find(e => e.Posicao == elementoEvento.Posicao.Substring(0, 4)));
                var visibilidade = realm.Find<ArvoreMacro>(_arvoreMacroAtual.Id)?.Visibilidades?.FirstOrDefault(v => v.PosicaoVisibilidade == elementoEvento.Posicao.Substring(0, 2));
                var visibilidadeWrapper = ToVisibilidadeWrapper(visibilidade);
                visibilidadeWrapper.RegrasVisibilidade = new List<RegraVisibilidadeWrapper>();
                // The rules are copied only when a visibility was found; otherwise the wrapper
                // keeps an empty list.
                visibilidade?.RegrasVisibilidade.ToList().ForEach(r => { visibilidadeWrapper.RegrasVisibilidade.Add(ToRegraVisibilidadeWrapper(r)); });
                _visibilidadeAtual = visibilidadeWrapper;
            }
            else
            {
                var elemento = elementos?.Find(e => e.Posicao == elementoEvento.Posicao);

                _elementoArvoreAtual = ToElementoArvoreWrapper(elemento);

                var visibilidade = realm.Find<ArvoreMacro>(_arvoreMacroAtual.Id)?.Visibilidades?.FirstOrDefault(v => v.PosicaoVisibilidade == elemento.Posicao);
                var visibilidadeWrapper = ToVisibilidadeWrapper(visibilidade);
                visibilidadeWrapper.RegrasVisibilidade = new List<RegraVisibilidadeWrapper>();
                visibilidade?.RegrasVisibilidade.ToList().ForEach(r => { visibilidadeWrapper.RegrasVisibilidade.Add(ToRegraVisibilidadeWrapper(r)); });
                _visibilidadeAtual = visibilidadeWrapper;
            }

            

            // Saved before the store, which may move the walk further or finish the macro.
            UpdateStatusMacroEmAndamento();

            // Whether this store is handled as a valid-value choice depends on _campoParaApontar
            // left by the last GetElementoParaApontarAsync; when those values do not include the
            // event element, its own position is used as idValorValido.
            await StoreValorApontadoAsync(elementoEvento.Valor, elementoEvento.Posicao);
            return ToElementoArvoreWrapper(elementoEvento);
        }
        #endregion
        /// <summary>
        /// Saves where the run stands so LoadMacroEmAndamento can resume it: tree, element and
        /// visibility by Id, the rule index, and both saved stacks as JSON. The tree, element and
        /// visibility must all be set, since their Ids are read directly.
        /// </summary>
        public void UpdateStatusMacroEmAndamento()
        {
            var statusExecucao = new StatusExecucaoMacroWrapper
            {
                IdArvore = _arvoreMacroAtual.Id,
                IdElementoArvore = _elementoArvoreAtual.Id,
                IdVisibilidade = _visibilidadeAtual.Id,
                IndiceRegraVisibilidade = _indiceRegraVisibilidadeAtual,
                PilhaVisibilidades = JsonConvert.SerializeObject(_visibilidades),
                PilhaRegrasVisibilidades = JsonConvert.SerializeObject(_regrasVisibilidade)
            };

            _apontamentoStatusService.SetStatusExecucaoMacro(statusExecucao);
        }

        #region Private Methods

        /// <summary>
        /// Returns a function-list result when the current visibility has more than one Funcao
        /// rule, with no element and the functions as its values; otherwise null.
        /// </summary>
        private CampoParaApontarWrapper CheckMultiplasFuncoesVisibilidade()
        {
            if (_visibilidadeAtual != null && IsUnicaFuncaoVisibilidade(_visibilidadeAtual))
            {
                var funcoesVisibilidade = GetFuncoesVisibilidade(_visibilidadeAtual).ToList();

                return new CampoParaApontarWrapper
                {
                    ElementoArvore = null,
                    ValoresValidosElemento = funcoesVisibilidade,
                    IsListaFuncoes = true
                };
            }

            return null;
        }

        private bool IsUnicaFuncaoVisibilidade(VisibilidadeWrapper visibilidade)
        {
            // Two or more Funcao rules give true, so one Funcao rule leaves the walk to visit that
            // function normally.
            return visibilidade.RegrasVisibilidade.Count(t => t.TipoElemento == TipoElemento.Funcao.ToString()) > 1;
        }

        private IEnumerable<ElementoArvoreWrapper> GetFuncoesVisibilidade(VisibilidadeWrapper visibilidade)
        {
            var funcoes = new List<ElementoArvoreWrapper>();

            visibilidade.RegrasVisibilidade.Where(r => r.TipoElemento == TipoElemento.Funcao.ToString()).ToList().ForEach(r =>
            {
                // Functions keep the order of their rules; First throws when a rule points to a
                // position missing from the wrapper's elements.
                funcoes.Add(_arvoreMacroAtual.ElementosArvore.First(e => e.Posicao == r.PosicaoVisivel));
            });

            return funcoes;
        }

        /// <summary>
        /// The first call of a run takes the tree's first element without running its pre-store
        /// flags. Later calls reload the visibility when there is none or its rules are used up,
        /// then take the element named by the rule at the current index and run its pre-store
        /// flags. With three rules and an index of 3, the element becomes null.
        /// </summary>
        private async Task LoadProximoElementoMacroAsync()
        {
            if (_elementoArvoreAtual == null)
            {
                _elementoArvoreAtual = _arvoreMacroAtual.ElementosArvore.FirstOrDefault();
            }
            else
            {
                if (_visibilidadeAtual == null || _visibilidadeAtual.RegrasVisibilidade.Count() <= _indiceRegraVisibilidadeAtual)
                {
                    VerificarVisibilidadeElemento(_elementoArvoreAtual);
                }
                _elementoArvoreAtual = BuscarElementoPorVisibilidade();
                await TratarFlagsPreApontamento(_elementoArvoreAtual);
            }
        }

        /// <summary>
        /// Advances one rule at a time until the current element is a Campo to be filled, reloading
        /// the visibility whenever its rules are exhausted. It stops early when no element is left.
        /// Each Campo checked pushes its own visibility, if it has one, onto _visibilidadesCampo.
        /// </summary>
        private async Task CheckIsCampoParaApontarAsync()
        {
            while (!IsCampoParaApontarValor(_elementoArvoreAtual))
            {
                _indiceRegraVisibilidadeAtual++;

                if (_visibilidadeAtual == null || _visibilidadeAtual.RegrasVisibilidade.Count() <= _indiceRegraVisibilidadeAtual)
                {
                    VerificarVisibilidadeElemento(_elementoArvoreAtual);
                }

                _elementoArvoreAtual = BuscarElementoPorVisibilidade();

                if (_elementoArvoreAtual == null)
                {
                    break;
                }

                await TratarFlagsPreApontamento(_elementoArvoreAtual);
            }
        }

        /// <summary>
        /// Reads the packets made ready by PrepararApontamentoParaEnvio; AsEnumerable moves the
        /// mapping out of the Realm query into memory, and ToList copies each one before the realm
        /// is closed.
        /// </summary>
        private IEnumerable<ApontamentoRequest> GetApontamentosToSend(Realm realm)
        {
            return realm.All<Apontamento>()
                .Where(a => a.StatusApontamento == Constants.APONTAMENTO_ATUAL)
                .AsEnumerable()
                .Select(a => 
                {
                    var aptoSend = ToApontamentoRequest(a);
                    aptoSend.ListaCampos = ToCampoApontamentoRequest(a.CamposApontamento.ToList());
                    return aptoSend;
                })
                .ToList();
        }

        /// <summary>
        /// Selects sent packets for the given serial whose DataHora is strictly later than the
        /// start date, copied into requests before the realm is disposed.
        /// </summary>
        private IEnumerable<ApontamentoRequest> GetApontamentosBaixaToSend(DateTime dataInicioBaixa, string serialAvl)
        {
            using (var realm = GetRealmInstance())
            {
                return realm.All<Apontamento>()
                    .Where(a => a.DataHora > dataInicioBaixa && a.StatusApontamento == Constants.APONTAMENTO_ENVIADO && a.NumeroSerieAVL == serialAvl)
                    .AsEnumerable()
                    .Select(a =>
                        {
                            var aptoSend = ToApontamentoRequest(a);
                            aptoSend.ListaCampos = ToCampoApontamentoRequest(a.CamposApontamento.ToList());
                            return aptoSend;
                        })
                    .ToList();
            }
        }

        /// <summary>
        /// False for any element that is not a Campo. For a Campo, its own visibility, if any, is
        /// pushed onto _visibilidadesCampo so the walk can return to it, and the result is true
        /// unless the element carries flag 9.
        /// </summary>
        private bool IsCampoParaApontarValor(ElementoArvoreWrapper elementoArvore)
        {
            if (elementoArvore.TipoElemento != TipoElemento.Campo.ToString())
            {
                return false;
            }

            var visibilidadeElementoSelected = GetRealmInstance().Find<ArvoreMacro>(_arvoreMacroAtual.Id)?
                .Visibilidades?.FirstOrDefault(v => v.PosicaoVisibilidade == elementoArvore.Posicao);

            if (visibilidadeElementoSelected != null)
            {
                var visibilidadeWrapper = ToVisibilidadeWrapper(visibilidadeElementoSelected);
                visibilidadeWrapper.RegrasVisibilidade = new List<RegraVisibilidadeWrapper>();
                foreach (var regraVisibilidade in visibilidadeElementoSelected.RegrasVisibilidade)
                {
                    visibilidadeWrapper.RegrasVisibilidade.Add(ToRegraVisibilidadeWrapper(regraVisibilidade));
                }
                SalvarVisibilidadeCampo(visibilidadeWrapper);
            }

            var isCampoOculto = false;

            foreach (var flag in elementoArvore.Flags)
            {
                if (flag == 9)
                {
                    isCampoOculto = true;
                    break;
                }
            }

            return !isCampoOculto;
        }

        /// <summary>
        /// Returns the element named by the rule at the current index, or null when the index is
        /// out of range or the rule has no position. A position missing from the tree would reach
        /// the mapping as null, which dereferences it.
        /// </summary>
        private ElementoArvoreWrapper BuscarElementoPorVisibilidade()
        {
            var regraVisibilidadeAtual = _visibilidadeAtual.RegrasVisibilidade.ElementAtOrDefault(_indiceRegraVisibilidadeAtual);
            var posicaoProximoElemento = regraVisibilidadeAtual?.PosicaoVisivel;

            if (!string.IsNullOrEmpty(posicaoProximoElemento))
            {
                var elementoArvoreEncontrado = GetRealmInstance().Find<ArvoreMacro>(_arvoreMacroAtual.Id)?
                    .ElementosArvore?.FirstOrDefault(e => e.Posicao == posicaoProximoElemento);
                
                return ToElementoArvoreWrapper(elementoArvoreEncontrado);
            }

            return null;
        }

        private IList<ElementoArvoreWrapper> BuscarValoresValidosElemento(ElementoArvoreWrapper elementoAtual, VisibilidadeWrapper visibilidadeAtual)
        {
            var valoresValidosElemento = new List<ElementoArvoreWrapper>();
            // Valid values of a field sit exactly two digits under its position: for "0103" the
            // pattern accepts "010302" but not "0103", "01030201" or "0204".
            var regraPosicaoComum = $"^{elementoAtual.Posicao}" + @"\d{2}$";

            // Only rules of the current visibility are considered, and each one does its own Realm
            // lookup.
            foreach (var regra in visibilidadeAtual.RegrasVisibilidade)
            {
                var elementoValorValido = GetRealmInstance().Find<ArvoreMacro>(_arvoreMacroAtual.Id)?
                    .ElementosArvore?.FirstOrDefault(e => e.Posicao == regra.PosicaoVisivel);

                if (elementoValorValido != null)
                {
                    if (elementoValorValido.TipoElemento == TipoElemento.ValorValido.ToString() && Regex.IsMatch(elementoValorValido.Posicao, regraPosicaoComum))
                    {
                        valoresValidosElemento.Add(ToElementoArvoreWrapper(elementoValorValido));
                    }
                }
            }

            return valoresValidosElemento;
        }

        private IList<ElementoArvoreWrapper> BuscarValoresValidosDinamicosElemento(string posicaoElemento, int idOperacao)
        {
            // Uses the first dynamic record for this operation and position; with none, or with an
            // empty list, an empty list is returned.
            var valoresValidosDinamicosElemento = GetRealmInstance().All<ValorValidoDinamico>().FirstOrDefault(v => v.IdOperacao == idOperacao && v.PosicaoMacro == posicaoElemento);
            if (valoresValidosDinamicosElemento != null && valoresValidosDinamicosElemento.ValoresValidosDinamicos.Count > 0)
            {
                var valoresValidosWrapper = new List<ElementoArvoreWrapper>();
                foreach(var elemento in valoresValidosDinamicosElemento.ValoresValidosDinamicos)
                {
                    valoresValidosWrapper.Add(ToElementoArvoreWrapper(elemento));
                }
                return valoresValidosWrapper;
            }
            return new List<ElementoArvoreWrapper>();
        }

        /// <summary>
        /// Decides where the walk goes after a store. If a later rule of the current visibility
        /// still names a Campo, the index simply moves one rule on. Otherwise the pending packet is
        /// closed. A valid value then either enters its own visibility, or the walk returns to the
        /// last saved field visibility with the index at 0.
        /// </summary>
        private async Task VerificarCamposNaoExecutados(ElementoArvoreWrapper elemento)
        {
            if (!HasCamposParaExecutar())
            {
                PrepararApontamentoParaEnvio();

                //Caso o elemento apontado for um Valor Valido verifica se ele é a tag de fim
                if (elemento.TipoElemento == TipoElemento.ValorValido.ToString())
                {
                    //Se for a tag de fim não há mais nada a verificar
                    if (elemento.Flags.Contains(9))
                    {
                        return;
                    }

                    //verifica se o Valor Valido tem uma visibilidade de onde deve retornar a execução.
                    var visibilidade = GetRealmInstance().Find<ArvoreMacro>(_arvoreMacroAtual.Id)?
                        .Visibilidades?.FirstOrDefault(v => v.PosicaoVisibilidade == elemento.Posicao);

                    if (visibilidade != null)
                    {
                        VerificarVisibilidadeElemento(elemento);
                        return;
                    }
                }

                //Caso o campo foi vazio ou não tinha nenhuma outro campo
                _visibilidadeAtual = RestaurarVisibilidadeCampo();
                // A null result, as when no field visibility was ever saved, marks the macro
                // corrupt, clears the saved run status and notifies subscribers; the index is
                // still reset below.
                if (_visibilidadeAtual == null)
                {
                    // Altera o status da macro para corrompida
                    _apontamentoStatusService.SetIsMacroCorrompida(true);
                    _apontamentoStatusService.SetStatusExecucaoMacro(null);
                    MessagingCenter.Send<IStatusMacro>(this, "macro_corrompida");
                }

                _indiceRegraVisibilidadeAtual = 0;
            }
            else
            {
                _indiceRegraVisibilidadeAtual = _indiceRegraVisibilidadeAtual + 1;
            }
        }

        /// <summary>
        /// Looks only at rules after the current index: with rules [Campo, ValorValido, Campo] and
        /// index 0 it finds the Campo at 2 and returns true, while at index 2 nothing is left and
        /// it returns false. Rules whose element is not found are skipped.
        /// </summary>
        private bool HasCamposParaExecutar()
        {
            // Verifica se a visibilidade tem todos seus campos apontados
            if (_visibilidadeAtual.RegrasVisibilidade.Count > _indiceRegraVisibilidadeAtual)
            {
                for (int i = _indiceRegraVisibilidadeAtual + 1; i < _visibilidadeAtual.RegrasVisibilidade.Count; i++)
                {
                    var regra = _visibilidadeAtual.RegrasVisibilidade[i];
                    var elemento = GetRealmInstance().Find<ArvoreMacro>(_arvoreMacroAtual.Id)?
                        .ElementosArvore?.FirstOrDefault(e => e.Posicao == regra.PosicaoVisivel);

                    if (elemento != null)
                    {
                        if (elemento.TipoElemento == TipoElemento.Campo.ToString())
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Opens its own realm and transaction around the realm-taking overload, for callers that
        /// are not already inside a write.
        /// </summary>
        private void PrepararApontamentoParaEnvio()
        {
            using (var realm = GetRealmInstance())
            {
                using (var transaction = realm.BeginWrite())
                {
                    PrepararApontamentoParaEnvio(realm);

                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Must run inside an open write transaction on the given realm. It turns the pending
        /// packet into a ready one with the next packet number, the current time and the last known
        /// location, then asks the sync service to send ready packets at once.
        /// </summary>
        private async Task PrepararApontamentoParaEnvio(Realm realm)
        {
            var apontamentoAtual = realm.All<Apontamento>().FirstOrDefault(a => a.StatusApontamento == Constants.APONTAMENTO_PENDENTE);

            var idPacoteApontamento = ObterIdPacoteApontamento();

            // The location service is resolved from the container on each call instead of being
            // injected.
            var locationService = IoCContainer.Instance.Resolve<ILocationService>();

            var lastKnownLocation = locationService.GetLastKnownLocationResult();

            // The location's DateTimeLocation is divided by 1000 before being stored in DataLong.
            var lastKnowDateTimeSeconds = lastKnownLocation.DateTimeLocation / 1000;

            apontamentoAtual.IdPacote = idPacoteApontamento;
            apontamentoAtual.DataHora = DateTime.Now.ToLocalTime();
            // Ready packets are exactly what GetApontamentosToSend selects for
            // PostApontamentoAsync.
            apontamentoAtual.StatusApontamento = Constants.APONTAMENTO_ATUAL;
            apontamentoAtual.Latitude = lastKnownLocation.Lat;
            apontamentoAtual.Longitude = lastKnownLocation.Lon;
            apontamentoAtual.DataLong = lastKnowDateTimeSeconds;

            realm.Add(apontamentoAtual, true);

            _requestSyncService.ExecuteNow(RequestSyncType.SendApontamentosRequest);
        }

        /// <summary>
        /// Advances the stored packet counter and returns the new number, keeping it between 1 and
        /// 255: "254" gives 255, "255" gives 256 which becomes 1, and an empty counter gives 1. A
        /// counter that is not a number makes int.Parse throw.
        /// </summary>
        private int ObterIdPacoteApontamento()
        {
            var contadorApontamento = _apontamentoStatusService.ContadorApontamentos;

            if (string.IsNullOrEmpty(contadorApontamento))
            {
                contadorApontamento = "0";
            }

            var idPacoteApontamento = int.Parse(contadorApontamento) + 1;

            if (idPacoteApontamento > 255)
            {
                idPacoteApontamento = 1;
            }

            _apontamentoStatusService.SetContadorApontamentos(idPacoteApontamento.ToString());

            return idPacoteApontamento;
        }

        private bool IsApontamentoValorValido()
        {
            // True when the last result offered at least one valid value; false for free text,
            // function lists without values, or before any result.
            return _campoParaApontar?.ValoresValidosElemento?.Any() == true;
        }

        /// <summary>
        /// Stores a value from the control helper in the current element and then asks for the next
        /// element.
        /// </summary>
        private async Task ApontarCampoControle()
        {
            await StoreValorApontadoAsync(_controleHelper.GerarCampoControle(), _elementoArvoreAtual.Posicao);
            await GetElementoParaApontarAsync();
        }

        /// <summary>
        /// Fills an element without the driver when one of its flags names a known source, checking
        /// the flags in a fixed order where the first match decides. True means a value was stored
        /// and the caller must move on; false means the driver must answer. Ticket fields need
        /// TicketPesagem, and the sector field needs a sector code in the session.
        /// </summary>
        public async Task<bool> HasStatusEspecial(ElementoArvoreWrapper elementoArvore)
        {
            // The session driver's registration is used unless the element is also flagged for a
            // driver change, which leaves it to the driver.
            if (IsApontamentoMatricula(elementoArvore) && !IsApontamentoTrocaMotorista(elementoArvore))
            {
                await StoreValorApontadoAsync(_userSessionService.Motorista.Matricula, elementoArvore.Posicao);
                return true;
            }
            if (IsApontamentoSetor(elementoArvore))
            {
                if (!string.IsNullOrEmpty(_userSessionService.CodigoSetorMacro))
                {
                    string setorConsulta;
                    // A sector code already as long as the mask is used as is.
                    if (_userSessionService.CodigoSetorMacro.Length == elementoArvore.Mascara.Length)
                    {
                        setorConsulta = _userSessionService.CodigoSetorMacro;
                    }
                    else
                    {
                        // Takes the last mask-length characters before any trailing whitespace:
                        // with a mask of length 3, "12345" gives "345". A code shorter than the
                        // mask does not match, and an empty string is stored.
                        setorConsulta = Regex.Match(_userSessionService.CodigoSetorMacro, "(.{" + elementoArvore.Mascara.Length + "})\\s*$").ToString();
                    }
                    await StoreValorApontadoAsync(setorConsulta, elementoArvore.Posicao);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            if (IsApontamentoDescarga(elementoArvore))
            {
                if (TicketPesagem != null)
                {
                    await StoreValorApontadoAsync(TicketPesagem.DataHoraInicio.ToString(), elementoArvore.Posicao);
                    return true;
                }
                return false;
            }
            if (IsApontamentoPeso(elementoArvore))
            {
                if (TicketPesagem != null)
                {
                    await StoreValorApontadoAsync(TicketPesagem.PesoLiquido.ToString(), elementoArvore.Posicao);
                    return true;
                }
                return false;
            }
            if (IsApontamentoNumTicket(elementoArvore))
            {
                if (TicketPesagem != null)
                {
                    await StoreValorApontadoAsync(TicketPesagem.NumeroTicket.ToString(), elementoArvore.Posicao);
                    return true;
                }
                return false;
            }
            if (IsApontamentoAterro(elementoArvore))
            {
                if (TicketPesagem != null)
                {
                    await StoreValorApontadoAsync(TicketPesagem.Aterro.ToString(), elementoArvore.Posicao);
                    return true;
                }
                return false;
            }
            if (IsApontamentoFimDescarga(elementoArvore))
            {
                if (TicketPesagem != null)
                {
                    await StoreValorApontadoAsync(TicketPesagem.DataHoraFim.ToString(), elementoArvore.Posicao);
                    return true;
                }
                return false;
            }
            if (IsApontamentoColetores(elementoArvore))
            {
                // With no collectors at construction the driver answers; once a non-empty list has
                // been used up, "0" is stored instead.
                if (SemColetores)
                {
                    return false;
                }
                if (Coletores.Count() != 0)
                {
                    // Collectors are used in order, one per element: with two collectors, the
                    // first two elements get them and a third gets "0".
                    var coletor = Coletores[0];
                    await StoreValorApontadoAsync(coletor, elementoArvore.Posicao);
                    Coletores.Remove(coletor);
                    return true;
                }

                await StoreValorApontadoAsync("0", elementoArvore.Posicao);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ends the run: marks the wrapper finished, clears the position so a later run starts from
        /// the first element, clears the corrupt flag and saved run status, and notifies
        /// subscribers with "macro_finalizada".
        /// </summary>
        private void FinalizarMacro()
        {
            _arvoreMacroAtual.StatusExecucaoArvoreMacro = (int)StatusExecucaoArvoreMacro.Finalizada;
            _elementoArvoreAtual = null;
            _visibilidadeAtual = null;
            _apontamentoStatusService.SetIsMacroFinalizada(true);
            _apontamentoStatusService.SetIsMacroCorrompida(false);
            _apontamentoStatusService.SetStatusExecucaoMacro(null);
            _analyticsService.RegisterEvent("Macro finalizada");
            MessagingCenter.Send<IStatusMacro>(this, "macro_finalizada");
        }

        /// <summary>
        /// When the element owns a visibility, that is, one whose PosicaoVisibilidade equals the
        /// element's position, the index returns to 0 and VerificarFlagsVisibilidade builds the new
        /// current visibility from it; otherwise the index moves to the next rule of the current
        /// visibility.
        /// </summary>
        private void VerificarVisibilidadeElemento(ElementoArvoreWrapper elementoArvore)
        {
            var visibilidadeElemento = GetRealmInstance().Find<ArvoreMacro>(_arvoreMacroAtual.Id)?
                .Visibilidades?
                .FirstOrDefault(v => v.PosicaoVisibilidade == elementoArvore.Posicao);

            if (visibilidadeElemento != null)
            {
                _indiceRegraVisibilidadeAtual = 0;
                var visibilidadeWrapper = ToVisibilidadeWrapper(visibilidadeElemento);
                visibilidadeWrapper.RegrasVisibilidade = new List<RegraVisibilidadeWrapper>();
                foreach (var regraVisibilidade in visibilidadeElemento.RegrasVisibilidade)
                {
                    visibilidadeWrapper.RegrasVisibilidade.Add(ToRegraVisibilidadeWrapper(regraVisibilidade));
                }
                VerificarFlagsVisibilidade(visibilidadeWrapper);
            }
            else
            {
                _indiceRegraVisibilidadeAtual++;
            }
        }

        /// <summary>
        /// Builds the new current visibility from the one just entered, applying its flags in
        /// order: save, restore, clear. The rules are then copied into a fresh visibility, starting
        /// just past the valid value that owns it when it hangs off one. Visible rules are added
        /// and invisible ones removed. If the visibility's position is not found in the tree, the
        /// new visibility keeps an empty rule list.
        /// </summary>
        private void VerificarFlagsVisibilidade(VisibilidadeWrapper visibilidadeElemento)
        {
            if (visibilidadeElemento.SalvarVisibilidadeAtual)
            {
                // The object and its rule list are pushed separately: clearing for
                // NovaVisibilidade below replaces the rules of this same object, while the rule
                // stack still holds the original list.
                SalvarVisibilidadeAtual(_visibilidadeAtual);
                SalvarRegrasVisibilidadeAtual(_visibilidadeAtual.RegrasVisibilidade);

                // Saved right after the push so a resumed run sees the saved stacks.
                UpdateStatusMacroEmAndamento();
            }

            if (visibilidadeElemento.RestaurarVisibilidadeAnterior)
            {
                // When the popped visibility has no rules of its own, the popped rule list becomes
                // the rule list of the visibility being entered, so the copy loop below walks the
                // restored rules.
                var visibilidade = RestaurarVisibilidadeAnterior();
                if (visibilidade != null)
                {
                    var regrasAnteriores = RestaurarRegrasVisibilidadeAnterior();
                    if (visibilidade.RegrasVisibilidade == null || visibilidade.RegrasVisibilidade.Count == 0)
                    {
                        visibilidade.RegrasVisibilidade = regrasAnteriores;
                        visibilidadeElemento.RegrasVisibilidade = visibilidade.RegrasVisibilidade;
                        _visibilidadeAtual = visibilidadeElemento;
                    }
                }
                else
                {
                    // With nothing saved, the visibility being entered takes over the rules of the
                    // current visibility.
                    visibilidadeElemento.RegrasVisibilidade = _visibilidadeAtual.RegrasVisibilidade;
                }

                UpdateStatusMacroEmAndamento();
            }

            if (visibilidadeElemento.NovaVisibilidade && _visibilidadeAtual != null)
            {
                _visibilidadeAtual.RegrasVisibilidade = new List<RegraVisibilidadeWrapper>();
            }

            if (_visibilidadeAtual == null)
            {
                _visibilidadeAtual = new VisibilidadeWrapper();
            }

            // Whatever the steps above assigned, the current visibility is replaced here by a copy
            // with an empty rule list, filled only by the loop below.
            _visibilidadeAtual = ToNovaVisibilidade(visibilidadeElemento);

            var indexRegraVisibilidade = 0;
            var elemento = GetRealmInstance().Find<ArvoreMacro>(_arvoreMacroAtual.Id)?
                .ElementosArvore?.FirstOrDefault(e => e.Posicao == visibilidadeElemento.PosicaoVisibilidade);

            if (elemento != null)
            {
                if (elemento.TipoElemento == TipoElemento.ValorValido.ToString())
                {
                    // When the visibility hangs off a valid value and its first ValorValido rule
                    // names that same value, copying starts after that rule: rules [self, R1, R2
                    // invisible] start at R1, and the result is [R1].
                    var regraValidaOpcional = visibilidadeElemento.RegrasVisibilidade.FirstOrDefault(r => r.TipoElemento == TipoElemento.ValorValido.ToString());

                    if (regraValidaOpcional?.PosicaoVisivel == elemento.Posicao)
                    {
                        indexRegraVisibilidade = visibilidadeElemento.RegrasVisibilidade.IndexOf(regraValidaOpcional) + 1;
                    }
                }

                // ElementAt throws when the visibility has no rules or the start index is past its
                // last rule.
                var regraVisibilidade = visibilidadeElemento.RegrasVisibilidade.ElementAt(indexRegraVisibilidade);

                do
                {
                    if (regraVisibilidade.Invisivel == false)
                    {
                        _visibilidadeAtual.RegrasVisibilidade.Add(regraVisibilidade);
                    }
                    else if (_visibilidadeAtual.RegrasVisibilidade.Contains(regraVisibilidade))
                    {
                        _visibilidadeAtual.RegrasVisibilidade.Remove(regraVisibilidade);
                    }

                    indexRegraVisibilidade++;

                    regraVisibilidade = visibilidadeElemento.RegrasVisibilidade.Count > indexRegraVisibilidade ? visibilidadeElemento.RegrasVisibilidade.ElementAt(indexRegraVisibilidade) : null;
                } while (regraVisibilidade != null);
            }
        }

        /// <summary>
        /// The stack is created on first use; the same object is pushed, so later changes to it
        /// show in the saved entry.
        /// </summary>
        private void SalvarVisibilidadeAtual(VisibilidadeWrapper visibilidade)
        {
            if (_visibilidades == null)
            {
                _visibilidades = new Stack<VisibilidadeWrapper>();
            }

            _visibilidades.Push(visibilidade);
        }

        /// <summary>
        /// Pushed together with SalvarVisibilidadeAtual, which keeps both stacks at the same depth.
        /// </summary>
        private void SalvarRegrasVisibilidadeAtual(IList<RegraVisibilidadeWrapper> regras)
        {
            if (_regrasVisibilidade == null)
            {
                _regrasVisibilidade = new Stack<IList<RegraVisibilidadeWrapper>>();
            }

            _regrasVisibilidade.Push(regras);
        }

        /// <summary>
        /// An empty or missing stack gives null instead of throwing.
        /// </summary>
        private VisibilidadeWrapper RestaurarVisibilidadeAnterior()
        {
            if (_visibilidades == null || _visibilidades.Count <= 0)
            {
                return null;
            }

            return _visibilidades.Pop();
        }

        private IList<RegraVisibilidadeWrapper> RestaurarRegrasVisibilidadeAnterior()
        {
            // Called only after a successful pop of _visibilidades, and the two stacks are pushed
            // and restored together, so a saved rule list is there.
            return _regrasVisibilidade?.Pop();
        }

        /// <summary>
        /// Each visible Campo with a visibility adds one entry, and VerificarCamposNaoExecutados
        /// removes one when a visibility has no Campo left.
        /// </summary>
        private void SalvarVisibilidadeCampo(VisibilidadeWrapper visibilidadeCampo)
        {
            if (_visibilidadesCampo == null)
            {
                _visibilidadesCampo = new Stack<VisibilidadeWrapper>();
            }

            _visibilidadesCampo.Push(visibilidadeCampo);
        }

        private VisibilidadeWrapper RestaurarVisibilidadeCampo()
        {
            return _visibilidadesCampo?.Pop();
        }

        /// <summary>
        /// Runs before an element is offered; flag 9 stores a control value for it and other flags
        /// are ignored here.
        /// </summary>
        private async Task TratarFlagsPreApontamento(ElementoArvoreWrapper elemento)
        {
            foreach (var flag in elemento.Flags)
            {
                switch (flag)
                {
                    case 9:
                        ApontarCampoControle();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Runs after a store for the element the walk advances from. Flag 9 on a valid value ends
        /// the run. Collection start and end flags on a valid value switch the collection status
        /// and broadcast it, unless it already matches. Flag 22 sets IsInicioDescarga, and all
        /// flags are handled in list order.
        /// </summary>
        private async Task TratarFlagsPosApontamento(ElementoArvoreWrapper elemento)
        {
            foreach (var flag in elemento.Flags)
            {
                switch (flag)
                {
                    case 9:
                        if (elemento.TipoElemento == TipoElemento.ValorValido.ToString())
                        {
                            FinalizarMacro();
                        }
                        break;

                    case Constants.INICIO_COLETA:
                        if (elemento.TipoElemento == TipoElemento.ValorValido.ToString() && _apontamentoStatusService.StatusColeta != StatusColeta.Coletando)
                        {
                            _apontamentoStatusService.SetLastApontamentoEvento(Constants.INICIO_COLETA_EVENT);
                            _apontamentoStatusService.SetStatusColeta(StatusColeta.Coletando);
                            _broadcastSenderService.SendInicioColetaBroadcast();
                        }
                        break;

                    case Constants.FIM_COLETA:
                        if (elemento.TipoElemento == TipoElemento.ValorValido.ToString() && _apontamentoStatusService.StatusColeta != StatusColeta.Deslocando)
                        {
                            _apontamentoStatusService.SetLastApontamentoEvento(Constants.FIM_COLETA_EVENT);
                            _apontamentoStatusService.SetStatusColeta(StatusColeta.Deslocando);
                            _broadcastSenderService.SendFimColetaBroadcast();
                        }
                        break;

                    case 22:
                        this.IsInicioDescarga = true;
                        break;

                    default:
                        break;
                }
            }
        }

        /**
         * VERIFICAÇÃO DE FLAGS ESPECIAIS
         */
        private bool IsApontamentoMatricula(ElementoArvoreWrapper elementoArvore)
        {
            // This helper and those below return false for a null element or null flags.
            return elementoArvore?.Flags?.Any(f => f == Constants.MACRO_MATRICULA) ?? false;
        }
        private bool IsApontamentoTrocaMotorista(ElementoArvoreWrapper elementoArvore)
        {
            return elementoArvore?.Flags?.Any(f => f == Constants.MACRO_TROCA_MOTORISTA) ?? false;
        }
        private bool IsApontamentoSetor(ElementoArvoreWrapper elementoArvore)
        {
            return elementoArvore?.Flags?.Any(f => f == Constants.MACRO_SETOR) ?? false;
        }
        private bool IsApontamentoDescarga(ElementoArvoreWrapper elementoArvore)
        {
            return elementoArvore?.Flags?.Any(f => f == Constants.MACRO_DESCARGA) ?? false;
        }
        private bool IsApontamentoPeso(ElementoArvoreWrapper elementoArvore)
        {
            return elementoArvore?.Flags?.Any(f => f == Constants.DESCARGA_PESO) ?? false;
        }
        private bool IsApontamentoNumTicket(ElementoArvoreWrapper elementoArvore)
        {
            return elementoArvore?.Flags?.Any(f => f == Constants.DESCARGA_TICKET) ?? false;
        }
        private bool IsApontamentoAterro(ElementoArvoreWrapper elementoArvore)
        {
            return elementoArvore?.Flags?.Any(f => f == Constants.DESCARGA_ATERRO) ?? false;
        }
        private bool IsApontamentoFimDescarga(ElementoArvoreWrapper elementoArvore)
        {
            return elementoArvore?.Flags?.Any(f => f == Constants.DESCARGA_FIM_TICKET) ?? false;
        }
        private bool IsApontamentoColetores(ElementoArvoreWrapper elementoArvore)
        {
            return elementoArvore?.Flags?.Any(f => f == Constants.MACRO_COLETORES) ?? false;
        }

        /// <summary>
        /// Only identity, operation, checksum and version are copied; StatusArvoreMacro is not
        /// assigned, so an upsert with update true writes the model's default status over a stored
        /// one.
        /// </summary>
        private ArvoreMacro ToArvoreMacro(ArvoreMacroResult arvoreMacroResult) => new ArvoreMacro
        {
            Id = arvoreMacroResult.Id,
            CodigoOperacao = arvoreMacroResult.CodigoOperacao,
            Crc = arvoreMacroResult.Crc,
            Versao = arvoreMacroResult.Versao,
        };

        /// <summary>
        /// Enums are kept as strings, missing sizes and status become 0, and flags are added by the
        /// caller.
        /// </summary>
        private ElementoArvore ToElementoArvore(ElementoArvoreResult elementoArvoreResult) => new ElementoArvore
        {
            Id = elementoArvoreResult.Id,
            CodigoMacro = elementoArvoreResult.CodigoMacro,
            Posicao = elementoArvoreResult.Posicao,
            TipoElemento = elementoArvoreResult.TipoElemento.ToString(),
            Descricao = elementoArvoreResult.Descricao,
            DescricaoAtividade = elementoArvoreResult.DescricaoAtividade,
            TipoDado = elementoArvoreResult.TipoDado.ToString(),
            Mascara = elementoArvoreResult.Mascara,
            ValorDefault = elementoArvoreResult.ValorDefault,
            TamanhoMinimo = elementoArvoreResult.TamanhoMinimo ?? 0,
            Valor = elementoArvoreResult.Valor,
            Status = elementoArvoreResult.Status ?? 0,
            Extra = elementoArvoreResult.Extra
        };

        /// <summary>
        /// Rules are added separately, linked back through RegraVisibilidade.Visibilidade.
        /// </summary>
        private Visibilidade ToVisibilidade(VisibilidadeResult visibilidadeResult) => new Visibilidade
        {
            Id = visibilidadeResult.Id,
            PosicaoVisibilidade = visibilidadeResult.PosicaoVisibilidade,
            NovaVisibilidade = visibilidadeResult.NovaVisibilidade,
            SalvarVisibilidadeAtual = visibilidadeResult.SalvarVisibilidadeAtual,
            RestaurarVisibilidadeAnterior = visibilidadeResult.RestaurarVisibilidadeAnterior,
            VisibilidadeComplementar = visibilidadeResult.VisibilidadeComplementar
        };

        /// <summary>
        /// The caller sets TipoElementoRegra from the downloaded elements.
        /// </summary>
        private RegraVisibilidade ToRegraVisibilidade(RegraVisibilidadeResult regraVisibilidadeResult) => new RegraVisibilidade
        {
            Id = regraVisibilidadeResult.Id,
            PosicaoVisivel = regraVisibilidadeResult.PosicaoVisivel,
            Invisivel = regraVisibilidadeResult.Invisivel
        };

        /// <summary>
        /// Status, elements and visibilities are left for the caller to fill.
        /// </summary>
        private ArvoreMacroWrapper ToArvoreMacroWrapper(ArvoreMacro arvoreMacro) => new ArvoreMacroWrapper
        {
            Id = arvoreMacro.Id,
            CodigoOperacao = arvoreMacro.CodigoOperacao,
            Crc = arvoreMacro.Crc,
            Versao = arvoreMacro.Versao
        };

        /// <summary>
        /// Flags are copied with ToList, so the wrapper keeps them after the realm that produced
        /// the element is closed.
        /// </summary>
        private ElementoArvoreWrapper ToElementoArvoreWrapper(ElementoArvore elementoArvore) => new ElementoArvoreWrapper
        {
            Id = elementoArvore.Id,
            CodigoMacro = elementoArvore.CodigoMacro,
            Descricao = elementoArvore.Descricao,
            DescricaoAtividade = elementoArvore.DescricaoAtividade,
            Extra = elementoArvore.Extra,
            Flags = elementoArvore.Flags.ToList(),
            Mascara = elementoArvore.Mascara,
            Posicao = elementoArvore.Posicao,
            Status = elementoArvore.Status,
            TamanhoMinimo = elementoArvore.TamanhoMinimo,
            TipoDado = elementoArvore.TipoDado,
            TipoElemento = elementoArvore.TipoElemento,
            Valor = elementoArvore.Valor,
            ValorDefault = elementoArvore.ValorDefault
        };

        private VisibilidadeWrapper ToVisibilidadeWrapper(Visibilidade visibilidade) => new VisibilidadeWrapper
        {
            Id = visibilidade.Id,
            NovaVisibilidade = visibilidade.NovaVisibilidade,
            PosicaoVisibilidade = visibilidade.PosicaoVisibilidade,
            RestaurarVisibilidadeAnterior = visibilidade.RestaurarVisibilidadeAnterior,
            SalvarVisibilidadeAtual = visibilidade.SalvarVisibilidadeAtual,
            VisibilidadeComplementar = visibilidade.VisibilidadeComplementar
        };

        /// <summary>
        /// The rule type saved at download becomes the wrapper's TipoElemento, which the walk uses
        /// to spot Funcao, Campo and ValorValido rules.
        /// </summary>
        private RegraVisibilidadeWrapper ToRegraVisibilidadeWrapper(RegraVisibilidade regraVisibilidade) => new RegraVisibilidadeWrapper
        {
            Id = regraVisibilidade.Id,
            Invisivel = regraVisibilidade.Invisivel,
            PosicaoVisivel = regraVisibilidade.PosicaoVisivel,
            TipoElemento = regraVisibilidade.TipoElementoRegra
        };

        /// <summary>
        /// Copies the visibility settings but starts with an empty rule list, which
        /// VerificarFlagsVisibilidade fills rule by rule.
        /// </summary>
        private VisibilidadeWrapper ToNovaVisibilidade(VisibilidadeWrapper visibilidadeElementoAtual) => new VisibilidadeWrapper
        {
            Id = visibilidadeElementoAtual.Id,
            NovaVisibilidade = visibilidadeElementoAtual.NovaVisibilidade,
            PosicaoVisibilidade = visibilidadeElementoAtual.PosicaoVisibilidade,
            RegrasVisibilidade = new List<RegraVisibilidadeWrapper>(),
            RestaurarVisibilidadeAnterior = visibilidadeElementoAtual.RestaurarVisibilidadeAnterior,
            SalvarVisibilidadeAtual = visibilidadeElementoAtual.SalvarVisibilidadeAtual,
            VisibilidadeComplementar = visibilidadeElementoAtual.VisibilidadeComplementar
        };

        private ConsultaMacroWrapper ToConsultaMacroWrapper(ConsultaMacroResult consultaMacro) => new ConsultaMacroWrapper
        {
            Id = consultaMacro.Id,
            Campo = consultaMacro.Campo,
            ChamadaFuncao = consultaMacro.ChamadaFuncao,
            Retorno = consultaMacro.Retorno,
            Valido = consultaMacro.Valido,
            Parametros = consultaMacro.Parametros
        };

        /// <summary>
        /// DataHora is sent as local time text, the coordinates as nullable floats, and ListaCampos
        /// is set by the caller.
        /// </summary>
        private ApontamentoRequest ToApontamentoRequest(Apontamento apontamento) => new ApontamentoRequest
        {
            Id = apontamento.Id,
            CabecalhoPacote = apontamento.CabecalhoPacote,
            CodigoCliente = apontamento.CodigoCliente,
            ConsumoAbsoluto = apontamento.ConsumoAbsoluto,
            Crc = apontamento.Crc,
            DataHora = apontamento.DataHora.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss"),
            Hodometro = apontamento.Hodometro,
            Horimetro = apontamento.Horimetro,
            IdCampo = apontamento.IdCampo,
            IdFuncao = apontamento.IdFuncao,
            IdPacote = apontamento.IdPacote,
            Latitude = (float?)apontamento.Latitude,
            Longitude = (float?)apontamento.Longitude,
            NumeroSerieAVL = apontamento.NumeroSerieAVL,
            NumeroSerieMobile = apontamento.NumeroSerieMobile,
            Sessao = apontamento.Sessao,
            VersaoArvore = apontamento.VersaoArvore,
            DataLong = apontamento.DataLong
        };

        /// <summary>
        /// Fields keep the order of the given list.
        /// </summary>
        private List<CampoApontamentoRequest> ToCampoApontamentoRequest(List<CampoApontamento> campos) => campos
            .Select(c => new CampoApontamentoRequest
            {
                Id = c.Id,
                IdCampo = c.IdCampo,
                IdValorValido = c.IdValorValido,
                Status = c.Status,
                ValorCampo = c.ValorCampo
            }).ToList();
        #endregion
    }
}
