/*
 * Pairs a tree element with its list of allowed values, so the view shows either a choice list or
 * a free input.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System.Collections.Generic;
using System.Linq;

namespace Dalnolia.Mobile.Apontamento
{
    public class CampoParaApontarWrapper : BaseWrapper
    {
        public ElementoArvoreWrapper ElementoArvore { get; set; }
        public IList<ElementoArvoreWrapper> ValoresValidosElemento { get; set; }

        public bool IsListaFuncoes { get; set; }

        /// <summary>
        /// A null list and an empty list both give false here, so the input is shown instead.
        /// </summary>
        public bool MostrarLista => ValoresValidosElemento?.Any() ?? false;
        public bool MostrarInput => !MostrarLista;
    }
}
