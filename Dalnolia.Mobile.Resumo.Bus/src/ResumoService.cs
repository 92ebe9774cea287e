/*
 * Builds the summary shown for the bus trip: origin and destination terminals, planned arrival,
 * arrival forecast in minutes, progress percentage and consumption averages. GetAsync starts the
 * shared sync timer and, when the session asks for it, syncs first. It then reads the session's
 * DadosTempoReal and last GPS fix, finds the current FCV and terminal in Realm, matches the
 * position to the nearest itinerary or detour segment and derives the status. LoadTrocaEnlaceAsync
 * and LoadPrevisaoChegadaAsync copy server state into the same DadosTempoReal; the Atualizado flag
 * set by the latter makes the next GetAsync report the server forecast, and SaveState clears it
 * after each summary.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;
using Newtonsoft.Json;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public class ResumoService : BaseService, IResumoService
    {
        /// <summary>
        /// Largest distance in meters from the location to a segment for GetProximoPonto to accept
        /// that segment as the bus's position.
        /// </summary>
        private const int DistanciaDentroItinerario = 50;


        private readonly ISessionService _sessionService;
        private readonly ILocationService _locationService;
        private readonly IResumoSyncService _resumoSyncService;
        private FakeGpsResponse fakeGps;

        public ResumoService(ISessionService sessionService,
            ILocationService locationService,
            IResumoSyncService resumoSyncService) : base(sessionService.IpPorta)
        {
            _sessionService = sessionService;
            _locationService = locationService;
            _resumoSyncService = resumoSyncService;
        }

        /// <summary>
        /// Returns the summary for the current state, or a schedule-based or placeholder summary
        /// when that state cannot be resolved. Each path that goes through GetResumoWrapper also
        /// saves the state back to the session.
        /// </summary>
        public async Task<ResumoWrapper> GetAsync()
        { 
            _resumoSyncService.IniciarTimer();

            // Runs a full sync before Realm is read. The sync returns at once if another run
            // already has the timer stopped.
            if (_sessionService.CarregarDadosServidor)
            {
                await _resumoSyncService.ExecuteAsync();
            }

            DadosTempoReal dadosTempoReal = _sessionService.DadosTempoReal;
            LocationResult lastKnowLocation = _locationService.GetLastKnownLocationResult();

            // The awaits come before the lock because C# does not allow await inside a lock block.
            // All Realm reads and state writes below happen under __lockObj.
            lock (__lockObj)
            {
                using (Realm realm = GetRealmInstance())
                {
                    // With no known FCV, fall back to the next FCV in the local schedule.
                    if (dadosTempoReal == null || dadosTempoReal.CodigoFcv == 0)
                    {
                        return LoadLocalData(realm);
                    }

                    FCV fcv = realm.All<FCV>().FirstOrDefault(w => w.Codigo == dadosTempoReal.CodigoFcv);
                    if (fcv == null)
                    {
                        return GetResumoSemDados();
                    }

                    List<Terminal> terminaisFcv = fcv.Terminais.ToList();
                    // Position of the current terminal among the FCV's terminals; the next one is
                    // the destination. Example: with terminals A, B, C and current B, the index is
                    // 1 and the destination is C. With current C the next index is 3, past the
                    // end, which yields the placeholder.
                    int indexTerminalAtual = terminaisFcv.IndexOf(terminaisFcv.FirstOrDefault(w => w.Codigo == dadosTempoReal.CodigoTerminal));
                    int indexProximoTemrinal = indexTerminalAtual + 1;
                    Terminal terminalAtual = terminaisFcv.FirstOrDefault(w => w.Codigo == dadosTempoReal.CodigoTerminal);
                    if (terminalAtual == null)
                    {
                        return GetResumoSemDados();
                    }

                    if (indexProximoTemrinal >= fcv.Terminais.Count())
                    {
                        return GetResumoSemDados();
                    }

                    Terminal terminalDestino = terminaisFcv[indexProximoTemrinal];

                    // Cleared so that a call which computes no status reports Previsao as null.
                    dadosTempoReal.UltimoStatus = null;
                    if (dadosTempoReal.Atualizado)
                    {
                        if (dadosTempoReal.InconformidadePrevisaoChegada)
                        {
                            // Minutes between planned and server-forecast arrival. Planned 10:30
                            // against a forecast of 10:42 gives -12, so negative means late, the
                            // same sign CalcularStatus uses.
                            dadosTempoReal.UltimoStatus = (int)(terminalDestino.HoraPrevistaChegada - dadosTempoReal.DataHoraPrevisaoChegada).TotalMinutes;
                        }
                        else
                        {
                            dadosTempoReal.UltimoStatus = 0;
                        }
                        // A fresh server forecast is reported without GPS matching. SaveState then
                        // clears Atualizado, so later calls go back to local matching.
                        return GetResumoWrapper(dadosTempoReal, terminalAtual, terminalDestino, null);
                    }

                    // The search starts at the segment matched last time, so the matched position
                    // only moves forward along the itinerary.
                    List<Itinerario> pontosItinerario = terminalAtual.Enlace.Itinerarios.ToList();
                    (Itinerario ponto, int indexStart) = GetProximoPonto(dadosTempoReal.IndiceListaItinerarios, pontosItinerario, lastKnowLocation);
                    dadosTempoReal.IndiceListaItinerarios = indexStart;

                    //analisa se o onibus está proximo do destino
                    Itinerario lastPoint = pontosItinerario.Last();
                    double distanciaFimEnlaceMetros = DistanciaPontosGPS(lastKnowLocation.Lon, lastKnowLocation.Lat, lastPoint.Longitude, lastPoint.Latitude);
                    // Each call made within 30 m of the segment's last point adds one to the
                    // counter.
                    if (distanciaFimEnlaceMetros <= 30)
                    {
                        dadosTempoReal.PontosProximosFimEnlace++;
                    }

                    // When the state asks for a segment change, the destination becomes the
                    // current terminal and the terminal after it becomes the destination. At the
                    // last terminal the placeholder is returned.
                    if (dadosTempoReal.TrocarEnlace)
                    {
                        terminalAtual = terminalDestino;
                        dadosTempoReal.PontosProximosFimEnlace = 0;

                        indexTerminalAtual = terminaisFcv.IndexOf(terminalAtual);
                        indexProximoTemrinal = indexTerminalAtual + 1;
                        if (indexProximoTemrinal >= fcv.Terminais.Count())
                        {
                            return GetResumoSemDados();
                        }

                        terminalDestino = terminaisFcv[indexProximoTemrinal];

                        (ponto, indexStart) = GetProximoPonto(dadosTempoReal.PontosProximosFimEnlace, terminalAtual.Enlace.Itinerarios.ToList(), lastKnowLocation);
                        dadosTempoReal.IndiceListaItinerarios = indexStart;
                    }

                    // A match gives the progress percentage of the matched point. The status is
                    // recalculated only at points flagged CalculaTempo; otherwise the UltimoStatus
                    // cleared above stays null.
                    if (ponto != null)
                    {
                        if (ponto.CalculaTempo)
                        {
                            CalcularStatus(dadosTempoReal, terminalAtual, terminalDestino, ponto.DistanciaPercentual);
                        }
                        return GetResumoWrapper(dadosTempoReal, terminalAtual, terminalDestino, ponto.DistanciaPercentual);
                    }

                    // Off the itinerary, the points of all the segment's detours are searched as
                    // one list, starting from the first point.
                    List<PontoDesvio> pontosDesvio = terminalAtual.Enlace.Desvios.AsEnumerable().SelectMany(s => s.Pontos).ToList();
                    if (pontosDesvio != null)
                    {
                        (PontoDesvio pontoDesvio, _) = GetProximoPonto(0, pontosDesvio, lastKnowLocation);
                        if (pontoDesvio != null)
                        {
                            if (pontoDesvio.CalculaTempo)
                            {
                                CalcularStatus(dadosTempoReal, terminalAtual, terminalDestino, pontoDesvio.DistanciaPercentual);
                            }

                            return GetResumoWrapper(dadosTempoReal, terminalAtual, terminalDestino, pontoDesvio.DistanciaPercentual);
                        }
                    }

                    // With no match anywhere, the summary keeps the progress percentage stored
                    // earlier.
                    return GetResumoWrapper(dadosTempoReal, terminalAtual, terminalDestino, null);
                }
            }
        }

        /// <summary>
        /// Derives the arrival status from the forecast table. The planned times are rendered as
        /// local HH:mm:00 strings, e.g. 13:45:00, to match the text fields of a PercentualPrevisao.
        /// When no entry matches, nothing is changed.
        /// </summary>
        private void CalcularStatus(DadosTempoReal dadosTempoReal, Terminal terminalAtual, Terminal terminalDestino, double percentualDesvio)
        {
            string previsaoChegada = terminalDestino.HoraPrevistaChegada.ToLocalTime().ToString("HH:mm") + ":00";
            string previsaoSaida = terminalAtual.HoraPrevistaSaida.ToLocalTime().ToString("HH:mm") + ":00";

            var percentualPrevisao = terminalAtual.FCV.PercPrevisoes
                .FirstOrDefault(w => w.TermDestinoHoraChegadaPrev == previsaoChegada && w.TermOrigemHoraSaidaPrev == previsaoSaida);
            if (percentualPrevisao != null)
            {
                // Picks the forecast row whose DistanciaPercentual is closest to the current one;
                // on a tie the later row wins. An empty Previsoes list makes Aggregate throw.
                PrevisaoItinerario prevItnr = percentualPrevisao.Previsoes
                        .AsEnumerable()
                        .Aggregate((x, y) => Math.Abs(x.DistanciaPercentual - percentualDesvio) < Math.Abs(y.DistanciaPercentual - percentualDesvio) ? x : y);


                // TempoUltimoUtilizado minus the row's Tempo, which AddSeconds takes as seconds.
                // For example, 1800 - 600 = 1200 gives a forecast 20 minutes from now.
                int atraso = percentualPrevisao.TempoUltimoUtilizado - prevItnr.Tempo;
                var previsaoChegadaProximoTerminal = DateTime.Now.AddSeconds(atraso);

                // Planned minus forecast arrival in minutes, with the forecast converted to UTC
                // first. Planned 10:30 and a forecast of 10:40 give -10, i.e. ten minutes late.
                double chegadaProximoTerminal = (terminalDestino.HoraPrevistaChegada - previsaoChegadaProximoTerminal.ToUniversalTime()).TotalMinutes;

                // Late by more than the late tolerance, or early by more than the early tolerance,
                // counts as an inconformity.
                if ((chegadaProximoTerminal * -1) > terminalAtual.Enlace.ToleranciaChegadaAtrasada || chegadaProximoTerminal > terminalAtual.Enlace.ToleranciaChegadaAdiantada)
                {
                    // Example: -10 with a late tolerance of 5 is an inconformity, so UltimoStatus
                    // becomes -10. A value of -3 with that late tolerance and an early tolerance
                    // of 3 gives status 0.
                    dadosTempoReal.InconformidadePrevisaoChegada = true;
                    dadosTempoReal.DataHoraPrevisaoChegada = previsaoChegadaProximoTerminal;
                    dadosTempoReal.UltimoStatus = (int)chegadaProximoTerminal;
                }
                else
                {
                    dadosTempoReal.InconformidadePrevisaoChegada = false;
                    dadosTempoReal.UltimoStatus = 0;
                }
            }
        }

        /// <summary>
        /// Fetches the server's current FCV and terminal. When either differs from the session, the
        /// line and driver km averages are reloaded, and the itinerary index and end-of-segment
        /// counter are reset so that matching restarts on the new segment. An exception ends the
        /// call without calling SetDadosTempoReal.
        /// </summary>
        public async Task LoadTrocaEnlaceAsync()
        {
            try
            {
                TrocaFCVEnlaceResponse enlaceAtualServer = await Api.GetTrocaFCVEnlace(_sessionService.AccessToken, _sessionService.Veiculo.Identificador);
                DadosTempoReal dadosTempoRealLocal = _sessionService.DadosTempoReal;
                if (dadosTempoRealLocal.CodigoFcv != enlaceAtualServer.CodigoFCVAtual ||
                     dadosTempoRealLocal.CodigoTerminal != enlaceAtualServer.CodigoTerminalAtual)
                {
                    MediasKMResponse mediasKM = await Api.GetMediasKM(_sessionService.AccessToken, _sessionService.Veiculo.Identificador, _sessionService.Motorista.Matricula);
                    dadosTempoRealLocal.MediaLinha = mediasKM.MediaLinha;
                    dadosTempoRealLocal.ConsumoAtual = mediasKM.SuaMedia;
                    dadosTempoRealLocal.IndiceListaItinerarios = 0;
                    dadosTempoRealLocal.PontosProximosFimEnlace = 0;
                }

                // The codes are stored whether or not they changed.
                dadosTempoRealLocal.CodigoFcv = enlaceAtualServer.CodigoFCVAtual;
                dadosTempoRealLocal.CodigoTerminal = enlaceAtualServer.CodigoTerminalAtual;

                _sessionService.SetDadosTempoReal(dadosTempoRealLocal);
            }
            catch (Exception e)
            {                
            }
        }

        /// <summary>
        /// Stores the server's arrival forecast and sets Atualizado, so the next GetAsync reports
        /// that forecast directly.
        /// </summary>
        public async Task LoadPrevisaoChegadaAsync()
        {
            try
            {
                PrevisaoChegadaResponse chegadaProximoTerminalResponse = await Api.GetPrevisaoChegada(_sessionService.AccessToken, _sessionService.Veiculo.Identificador);
                DadosTempoReal dadosTempoReal = _sessionService.DadosTempoReal;
                dadosTempoReal.Atualizado = true;

                dadosTempoReal.DataHoraPrevisaoChegada = chegadaProximoTerminalResponse.DataHoraPrevisaoChegada;
                dadosTempoReal.InconformidadePrevisaoChegada = chegadaProximoTerminalResponse.InconformidadePrevisaoChegada;
                // A negative percentage keeps the previous value; for example, -1 leaves 42 in
                // place.
                dadosTempoReal.DistanciaPercentual = chegadaProximoTerminalResponse.DistanciaPercentual < 0 ? dadosTempoReal.DistanciaPercentual : chegadaProximoTerminalResponse.DistanciaPercentual;

                _sessionService.SetDadosTempoReal(dadosTempoReal);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Saves first because SaveState writes DistanciaPercentual, which the wrapper then reads.
        /// A null percentage keeps the stored value.
        /// </summary>
        private ResumoWrapper GetResumoWrapper(DadosTempoReal dadosTempoReal, Terminal terminalAtual, Terminal terminalDestino, double? percentualDistancia = null)
        {
            SaveState(dadosTempoReal, terminalAtual, percentualDistancia == null ? dadosTempoReal.DistanciaPercentual : (double)percentualDistancia);

            return new ResumoWrapper
            {
                ConsumoAtual = dadosTempoReal.ConsumoAtual,
                ConsumoDia = dadosTempoReal.MediaLinha,
                DistanciaPercentual = dadosTempoReal.DistanciaPercentual,
                Previsao = dadosTempoReal.UltimoStatus,
                HoraPlanejado = terminalDestino.HoraPrevistaChegada.ToLocalTime().ToString("HH:mm"),
                Origem = terminalAtual.DescricaoTerminal,
                Destino = terminalDestino.DescricaoTerminal,
            };
        }

        /// <summary>
        /// Scans consecutive point pairs from indexStart and returns the start point of the closest
        /// segment within DistanciaDentroItinerario, together with its index. If no segment is in
        /// range, or fewer than two points lie at or after indexStart, it returns default(T) and
        /// the indexStart it was given.
        /// </summary>
        private (T, int) GetProximoPonto<T>(int indexStart, List<T> desvios, LocationResult location) where T : IGeoLocation
        {
            double menor = 0;
            T res = default(T);
            for (int i = indexStart; i < desvios.Count - 1; i++)
            {
                T point1 = desvios[i];
                T point2 = desvios[i + 1];

                var distanciaTrecho = DistanciaRetaTrecho(point1, point2, location);

                if (distanciaTrecho <= DistanciaDentroItinerario)
                {
                    // The null check lets the first accepted segment win even though menor starts
                    // at 0.
                    if (res == null || distanciaTrecho < menor)
                    {
                        res = point1;
                        indexStart = i;
                        menor = distanciaTrecho;
                    }
                }
            }

            return (res, indexStart);
        }

        /// <summary>
        /// Schedule fallback: among the FCVs whose planned end time of day is still ahead, it takes
        /// the one that starts first, comparing times of day only. It shows that FCV's first two
        /// terminals at 100 percent, so the FCV needs at least two terminals for the indexing
        /// below.
        /// </summary>
        private ResumoWrapper LoadLocalData(Realm realm)
        {
            ResumoWrapper resumoWrapper = new ResumoWrapper();
            var horaAtual = DateTime.Now.ToLocalTime().TimeOfDay;
            var fcvAtual = realm.All<FCV>()
                .AsEnumerable()
                .OrderBy(o => o.DataHoraInicio)
                .FirstOrDefault(x => x.DataHoraFimPrevisto.ToLocalTime().TimeOfDay > horaAtual);

            if (fcvAtual == null)
            {
                return GetResumoSemDados();
            }

            List<Terminal> terminais = fcvAtual.Terminais.AsEnumerable().Take(2).ToList();
            Terminal terminalAtual = terminais[0];
            Terminal terminalDestino = terminais[1];

            resumoWrapper.Origem = terminalAtual.DescricaoTerminal;
            resumoWrapper.Destino = terminalDestino.DescricaoTerminal;
            resumoWrapper.HoraPlanejado = terminalDestino.HoraPrevistaChegada.ToLocalTime().ToString("HH:mm");
            resumoWrapper.DistanciaPercentual = 100;

            return resumoWrapper;
        }

        /// <summary>
        /// Placeholder summary with no forecast and full progress.
        /// </summary>
        private ResumoWrapper GetResumoSemDados()
        {
            return new ResumoWrapper
            {
                Origem = "Sem dados",
                Destino = "Sem dados",
                HoraPlanejado = "--:--",
                DistanciaPercentual = 100
            };
        }

        /// <summary>
        /// Distance in meters from the location to the segment ptr1-ptr2. The location is projected
        /// onto the segment in plain longitude/latitude degrees, with a1 as the projection
        /// parameter; below 0 the distance is taken to ptr1, above 1 to ptr2, and in between to the
        /// projected point. Example: segment (0,0)-(0,0.001) and point (0.0005,0.0005) as lon/lat
        /// give a1 = 0.5, so the distance is measured to (0,0.0005).
        /// </summary>
        private double DistanciaRetaTrecho(IGeoLocation ptr1, IGeoLocation ptr2, LocationResult Point)
        {
            double difPontosX = ptr2.Longitude - ptr1.Longitude;
            double difPontosY = ptr2.Latitude - ptr1.Latitude;

            double a1 = (Point.Lon - ptr1.Longitude) * difPontosX;
            a1 += (Point.Lat - ptr1.Latitude) * difPontosY;

            if ((difPontosX * difPontosX) + (difPontosY * difPontosY) > 0)
            {
                a1 = a1 / ((difPontosX * difPontosX) + (difPontosY * difPontosY));
            }
            else
            {
                // A zero-length segment takes the a1 < 0 branch, so the distance is measured to
                // ptr1.
                a1 = -1;
            }

            double Best;

            if (a1 < 0)
            {
                Best = DistanciaPontosGPS(ptr1.Longitude, ptr1.Latitude, Point.Lon, Point.Lat);
            }
            else if (a1 > 1)
            {
                Best = DistanciaPontosGPS(ptr2.Longitude, ptr2.Latitude, Point.Lon, Point.Lat);
            }
            else
            {
                double px = ptr1.Longitude + a1 * difPontosX;
                double py = ptr1.Latitude + a1 * difPontosY;

                Best = DistanciaPontosGPS(px, py, Point.Lon, Point.Lat);
            }

            return Best;
        }

        private double DegToRad(double angle)
        {
            // Multiplies by pi/180.
            return angle * 0.0174532925199432958;
        }

        /// <summary>
        /// Vincenty's inverse formula on the GRS80 ellipsoid: returns the geodesic distance in
        /// meters between two lon/lat points given in degrees.
        /// </summary>
        private double DistanciaPontosGPS(double Lon1, double Lat1, double Lon2, double Lat2)
        {
            const double IE_grs80f = 0.00335281066474; // Flattening(1/f) = 298.257222101  GRS80
            const double EPS_ZERO = 1E-50;

            const int IDIMAX = 100; //IDIMAX = Anzahl der Iterationsschritte
            const double EPS = 1E-12; //Genauigkeit ,Konvergenzkriterium
            const double IE_grs80ff = 0.00673949674227;
            const double IE_grs80s1 = 6.3567523142e+006; // in Meter

            double tu1;
            double tu2;
            double u1;//u1 = U1
            double u2; //u2 = U2
            double cu1;//cu1 = Cos(U1)
            double cu2; // cu2 = Cos(U2)
            double su1; //su1 = sin(u1)
            double su2; // su2 = Sin(u2)
            double le; //le = L_Erg
            double laj; //laj = L_alt
            double usu;// usu = Al
            double ssu; // ssu = Sin(Al)
            double saz2; //saz2 = SK
            double cxx;// cxx = xx
            double cyy;// cyy = yy
            double cc; // cc = C
            double cp; // cp = P
            double cwzs; //cwzs = SigS
            double czms; //czms = SigM
            double cd; // cd = D
            double cu1ccu2;
            double cl; // cl = L
            double cr;
            double cq;
            int IDI = 1;
            //Test, Positionen gleich
            if (Lon1 == Lon2 && Lat1 == Lat2)
            {
                // Identical points return 0 before the iteration, which would otherwise divide by
                // a zero sine of the arc in saz2.
                return 0;
            }


            Lon1 = DegToRad(Lon1);
            Lon2 = DegToRad(Lon2);
            Lat1 = DegToRad(Lat1);
            Lat2 = DegToRad(Lat2);

            double dL = Lon2 - Lon1;

            tu1 = System.Math.Tan(Lat1);
            tu2 = System.Math.Tan(Lat2);

            // Reduced latitudes on the ellipsoid.
            u1 = System.Math.Atan((1.0 - IE_grs80f) * tu1);
            u2 = System.Math.Atan((1.0 - IE_grs80f) * tu2);
            le = dL;

            //Erste Naeherung, Kugel > L

            cu1 = System.Math.Cos(u1) + 1E-15;
            cu2 = System.Math.Cos(u2);
            su1 = System.Math.Sin(u1) + 1E-15;
            su2 = System.Math.Sin(u2);

            // Refines the longitude difference on the auxiliary sphere, starting from the plain
            // difference, until it changes by at most EPS. IDI starts at 1, so there are at most
            // 99 passes.
            do
            {
                laj = le;
                ssu = System.Math.Sin(laj);

                cc = System.Math.Cos(laj);
                usu = System.Math.Sqrt(cu2 * ssu * cu2 * ssu + (cu1 * su2 - su1 * cu2 * cc) * (cu1 * su2 - su1 * cu2 * cc));
                cyy = su1 * su2 + cu1 * cu2 * cc;
                cxx = System.Math.Atan2(usu, cyy);

                // saz2 is the sine of the azimuth at the equator, cu1ccu2 is its squared cosine
                // and cl is the cosine of twice the arc midpoint.
                saz2 = cu1 * cu2 * ssu / usu;
                cu1ccu2 = (1 + saz2) * (1 - saz2);
                // On an equatorial line the squared cosine is zero, so cl is set to 0 instead of
                // dividing by it.
                if (System.Math.Abs(cu1ccu2) < EPS_ZERO)
                {
                    cl = 0;
                }
                else
                {
                    cl = (cyy - 2 * su1 * su2 / cu1ccu2);
                }


                cq = IE_grs80f / 16 * cu1ccu2 * (4 + (IE_grs80f * (4 - 3 * cu1ccu2)));
                cp = System.Math.Pow(cl, 2);


                le = dL + (1 - cq) * IE_grs80f * saz2 * (cxx + cq * usu * (cl + cq * cyy * (-1 + 2 * cp)));

                IDI++;
            } while (IDI < IDIMAX && System.Math.Abs(le - laj) > EPS);


            // cwzs is u squared, czms and cd are Vincenty's A and B, and cr is the arc correction.
            // The result is the minor semi-axis times A times the corrected arc.
            cwzs = IE_grs80ff * cu1ccu2;
            czms = 1 + (cwzs / 16384) * (4096 + (cwzs * (-768 + cwzs * (320 - 175 * cwzs))));
            cd = (cwzs / 1024) * (256 + (cwzs * (-128 + cwzs * (74 - 47 * cwzs))));
            cr = cd * usu * (cl + cd / 4 * ((-1 + 2 * cp) * cyy - cd / 6 * (-3 + 4 * System.Math.Pow(usu, 2)) * (-3 + 4 * cp) * cl));
            return IE_grs80s1 * czms * (cxx - cr);
        }


        /// <summary>
        /// Records the terminal and FCV the summary refers to, clears Atualizado and writes the
        /// state back to the session.
        /// </summary>
        private void SaveState(DadosTempoReal dadosTempoReal, Terminal terminalAtual, double distanciaPercentual)
        {
            dadosTempoReal.CodigoTerminal = terminalAtual.Codigo;
            dadosTempoReal.CodigoFcv = terminalAtual.FCV.Codigo;
            dadosTempoReal.Atualizado = false;
            dadosTempoReal.DistanciaPercentual = distanciaPercentual;

            _sessionService.SetDadosTempoReal(dadosTempoReal);
        }
    }
}
