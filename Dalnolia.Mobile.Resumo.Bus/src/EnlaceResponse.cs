/*
 * Mutable property bag with no behavior, keyed by Codigo and holding numeric references to a line
 * and two terminals, two int tolerances, a distance in metres, and nested TabelaResponse tables
 * plus DesvioResponse entries.
 */
using System.Collections.Generic;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public class EnlaceResponse
    {
        public long Codigo { get; set; }
        public long CodigoLinha { get; set; }
        public long CodigoTerminalInicio { get; set; }
        public long CodigoTerminalFim { get; set; }
        public string Identificador { get; set; }
        public string Descricao { get; set; }
        public int DistanciaTotalMetros { get; set; }
        public int ToleranciaChegadaAdiantada { get; set; }
        public int ToleranciaChegadaAtrasada { get; set; }
        public TabelaResponse Itinerarios { get; set; }
        /// <summary>
        /// No initializer is given, so this list and the tables stay null until a caller or
        /// deserializer sets them.
        /// </summary>
        public List<DesvioResponse> Desvios { get; set; }
        public TabelaResponse PontosDeOnibus { get; set; }
    }
}
