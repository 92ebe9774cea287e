/*
 * Declares the members of a macro tree that ArvoreMacro implements, and exposes its elements and
 * visibility entries as read-only queries.
 */
using Realms;
using System.Linq;

namespace Dalnolia.Mobile.Apontamento
{
    public interface IArvoreMacro
    {
        string Id { get; set; }

        int CodigoOperacao { get; set; }

        string Versao { get; set; } 

        int Crc { get; set; } 

        IQueryable<ElementoArvore> ElementosArvore { get; }

        IQueryable<Visibilidade> Visibilidades { get; }

        int StatusArvoreMacro { get; set; }

        int StatusExecucaoArvoreMacro { get; set; } 
    }
}
