/*
 * Holds the outcome of an ANTT call: a numeric code, message, transaction id and a list of coded
 * error entries.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dalnolia.Mobile.Triip
{
    public class AnttErrosRespose
    {
        public string Codigo { get; set; }
        public string Descricao { get; set; }
    }

    public class AnttResponse
    {
        public int Codigo { get; set; }
        public string Mensagem { get; set; }
        public string IdTransacao { get; set; }
        public IEnumerable<AnttErrosRespose> Erros { get; set; }
        /// <summary>
        /// True only when Erros is non-null and has at least one entry, so a null list counts as no
        /// errors.
        /// </summary>
        public bool HasErrors => Erros?.Any() == true;
        public bool Sincronizado { get; set; }
    }
}
