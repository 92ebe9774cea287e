/*
 * Declares the members of a macro tree element that ElementoArvore implements, and uses the
 * concrete ArvoreMacro type for the parent link.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;
using System;
using System.Collections.Generic;

namespace Dalnolia.Mobile.Apontamento
{
    public interface IElementoArvore
    {
        string Id { get; set; }

        int CodigoMacro { get; set; }

        string Posicao { get; set; }

        string TipoElemento { get; set; }

        string Descricao { get; set; }

        string DescricaoAtividade { get; set; }

        string TipoDado { get; set; }

        string Mascara { get; set; }

        string ValorDefault { get; set; }

        int? TamanhoMinimo { get; set; }

        string Valor { get; set; }

        /// <summary>
        /// This is get-only, so callers change the list's contents rather than assign a new list.
        /// </summary>
        IList<int> Flags { get; }

        int? Status { get; set; }

        string Extra { get; set; }

        ArvoreMacro ArvoreMacro { get; set; }
    }
}
