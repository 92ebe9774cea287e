using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;
using Dalnolia.Mobile.Plugin.Host;
using Dalnolia.Mobile.Resumo.Bus;
using Xamarin.Forms;
using Xunit;
using static Dalnolia.Mobile.Tests.TestHost;

namespace Dalnolia.Mobile.Tests
{
    using FormsHost = Dalnolia.Mobile.Headless.FormsHost;

    public class ResumoTests
    {
        /// <summary>Opens the summary from the menu, as Home does, for a session on the given vehicle.</summary>
        private static async Task<ContentPage> AbrirResumoAsync(string veiculo, string placa)
        {
            await SignInAsync(veiculo: veiculo, placa: placa);
            await Ui(() => Resolve<Bus.IHomeService>().NavigateToAsync(MenuItemType.TripResume));
            return (ContentPage)Screen;
        }

        private static List<string> Textos(Element elemento) => elemento switch
        {
            Label label => new List<string> { label.Text },
            Layout<View> layout => layout.Children.SelectMany(Textos).ToList(),
            ContentPage pagina => Textos(pagina.Content),
            _ => new List<string>()
        };

        [Fact]
        public async Task TheSummaryShowsTheCurrentTripAndKeepsItCurrentFromTheForecastAndThePosition()
        {
            // A vehicle with no planning: the screen says there is no data.
            var pagina = await AbrirResumoAsync("1002", "XYZ9K87");
            var semPlanejamento = (MainViewModel)pagina.BindingContext;
            Assert.Equal(new[] { "Sem dados", "--:--" }, new[] { semPlanejamento.Item.Destino, semPlanejamento.Item.HoraPlanejado });
            Assert.Contains("Sem dados", Textos(pagina));
            await FormsHost.InvokeAsync(() => Application.Current.MainPage = new ContentPage());

            // Opening the screen downloads the planning and shows the first trip of the sheet of the hour.
            pagina = await AbrirResumoAsync("1001", "ABC1D23");
            var resumo = (MainViewModel)pagina.BindingContext;
            Assert.Equal(new[] { "Terminal Centro", "Terminal Jardim Paulista", DateTime.Now.Hour < 12 ? "01:00" : "12:59" },
                new[] { resumo.Item.Origem, resumo.Item.Destino, resumo.Item.HoraPlanejado });

            // The page's timer brings the current trip and its forecast: the bus runs 7 minutes late.
            await Until(() => resumo.Item.Previsao != null);
            var sessao = Resolve<Dalnolia.Mobile.Resumo.Bus.ISessionService>();
            Assert.Equal(-7, resumo.Item.Previsao);
            Assert.Equal(sessao.DadosTempoReal.DataHoraPrevisaoChegada.AddMinutes(-7).ToString("HH:mm"), resumo.Item.HoraPlanejado);
            Assert.NotEqual(resumo.Item.Origem, resumo.Item.Destino);
            Assert.Equal(SliderIconColor.Red, resumo.SliderIconColor);
            Assert.Contains("Atrasado", Textos(pagina));
            Assert.Contains("2.41 Km/L", Textos(pagina));
            Assert.Contains("2.18 Km/L", Textos(pagina));

            // Offline, the position on the current link's itinerary gives the progress, and the status comes
            // from the link's forecast table.
            List<Itinerario> pontos;
            using (var realm = ((ResumoService)Resolve<IResumoService>()).GetRealmInstance())
                pontos = realm.All<FCV>().First(f => f.Codigo == sessao.DadosTempoReal.CodigoFcv).Terminais.ToList()
                    .First(t => t.Codigo == sessao.DadosTempoReal.CodigoTerminal).Enlace.Itinerarios.ToList();
            DeviceSettings.Current.Positions = new List<LocationResult>
            {
                new LocationResult { Lat = (pontos[3].Latitude + pontos[4].Latitude) / 2, Lon = (pontos[3].Longitude + pontos[4].Longitude) / 2 }
            };
            DeviceSettings.Current.Connected = false;
            var percentual = (int)(100 - pontos[3].DistanciaPercentual);
            await Until(() => resumo.Percentual == percentual);
            Assert.Equal(percentual, resumo.Percentual);
            Assert.NotNull(resumo.Item.Previsao);

            await FormsHost.InvokeAsync(() => Application.Current.MainPage = new ContentPage());
            Assert.Empty(FormsHost.Errors);
        }
    }
}
