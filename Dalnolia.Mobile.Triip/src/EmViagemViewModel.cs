/*
 * Drives the in-trip screen. It loads the trip list through the trip service, shows the current
 * time and exposes commands to pause and to open chat. The clock is set once in the constructor
 * and then refreshed every second by a device timer. That timer returns true, so it repeats
 * indefinitely. Pausing navigates to the stop-reason screen, and chat is handed to the home shared
 * service.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Windows.Input;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Triip
{
    public class EmViagemViewModel : BaseListViewModel<EmViagemWrapper>
    {
        private readonly IEmViagemService _emViagemService;

        private readonly IHomeSharedService _homeSharedService;

        private readonly Services.INavigationService _navigationService;

        protected readonly ISessionService _sessionService;

        protected readonly IConfiguracaoSharedService _configuracaoSharedService;

        private string _horario;

        public string Horario
        {
            get
            {
                return _horario;
            }
            set
            {
                SetProperty(ref _horario, value);
            }
        }

        /// <summary>
        /// Read from the configuration on every get rather than cached, so it reflects the current
        /// setting whenever the view asks.
        /// </summary>
        public bool PossuiChat
        {
            get
            {
                return _configuracaoSharedService.PossuiChat();
            }
        }

        public ICommand PausarClickCommand { get; }

        public ICommand ChatClickCommand { get; }

        public EmViagemViewModel(IEmViagemService emViagemService,
                                 IHomeSharedService homeSharedService,
                                 Services.INavigationService navigationService,
                                 ISessionService sessionService,
                                 ILogAnttService logAnttService,
                                 IConfiguracaoSharedService configuracaoSharedService)
            : base(Resource.ViagemTitle)
        {
            _emViagemService = emViagemService;
            _homeSharedService = homeSharedService;
            _navigationService = navigationService;
            _sessionService = sessionService;
            _configuracaoSharedService = configuracaoSharedService;

            // The command runs the async lambda without awaiting it, so the caller does not wait
            // for navigation to finish.
            PausarClickCommand = new Command(async () =>
            {
                await ExecutePausarClickCommand();
            });

            ChatClickCommand = new Command(async () =>
            {
                await ExecuteChatClickCommand();
            });

            // Called before the timer starts so the clock shows a value immediately instead of
            // staying empty for the first second.
            UpdateHorario();

            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                UpdateHorario();
                return true;
            });
        }

        /// <summary>
        /// Contains no await, so the service's locked database read runs synchronously on the
        /// calling thread.
        /// </summary>
        protected override async Task<IEnumerable<EmViagemWrapper>> GetDataAsync()
        {
            return _emViagemService.Get();
        }

        private async Task ExecutePausarClickCommand()
        {
            await _navigationService.NavigateToAsync<MotivoParadaViewModel>();
        }

        private async Task ExecuteChatClickCommand()
        {
            await _homeSharedService.OpenChatAsync();
        }

        private void UpdateHorario()
        {
            // Hours use 24-hour format, so 2:05 PM becomes "14:05".
            Horario = DateTime.Now.ToString("HH:mm");
        }
    }
}
