/*
 * Holds the extra trip's time and two-digit line number and validates them for the page. On
 * confirm it writes the schedules fetched at construction and the trip's date-time into the
 * session, then opens the summary with a cleared back stack. Schedules are looked up once, from
 * the session's service codes and line direction as they were when the view model was built.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.OpAssist.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Triip
{
    public class HorarioExtraViewModel : BaseViewModel
    {
        private readonly ISessionService _sessionService;
        private readonly Services.INavigationService _navigationService;
        private readonly string[] _programacoes;

        private string _horario;
        public string Horario { get => _horario; set => SetProperty(ref _horario, value); }

        private string _numeroLinha;
        public string NumeroLinha { get => _numeroLinha; set => SetProperty(ref _numeroLinha, value); }

        public ICommand ConfirmClickCommand { get; }

        public HorarioExtraViewModel(
            ISessionService sessionService,
            Services.INavigationService navigationService,
            IHoraExtraService horaExtraService) : base(Resource.HorarioTitle)
        {
            _sessionService = sessionService;
            _navigationService = navigationService;
            _programacoes = horaExtraService.GetProgramacoes(_sessionService.ServicosCodigo, _sessionService.SentidoLinha.Value);

            ConfirmClickCommand = new Command(async () => await ExecuteConfirmClickCommand());
        }

        protected async Task ExecuteConfirmClickCommand()
        {
            // The extra trip's schedules replace those an earlier trip or choice left in the
            // session (a started trip keeps its own copy).
            var programacoes = new System.Collections.Generic.List<string>();
            programacoes.AddRange(_programacoes);
            _sessionService.SetProgramacoesEmEdicaoCodigo(programacoes.ToArray());

            // Example: "14:30" becomes today's local midnight plus 14h30. Because Date has
            // unspecified kind, ToUniversalTime treats it as local, so at UTC-3 it is stored as
            // 17:30 UTC.
            var horario = DateTimeOffset.Now.Date;
            // Throws on input that is not valid, so it depends on the page gating the command with
            // CamposValidos.
            var timeSpan = TimeSpan.ParseExact(Horario, @"hh\:mm", null);
            horario = horario.Add(timeSpan).ToUniversalTime();
            _sessionService.SetDataHoraViagem(horario, NumeroLinha);

            await _navigationService.NavigateAndClearBackStackAsync<ResumoBusViewModel>();
        }

        public bool CamposValidos() => HorarioValido() && NumeroLinhaValido();

        private bool HorarioValido() => TimeSpan.TryParseExact(Horario, @"hh\:mm", null, out _);

        /// <summary>
        /// "07" passes; "7" fails on length; "00" and "-1" fail the range; null fails because the
        /// null length never equals 2.
        /// </summary>
        private bool NumeroLinhaValido() => NumeroLinha?.Length == 2 && int.TryParse(NumeroLinha, out var numero)
            && numero >= 1 && numero <= 99;
    }
}
