/*
 * Data holder for one element of a macro tree. It describes the element's type, data type, mask,
 * default value and optional minimum size, and it carries Valor, a list of integer flags, an
 * optional status and extra text.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System.Collections.Generic;

namespace Dalnolia.Mobile.Apontamento
{
    public class ElementoArvoreWrapper : BaseWrapper
    {

        public int CodigoMacro { get; set; }
        public string Posicao { get; set; }
        public string TipoElemento { get; set; }
        public string Descricao { get; set; }
        public string DescricaoAtividade { get; set; }
        public string TipoDado { get; set; }
        public string Mascara { get; set; }
        public string ValorDefault { get; set; }
        public int? TamanhoMinimo { get; set; }
        public string Valor { get; set; }
        public IList<int> Flags { get; set; }
        public int? Status { get; set; }
        public string Extra { get; set; }
    }
}
