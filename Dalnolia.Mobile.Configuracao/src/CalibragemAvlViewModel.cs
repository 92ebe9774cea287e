/*
 * Drives AVL calibration in two steps: the odometer reading is confirmed first, then hour-meter
 * readings are validated before the OpAssist home opens. Each reading is parsed from the bound
 * text and stamped with the time of the last known location. Validation accepts the reading
 * outright when the base calibration is older than one hour, or on the second attempt. Otherwise
 * it compares the reading with the base hour-meter and stays on the page with an alert when the
 * reading exceeds the base by more than two.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;
using Dalnolia.Mobile.Services;
using Dalnolia.Mobile.Shared;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Configuracao
{
    public class CalibragemAvlViewModel : BaseViewModel
    {
        private string _hodometro = string.Empty;
        private string _horimetro = string.Empty;

        /// <summary>
        /// Becomes true only after a successful odometer confirmation and is never set back to
        /// false in this class.
        /// </summary>
        private bool _hodometroInserido;

        private const int VALIDADE_CALIBRACAO_BASE = 1; // Hora(s)
        private const int DIVERGENCIA_MAXIMA_HORIMETRO = 2; // Hora(s)

        private readonly IOpAssistUserSessionService _userSessionService;
        private readonly ILocationService _locationService;
        private readonly IHomeSharedService _homeService;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Counts every validation attempt for the life of this view model and is never reset, so
        /// only the exact value 2 takes the lenient path.
        /// </summary>
        private int tentativasValidacao;

        public string Hodometro
        {
            get => _hodometro;
            set => SetProperty(ref _hodometro, value);
        }

        public string Horimetro
        {
            get => _horimetro;
            set => SetProperty(ref _horimetro, value);
        }

        public bool HodometroInserido
        {
            get => _hodometroInserido;
            set => SetProperty(ref _hodometroInserido, value);
        }

        private CalibracaoAvlBaseWrapper CalibracaoAvlBase { get; } = new CalibracaoAvlBaseWrapper();
        /// <summary>
        /// Starting from an empty sequence lets the first Append work without a null check.
        /// </summary>
        private CalibracaoAvlInputWrapper CalibracaoAvlInput { get; } = new CalibracaoAvlInputWrapper { HorimetrosLidos = Enumerable.Empty<HorimetroWrapper>() };

        public ICommand ConfirmarHodometroCommand { get; }
        public ICommand ValidarHorimetroCommand { get; }
        
        public CalibragemAvlViewModel(IOpAssistUserSessionService userSessionService,
                                      ILocationService locationService,
                                      IHomeSharedService homeService,
                                      IDialogService dialogService) : base(ConfiguracaoResource.CalibragemAvlTitle)
        {
            _userSessionService = userSessionService;
            _locationService = locationService;
            _homeService = homeService;
            _dialogService = dialogService;

            ConfirmarHodometroCommand = new Command(ExecuteConfirmarHodometroCommand);
            ValidarHorimetroCommand = new Command(async () => await ExecuteValidarHorimetroCommandAsync());
        }


        public override Task InitializeAsync() => base.InitializeAsync();

        /// <summary>
        /// long.Parse throws on empty or non-numeric text; in that case the wrapper is not set and
        /// HodometroInserido stays false.
        /// </summary>
        protected void ExecuteConfirmarHodometroCommand()
        {
            CalibracaoAvlInput.HodometroLido = new HodometroWrapper()
            {
                HodometroLido = long.Parse(Hodometro),
                DataLeitura = _locationService.GetLastKnownLocationResult().DateTimeLocation
            };

            HodometroInserido = true;
        }

        protected async Task ExecuteValidarHorimetroCommandAsync()
        {
            // Incremented before any check, so the first call sees 1 and the second sees 2.
            tentativasValidacao = tentativasValidacao + 1;
            

            // TimeSpan.TotalHours counts the whole elapsed time, days included; the value
            // must exceed 1.
            if ((DateTimeOffset.Now - CalibracaoAvlBase.DataRegistro).TotalHours > VALIDADE_CALIBRACAO_BASE)
            {
                // Append returns a new sequence, so its result must be assigned back; the stored
                // sequence grows by one reading on each attempt that gets this far.
                CalibracaoAvlInput.HorimetrosLidos = CalibracaoAvlInput.HorimetrosLidos.Append(new HorimetroWrapper()
                {
                    HorimetroLido = long.Parse(Horimetro),
                    DataLeitura = _locationService.GetLastKnownLocationResult().DateTimeLocation
                });
            }
            else
            {
                // Within the validity hour, the second attempt is accepted without the divergence
                // check.
                if (tentativasValidacao == 2)
                {
                    CalibracaoAvlInput.HorimetrosLidos = CalibracaoAvlInput.HorimetrosLidos.Append(new HorimetroWrapper()
                    {
                        HorimetroLido = long.Parse(Horimetro),
                        DataLeitura = _locationService.GetLastKnownLocationResult().DateTimeLocation
                    });
                }
                else
                {

                    // The reading is recorded before the check, so a rejected reading still stays
                    // in HorimetrosLidos.
                    CalibracaoAvlInput.HorimetrosLidos = CalibracaoAvlInput.HorimetrosLidos.Append(new HorimetroWrapper()
                    {
                        HorimetroLido = long.Parse(Horimetro),
                        DataLeitura = _locationService.GetLastKnownLocationResult().DateTimeLocation
                    });

                    // Only a reading above the base can fail: with base 1000, a reading of 1003
                    // gives 3 > 2 and is rejected, 1002 passes, and any reading below the base
                    // also passes.
                    if ((long.Parse(Horimetro) - CalibracaoAvlBase.HorimetroBase) > DIVERGENCIA_MAXIMA_HORIMETRO)
                    {
                        await _dialogService.AlertAsync(ConfiguracaoResource.HorimetroInvalidoTitle, ConfiguracaoResource.HorimetroInvalidoMessage, SharedResource.DefaultOk);
                        return;
                    }
                }
            }

            // Reached for every accepted reading; the rejected branch returns before it.
            await _homeService.OpenHomeOpAssistAsync();
        }


    }

    
}
