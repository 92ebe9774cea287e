/*
 * Plain data holder for a macro tree: operation code, Versao, Crc, two integer status values, and
 * the lists of tree elements and visibility blocks that make up its structure.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System.Collections.Generic;

namespace Dalnolia.Mobile.Apontamento
{

    public class ArvoreMacroWrapper : BaseWrapper
    {
        public int CodigoOperacao { get; set; }
        public string Versao { get; set; }
        public int Crc { get; set; }
        public IList<ElementoArvoreWrapper> ElementosArvore { get; set; }
        public IList<VisibilidadeWrapper> Visibilidades { get; set; }
        public int StatusArvoreMacro { get; set; }
        public int StatusExecucaoArvoreMacro { get; set; }
    }
}
