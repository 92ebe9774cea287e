/*
 * Describes one element of a macro tree as delivered in ArvoreMacroResult: its position, element
 * and data types, mask, default and current value, flags and extra text.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System;
using System.Collections.Generic;

namespace Dalnolia.Mobile.Apontamento
{
    public class ElementoArvoreResult : BaseWrapper
    {
        public int CodigoMacro { get; set; }

        public string Posicao { get; set; }

        public TipoElemento TipoElemento { get; set; }

        public string Descricao { get; set; }

        public string DescricaoAtividade { get; set; }

        public TipoDado TipoDado { get; set; }

        public string Mascara { get; set; }

        public string ValorDefault { get; set; }

        /// <summary>
        /// TamanhoMinimo and Status are nullable, so an absent value stays null instead of becoming
        /// zero.
        /// </summary>
        public int? TamanhoMinimo { get; set; }

        public string Valor { get; set; }

        public IEnumerable<int> Flags { get; set; }

        public int? Status { get; set; }

        public string Extra { get; set; }
    }
}
