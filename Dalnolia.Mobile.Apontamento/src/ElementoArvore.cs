/*
 * Stores one element of a macro tree in Realm, keyed by a string Id and tied to its tree through
 * the ArvoreMacro link.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;
using System;
using System.Collections.Generic;

namespace Dalnolia.Mobile.Apontamento
{
    [Preserve(AllMembers = true)]
    public class ElementoArvore : RealmObject, IElementoArvore, IBaseModel
    {
        [PrimaryKey]
        public string Id { get; set; }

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

        /// <summary>
        /// Realm manages this get-only list, so its contents are changed inside a write transaction
        /// rather than by assigning a new list.
        /// </summary>
        public IList<int> Flags { get; }

        public int? Status { get; set; }

        public string Extra { get; set; }

        /// <summary>
        /// Setting this link is what makes the element show up in ArvoreMacro.ElementosArvore.
        /// </summary>
        public ArvoreMacro ArvoreMacro { get; set; }
    }
}
