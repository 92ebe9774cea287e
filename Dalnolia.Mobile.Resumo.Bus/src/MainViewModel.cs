/*
 * Drives the summary screen, which loads a ResumoWrapper item through IResumoService.
 * UpdateBackground starts a repeating five-second cycle that refreshes the arrival forecast when
 * the device is connected and the segment change at most every ten minutes, then reloads the item.
 * CancelUpdate ends the cycle. After each load, the derived slider properties raise change
 * notifications.
 */
using System;
using System.Threading.Tasks;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.Extensions;
using Dalnolia.Mobile.Plugin;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public class MainViewModel : BaseItemViewModel<ResumoWrapper>
    {
        private readonly IConnectivityService _connectivityService;
        private readonly IResumoService _resumoService;
        private System.Timers.Timer _timer;
        /// <summary>
        /// Set by CancelUpdate and read at the end of each cycle, so a cycle that is already
        /// running does not restart the timer.
        /// </summary>
        private bool _atualizacaoCancelada;

        public MainViewModel(
             IResumoService resumoService,
             IConnectivityService connectivityService) : base(Resource.ResumoTitle)
        {
            _resumoService = resumoService;
            _connectivityService = connectivityService;
        }

        public int Percentual
        {
            // Inverts the distance percentage: DistanciaPercentual of 30 gives (30 - 100) * -1 =
            // 70, truncated to int.
            get => Item != null ? (int)((Item?.DistanciaPercentual - 100) * -1) : 0;
        }

        public SliderIconColor SliderIconColor
        {
            // A negative Previsao gives Red and a positive one Orange. Zero, or no Item, gives
            // Green because lifted comparisons with null are false.
            get => Item?.Previsao < 0 ? SliderIconColor.Red : Item?.Previsao > 0 ? SliderIconColor.Orange : SliderIconColor.Green;
        }

        public void UpdateBackground()
        {
            // These locals are captured by the handler, which is attached only when the timer is
            // first created, so the ten-minute throttle state persists across later calls.
            DateTime? ultimaAtualizacaoTrocaFcvEnlace = null;
            var trocaFCVEnlaceMinutos = 10;

            if (_timer == null)
            {
                _timer = new System.Timers.Timer(TimeSpan.FromSeconds(5).TotalMilliseconds);
                _timer.Elapsed += (sender, e) =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // The timer is stopped for the duration of the async work so that ticks do
                        // not overlap, and it is restarted at the end of the cycle.
                        _timer.Stop();
                        if (_connectivityService.IsConnected)
                        {
                            /* Sincroniza a previsão de chegada da FCV com o backend. Essa chamada ocorre a cada intervalo de 5 segundos. */
                            await _resumoService.LoadPrevisaoChegadaAsync().WithBusyIndicator();
                        }

                        /* Sincroniza a troca de enlace da FCV com o backend. */
                        if (ultimaAtualizacaoTrocaFcvEnlace == null || ultimaAtualizacaoTrocaFcvEnlace.Value.AddMinutes(trocaFCVEnlaceMinutos) <= DateTime.Now)
                        {
                            // The timestamp is taken before the call, so a failed load still waits
                            // ten minutes before the next try.
                            ultimaAtualizacaoTrocaFcvEnlace = DateTime.Now;
                            await _resumoService.LoadTrocaEnlaceAsync().WithBusyIndicator();
                        }

                        await RefreshDataAsync();
                        if (!_atualizacaoCancelada)
                            _timer.Start();
                    });
                };
            }
            _atualizacaoCancelada = false;
            // Calling this again with the timer running restarts its interval; the handler is
            // never attached twice.
            _timer.Start();
        }

        public void CancelUpdate()
        {
            // The flag is set before stopping so that a cycle already on the main thread also ends
            // without restarting the timer.
            _atualizacaoCancelada = true;
            if (_timer != null)
                _timer.Stop();
        }

        protected override async Task<ResumoWrapper> GetDataAsync()
        {
            return await _resumoService.GetAsync();
        }

        protected override async Task OnDataLoadedAsync()
        {
            await base.OnDataLoadedAsync();

            // Both properties derive from Item, so they are re-announced after each load.
            RaisePropertyChanged(nameof(SliderIconColor));
            RaisePropertyChanged(nameof(Percentual));
        }
    }
}
