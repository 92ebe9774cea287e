/*
 * Holds one macro tree result: its operation code, version and Crc, the elements of the tree, and
 * the visibility entries that go with it.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System.Collections.Generic;

namespace Dalnolia.Mobile.Apontamento
{
    public class ArvoreMacroResult : BaseWrapper
    {
        public int CodigoOperacao { get; set; }

        public string Versao { get; set; }

        public int Crc { get; set; }

        public IEnumerable<ElementoArvoreResult> ElementoArvore { get; set; }

        public IEnumerable<VisibilidadeResult> Visibilidades { get; set; }

    }
}
