/*
 * Display item for one line service in a multi-select list, with title and description text built
 * from its fields.
 */
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Triip
{
    public class LinhaWrapper : MultiSelectItem
    {
        public string AnttCodigo { get; set; }
        public string ServicoCodigo { get; set; }
        public string Identificador { get; set; }
        public string Origem { get; set; }
        public string Destino { get; set; }
        public string Observacao { get; set; }
        public string TipoOnibus { get; set; }
        public Programacao ProgramacaoOfItem { get; set; }
        public string TipoOnibusTitle => $"Linha - {TipoOnibus}";

        /// <summary>
        /// Observacao is appended only when it is non-empty, giving "A - B" or "A - B - note"; a
        /// null Origem or Destino becomes empty text.
        /// </summary>
        public string Descricao => Origem + " - " + Destino + (!string.IsNullOrEmpty(Observacao) ? " - " + Observacao : "");
    }
}
